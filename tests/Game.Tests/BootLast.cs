using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>Runs the boot tests after the others: the debug launcher's start leaves a second
	/// player base over the booted one, and the first one's managers still listen.</summary>
	public class BootLast : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> pCollections)
		{
			return pCollections.OrderBy(c => c.DisplayName.EndsWith(nameof(GameBootTests)));
		}
	}
}
