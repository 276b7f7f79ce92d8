// Stand-in for NGUI's UIProgressBar: a bar filled to a value between 0 and 1, which it keeps.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	float barValue = 1f;

	/// <summary>How full the bar is, 0 to 1.</summary>
	public float value
	{
		get { return barValue; }
		set { barValue = Mathf.Clamp01(value); }
	}

	/// <summary>Brings the bar's widgets up to its value at once; nothing is drawn, so there is
	/// nothing to bring up.</summary>
	public void ForceUpdate()
	{
	}
}
