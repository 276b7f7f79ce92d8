// Stand-in for NGUI's UIPanel: the owner of a group of widgets and their clipping. It keeps its
// settings; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	float panelAlpha = 1f;

	/// <summary>How the panel clips its widgets.</summary>
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

	/// <summary>The clip rectangle: centre x, centre y, width, height.</summary>
	public Vector4 baseClipRegion;

	/// <summary>Width of the soft edge of the clip rectangle.</summary>
	public Vector2 clipSoftness;

	/// <summary>Opacity of the panel's widgets.</summary>
	public override float alpha
	{
		get { return panelAlpha; }
		set { panelAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Rebuilds the panel's geometry; nothing is drawn, so there is nothing to rebuild.</summary>
	public void Refresh()
	{
	}
}
