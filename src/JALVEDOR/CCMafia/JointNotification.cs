using System;
using System.Collections.Generic;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia
{
	/// <summary>
	/// Waits for a set of notifications, in any order, and raises Callback once when the last of
	/// them has arrived. Its listeners on the NotificationCenter keep it alive until then.
	/// </summary>
	public class JointNotification
	{
		#region Fields

		private readonly HashSet<string> pendingKeys = new HashSet<string>();

		#endregion


		#region Events

		public event Action Callback;

		#endregion


		#region Methods

		/// <summary>
		/// Waits for notifications without parameters under pKeys.
		/// </summary>
		public void ListenTo(params string[] pKeys)
		{
			foreach (string key in pKeys)
			{
				pendingKeys.Add(key);
				NotificationCenter.Instance.AddSingleListener(key, () => OnReceived(key));
			}
		}

		/// <summary>
		/// Waits for notifications carrying one parameter of type T under pKeys.
		/// </summary>
		public void ListenTo<T>(params string[] pKeys)
		{
			foreach (string key in pKeys)
			{
				pendingKeys.Add(key);
				NotificationCenter.Instance.AddSingleListener<T>(key, (T pParam) => OnReceived(key));
			}
		}

		private void OnReceived(string pKey)
		{
			if (pendingKeys.Remove(pKey) && pendingKeys.Count == 0 && Callback != null)
			{
				Callback();
			}
		}

		#endregion
	}
}
