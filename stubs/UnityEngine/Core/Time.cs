// Stand-in for UnityEngine.Time: the frame clock, advanced by PlayerLoop.RunFrame (so tests step
// it without waiting; the host passes real elapsed time).
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * scale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void LevelLoaded()
		{
			timeSinceLevelLoad = 0f;
		}
	}
}
