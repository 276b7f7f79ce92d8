using System;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>Steps the engine's frame loop without waiting in real time.</summary>
	public static class Frames
	{
		public const float Step = 1f / 30f;

		public static void Run(int count)
		{
			for (int i = 0; i < count; i++)
			{
				PlayerLoop.RunFrame(Step);
			}
		}

		/// <summary>Runs frames until pDone holds; fails after pMax frames.</summary>
		public static void Until(Func<bool> pDone, int pMax = 3000)
		{
			for (int i = 0; i < pMax && !pDone(); i++)
			{
				PlayerLoop.RunFrame(Step);
			}
			if (!pDone())
			{
				throw new TimeoutException("condition not reached in " + pMax + " frames");
			}
		}

		/// <summary>Runs frames at the pace of real time (sockets and HTTP answer in real time) until
		/// pDone holds; fails after pSeconds.</summary>
		public static void UntilLive(Func<bool> pDone, double pSeconds = 30)
		{
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			double last = 0;
			while (!pDone())
			{
				if (clock.Elapsed.TotalSeconds > pSeconds)
				{
					throw new TimeoutException("condition not reached in " + pSeconds + " s");
				}
				System.Threading.Thread.Sleep(5);
				double now = clock.Elapsed.TotalSeconds;
				PlayerLoop.RunFrame((float)(now - last));
				last = now;
			}
		}
	}
}
