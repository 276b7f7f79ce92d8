// Stand-in for NGUI's UILabel: a text widget. It keeps its text, font and size settings.
using UnityEngine;

public class UILabel : UIWidget
{
	/// <summary>What the label does with text that does not fit.</summary>
	public enum Overflow
	{
		ShrinkContent,
		ResizeHeight
	}

	/// <summary>The text shown.</summary>
	public string text = "";

	/// <summary>Font size in pixels.</summary>
	public int fontSize = 16;

	/// <summary>The bitmap font, when the label prints with one.</summary>
	public UIFont bitmapFont;

	/// <summary>The dynamic font, when the label prints with one.</summary>
	public Font trueTypeFont;

	/// <summary>What the label does with text that does not fit.</summary>
	public Overflow overflowMethod = Overflow.ShrinkContent;
}
