/*
 * Radio-style toggle: enabled instances sit in a static list, and a click checks this one and
 * unchecks every other listed toggle in the same group. Checked state shows as a checkSprite alpha
 * of 1 or 0.
 */
using UnityEngine;

public class UIToggleEx : UIWidgetContainer
{
	public static UIToggleEx current;

	static public BetterList<UIToggleEx> list = new BetterList<UIToggleEx>();

	public int group = 0;
	public UISprite checkSprite;
	public bool isChecked = false;

	public void SetChecked(bool bValue)
	{
		isChecked = bValue;
		checkSprite.alpha = bValue ? 1f : 0f;
	}

	void Start()
	{
		SetChecked(isChecked);
	}

	/// <summary>
	/// Only enabled toggles are in the list, so disabled ones keep their state on a group click.
	/// </summary>
	void OnEnable()	{ list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void ButtonGetChecked()
	{
		bool bValue = false;
		for (int i = 0; i < list.size; ++i)
		{
			UIToggleEx w = list[i];
			
			if (w == null) continue;
			if (w.group != group) continue;
			
			if (w == this)
			{
				bValue = true;
			}
			else
			{
				bValue = false;
			}
			w.SetChecked(bValue);
		}
	}

	void OnClick()
	{
		ButtonGetChecked();
	}
}
