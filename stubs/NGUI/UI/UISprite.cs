// Stand-in for NGUI's UISprite: a widget showing one sprite of an atlas. It keeps the sprite name
// and the grey-out switch (IsGrayscaled, which this project's NGUI added).
public class UISprite : UIWidget
{
	/// <summary>Name of the atlas sprite shown.</summary>
	public string spriteName = "";

	/// <summary>When set, the sprite is shown in shades of grey.</summary>
	public bool IsGrayscaled;
}
