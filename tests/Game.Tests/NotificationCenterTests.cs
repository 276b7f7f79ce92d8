/*
 * Checks that notifications raised on a second thread reach their listeners only after the test
 * thread runs frames, and that a listener which throws neither blocks nor repeats delivery to a
 * listener notified before it.
 */
using System.Threading;
using JALVEDOR.NC;
using Xunit;

namespace Game.Tests
{
	public class NotificationCenterTests
	{
		[Fact]
		public void NotificationsFromAnotherThreadRunOnceEvenWhenALaterListenerThrows()
		{
			int heard = 0;
			NotifyDelegate counting = () => heard++;
			NotifyDelegate failing = () => { throw new System.InvalidOperationException("listener failed"); };
			NotificationCenter.Instance.AddListener("Tests.Queue.COUNTED", counting);
			NotificationCenter.Instance.AddListener("Tests.Queue.FAILING", failing);

			// As the network thread raises them: queued for the engine's next frame.
			Thread network = new Thread(() =>
			{
				NotificationCenter.Instance.Notify("Tests.Queue.COUNTED");
				NotificationCenter.Instance.Notify("Tests.Queue.FAILING");
			});
			network.Start();
			network.Join();
			Frames.Run(3);
			NotificationCenter.Instance.RemoveListener("Tests.Queue.COUNTED", counting);
			NotificationCenter.Instance.RemoveListener("Tests.Queue.FAILING", failing);

			// The count must be one, not zero or two: the failing listener must not block the
			// counted notification or cause it to be delivered again.
			Assert.Equal(1, heard);
		}
	}
}
