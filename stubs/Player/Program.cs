// The host example: does what the Unity player would for this game and no more. It loads the
// first scene, "GameLoadingScreen" (its placeholder holds the game's starter), then runs the
// engine stand-in's frame loop at about 30 frames a second, in real time, until the game quits.
// The engine's log goes to the console.
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		const float FrameSeconds = 1f / 30f;

		public static void Main(string[] args)
		{
			ScenePlaceholders.Install();
			Application.LoadLevel(ScenePlaceholders.FIRST_SCENE);
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			while (!PlayerLoop.QuitRequested)
			{
				double now = clock.Elapsed.TotalSeconds;
				PlayerLoop.RunFrame((float)(now - last));
				last = now;
				double wait = FrameSeconds - (clock.Elapsed.TotalSeconds - now);
				if (wait > 0)
				{
					Thread.Sleep((int)(wait * 1000));
				}
			}
		}
	}
}
