// Stand-in for NGUI's UIRect: the base of widgets and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>Opacity, 0 to 1.</summary>
	public abstract float alpha { get; set; }
}
