namespace JALVEDOR
{
	/// <summary>
	/// The game clock. Inside JALVEDOR.* this class is found before UnityEngine.Time, so it also
	/// hands on the engine's frame times.
	/// </summary>
	public static class Time
	{
		#region Game Clock

		/// <summary>
		/// Whole seconds of real time since the application started. The server sends durations,
		/// which the callers turn into timestamps on this clock by adding it.
		/// </summary>
		public static int GetCurrentTimeStampSec()
		{
			return (int)UnityEngine.Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Game time in seconds at the start of the current frame; it does not change during the
		/// frame.
		/// </summary>
		public static float GetTimeAtStartOfCurrentFrame()
		{
			return UnityEngine.Time.time;
		}

		#endregion


		#region Engine Frame Times

		/// <summary>
		/// Seconds since the previous frame, scaled by the engine's time scale.
		/// </summary>
		public static float deltaTime
		{
			get { return UnityEngine.Time.deltaTime; }
		}

		/// <summary>
		/// Game time in seconds since the start, scaled by the engine's time scale.
		/// </summary>
		public static float time
		{
			get { return UnityEngine.Time.time; }
		}

		/// <summary>
		/// Real seconds since the application started.
		/// </summary>
		public static float realtimeSinceStartup
		{
			get { return UnityEngine.Time.realtimeSinceStartup; }
		}

		/// <summary>
		/// Game time in seconds since the last level was loaded.
		/// </summary>
		public static float timeSinceLevelLoad
		{
			get { return UnityEngine.Time.timeSinceLevelLoad; }
		}

		#endregion
	}
}
