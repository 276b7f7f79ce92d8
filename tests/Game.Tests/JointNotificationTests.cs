/*
 * Checks that a JointNotification runs its callback only once every key it listens to has been
 * notified, whether the key is typed or untyped, and that it runs it only once even when the last
 * key arrives twice.
 */
using JALVEDOR.CCMafia;
using JALVEDOR.NC;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class JointNotificationTests
	{
		[Fact]
		public void FiresOnceWhenEveryKeyHasArrived()
		{
			int fired = 0;
			JointNotification joint = new JointNotification();
			joint.ListenTo<GameObject>("Tests.Joint.SCENE_LOADED", "Tests.Joint.MENU_LOADED");
			joint.ListenTo("Tests.Joint.DATA_RECEIVED");
			joint.Callback += () => fired++;

			NotificationCenter.Instance.Notify("Tests.Joint.DATA_RECEIVED");
			NotificationCenter.Instance.Notify<GameObject>("Tests.Joint.MENU_LOADED", null);
			NotificationCenter.Instance.Notify("Tests.Joint.DATA_RECEIVED");
			// A notification raised off the engine's thread is delivered in the next frame.
			Frames.Run(1);
			Assert.Equal(0, fired);

			NotificationCenter.Instance.Notify<GameObject>("Tests.Joint.SCENE_LOADED", null);
			// The second SCENE_LOADED arrives after every key is already in, and the count staying
			// at 1 shows it does not fire again.
			NotificationCenter.Instance.Notify<GameObject>("Tests.Joint.SCENE_LOADED", null);
			Frames.Run(1);
			Assert.Equal(1, fired);
		}
	}
}
