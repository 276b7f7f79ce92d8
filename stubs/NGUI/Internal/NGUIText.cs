// Stand-in for NGUI's NGUIText: the text settings shared by labels.

public static class NGUIText
{
	/// <summary>The bitmap font labels print with; none is loaded (art is not in the repository).</summary>
	public static UIFont bitmapFont;
}
