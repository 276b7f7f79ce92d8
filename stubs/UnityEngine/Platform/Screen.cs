// Stand-in for UnityEngine.Screen and SleepTimeout: the player's screen is a fixed 1280 x 720;
// the sleep and cursor settings are kept as set.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}

		/// <summary>Seconds before the screen dims, or a SleepTimeout value.</summary>
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static bool lockCursor { get; set; }

		public static bool showCursor { get; set; } = true;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
