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
	}
}
