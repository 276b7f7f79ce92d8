/*
 * Checks that a DataCenter entry fetched before it exists is the same container that CreateData
 * later fills. Creating it notifies no one, NotifyChange notifies at once, and several scheduled
 * requests give a single notice.
 */
using System.Collections.Generic;
using JALVEDOR.DC;
using Xunit;

namespace Game.Tests
{
	public class DataCenterTests
	{
		[Fact]
		public void AContainerNotifiesItsListenersOnChangeAndOnceForScheduledChanges()
		{
			List<int> heard = new List<int>();
			DataContainer<List<int>> looked = DataCenter.Instance.GetData<List<int>>("Tests.DataCenter.Numbers");
			looked.OnDataChanged += (List<int> pData) => heard.Add(pData.Count);
			Assert.False(looked.IsInitialized);

			List<int> numbers = new List<int>();
			DataContainer<List<int>> created = DataCenter.Instance.CreateData("Tests.DataCenter.Numbers", numbers);
			Assert.Same(looked, created);
			Assert.Empty(heard);

			numbers.Add(7);
			created.NotifyChange();
			numbers.Add(8);
			created.ScheduledNotificationRequested = true;
			numbers.Add(9);
			created.ScheduledNotificationRequested = true;
			created.ExecuteScheduledNotification();
			created.ExecuteScheduledNotification();

			// Trace: NotifyChange with one number gives 1; two requests, then the first execute,
			// give 3 with the list at three items; the second execute adds nothing.
			Assert.Equal(new[] { 1, 3 }, heard);
			// Removing the key keeps the shared instance free of it for other tests.
			DataCenter.Instance.Remove("Tests.DataCenter.Numbers");
		}
	}
}
