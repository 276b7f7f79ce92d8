// Stand-in for NGUI's UIToggle: an on/off control. A change of value runs its onChange list, with
// current set to the toggle while it runs.
using System.Collections.Generic;

public class UIToggle : UIWidgetContainer
{
	/// <summary>The toggle whose onChange list is running.</summary>
	public static UIToggle current;

	bool state;

	/// <summary>Run when the value changes.</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>Whether the toggle is on.</summary>
	public bool value
	{
		get { return state; }
		set
		{
			if (state == value)
			{
				return;
			}
			state = value;
			UIToggle aPrevious = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = aPrevious;
		}
	}
}
