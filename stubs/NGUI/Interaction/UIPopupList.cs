// Stand-in for NGUI's UIPopupList: a drop-down list, keeping its items and the chosen one.
using System.Collections.Generic;

public class UIPopupList : UIWidgetContainer
{
	/// <summary>The choices.</summary>
	public List<string> items = new List<string>();

	/// <summary>The chosen item.</summary>
	public string value;
}
