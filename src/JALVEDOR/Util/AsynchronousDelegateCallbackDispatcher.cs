using UnityEngine;

namespace JALVEDOR.Util
{
	/// <summary>
	/// Callbacks queued from any thread run together on the next Update, then the queue empties.
	/// </summary>
	internal class AsynchronousDelegateCallbackDispatcher : MonoBehaviour
	{
	
		// Dispatcher instance used by all callbacks
		private static AsynchronousDelegateCallbackDispatcher instance;

		// Delegate list to listen on
		private System.Action callbackList;

		// Singleton method for AsynchronousDelegateCallbackDispatcher class
		// To get access to use:
		//	AsynchronousDelegateCallbackDispatcher.Instance
		//	
		// Singleton set up adapted from: http://msdn.microsoft.com/en-us/library/ff650316.aspx
		//
		private static object lockObject = new object();
		public static AsynchronousDelegateCallbackDispatcher Instance
		{
		    get
		    {
				// Lock around the instancing
				lock (lockObject)
				{
			        // ReferenceEquals skips Unity's null check, so a destroyed dispatcher is
			        // returned rather than rebuilt.
			        if (object.ReferenceEquals(instance, null))
			        {
						// Build the initial game object + component
						GameObject newMBU = new GameObject("_asynchronousDelegateCallbackDispatcher");
			            // Creating the object uses the Unity API, so first access must happen on
			            // the main thread.
			            instance = newMBU.AddComponent<AsynchronousDelegateCallbackDispatcher>();
					
						// Make sure it doesn't get deleted
		           		DontDestroyOnLoad(newMBU);
			        }
				}
		        return instance;
		    }
		}
		
		public void AddCallback(System.Action pClbkAction)
		{
			// Lock around the add
			lock (lockObject)
			{
				// Adding the same action twice queues it twice.
				callbackList += pClbkAction;
			}
		}
		
		private void Update()
		{
			// Lock around the call back list operations
			lock (lockObject)
			{			
				if (callbackList != null)
				{
					// If a callback throws, later ones in this batch are skipped.
					System.Action pendingCallbacks = callbackList;
					callbackList = null;
					pendingCallbacks();
				}
			}
		}
	}

}
