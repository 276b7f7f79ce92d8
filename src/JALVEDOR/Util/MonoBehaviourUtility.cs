using UnityEngine;

namespace JALVEDOR.Util
{
	public class MonoBehaviourUtility : MonoBehaviour
	{
		// Utility mono behaviour singleton instance
		private static MonoBehaviourUtility instance;
		
		// Properties for the monobehaviour
		public static MonoBehaviourUtility Instance
		{
			get
			{
				// Unity's == treats a destroyed instance as null, so one is built again.
				if (instance == null)
				{
					// Build the utility MBR object and keep it around forever
					GameObject newMBU = new GameObject("_MonoBehaviourUtility");
					// Kept across scene loads, so OnDestroy fires only when it is destroyed
					// outright, such as on quit.
					DontDestroyOnLoad(newMBU);
				
					// Add the instance behaviour
					instance = newMBU.AddComponent<MonoBehaviourUtility>();
				}
				return instance;
			}
		}
			
		
		// Mono behaviour events
		public event System.Action OnUpdateEvent;
		public event System.Action OnLateUpdateEvent;
		public event System.Action OnFixedUpdateEvent;
		public event System.Action OnDestroyEvent;
		
		
		// When play is hit
		private void Update()
		{
			// An event with no subscribers is null, hence the check before raising.
			if (OnUpdateEvent != null)
			{
				OnUpdateEvent();
			}
		}

		// When play is hit
		private void FixedUpdate()
		{
			if (OnFixedUpdateEvent != null)
			{
				OnFixedUpdateEvent();
			}
		}
		
		// When play is hit
		private void LateUpdate()
		{
			if (OnLateUpdateEvent != null)
			{
				OnLateUpdateEvent();
			}
		}

		// When play is terminated
		private void OnDestroy()
		{
			if (OnDestroyEvent != null)
			{
				OnDestroyEvent();
			}
		}
	}
	
}
