using UnityEngine;

namespace JALVEDOR.Timers
{
	internal class TimerController : MonoBehaviour
	{
		// All TimerControllers are attached to this static GameObject.  This makes
		//  things cheap so we don't have to create a GameObject for each timer
		static GameObject timerObject;
		
		// Must be static constructor so it completes BEFORE any possible instances created
		static TimerController()
		{
			TimerController.timerObject = new GameObject("_TimerController");
			GameObject.DontDestroyOnLoad(TimerController.timerObject);
		}
		
		internal Timer timer;		
		
		internal static TimerController CreateController(Timer pTimer)
		{
			// Each controller is one more component on the shared object, so Unity runs every
			// controller's Update separately each frame.
			TimerController lController = timerObject.AddComponent<TimerController>() as TimerController;
			lController.timer = pTimer;
			pTimer.timerController = lController;
			return lController;
		}
		
		
		void Update()
		{
			if (this.timer != null)
			{
				// Time.deltaTime is seconds since the previous frame.
				this.timer.Update(Time.deltaTime);
			}
		}
	}
	

}
