// Stand-in for NGUI's UIButton: a clickable control whose onClick list runs on a click while it
// is enabled.
using System.Collections.Generic;

public class UIButton : UIButtonColor
{
	/// <summary>Run on each click.</summary>
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}
