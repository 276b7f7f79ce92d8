// Stand-in for NGUI's RealTime: frame time that ignores the time scale.
using UnityEngine;

public static class RealTime
{
	/// <summary>Seconds since the last frame, unscaled.</summary>
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
