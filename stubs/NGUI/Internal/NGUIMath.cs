// Stand-in for NGUI's NGUIMath: the spring interpolation the camera zoom uses.
using System;

public static class NGUIMath
{
	/// <summary>Moves pFrom towards pTo like a critically damped spring of pStrength over
	/// pDeltaTime seconds (at most one second is applied), the same at any frame rate.</summary>
	public static float SpringLerp(float pFrom, float pTo, float pStrength, float pDeltaTime)
	{
		float aTime = Math.Min(pDeltaTime, 1f);
		float aFactor = 1f - (float)Math.Exp(-pStrength * aTime);
		return pFrom + (pTo - pFrom) * aFactor;
	}
}
