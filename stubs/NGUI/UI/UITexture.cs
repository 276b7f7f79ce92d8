// Stand-in for NGUI's UITexture: a widget showing a whole texture, which it keeps.
using UnityEngine;

public class UITexture : UIWidget
{
	/// <summary>The texture shown.</summary>
	public Texture mainTexture;
}
