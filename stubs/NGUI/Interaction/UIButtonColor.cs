// Stand-in for NGUI's UIButtonColor: a control that can be switched off and tints its widget grey
// while it is off.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	Color normalColor;
	bool normalColorKept;

	/// <summary>Whether the control takes clicks: its collider's switch, or its own when it has no
	/// collider.</summary>
	public bool isEnabled
	{
		get
		{
			Collider aCollider = GetComponent<Collider>();
			return enabled && (aCollider == null || aCollider.enabled);
		}
		set
		{
			Collider aCollider = GetComponent<Collider>();
			if (aCollider != null)
			{
				aCollider.enabled = value;
			}
			else
			{
				enabled = value;
			}
		}
	}

	/// <summary>Tints the widget on this object with its normal colour, or grey when
	/// pShouldBeEnabled is false. Nothing animates, so pImmediate changes nothing.</summary>
	public void UpdateColor(bool pShouldBeEnabled, bool pImmediate)
	{
		UIWidget aWidget = GetComponent<UIWidget>();
		if (aWidget == null)
		{
			return;
		}
		if (!normalColorKept)
		{
			normalColor = aWidget.color;
			normalColorKept = true;
		}
		aWidget.color = pShouldBeEnabled ? normalColor : Color.grey;
	}
}
