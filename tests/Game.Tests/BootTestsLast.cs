using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>Runs the boot tests after the others: the debug launcher's test starts the game a
	/// second time over the booted one, and the first base's managers stay behind it.</summary>
	public class BootTestsLast : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> pCollections)
		{
			return pCollections.OrderBy(c => c.DisplayName.EndsWith("." + nameof(GameBootTests)));
		}
	}
}
