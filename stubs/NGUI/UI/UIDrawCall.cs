// Stand-in for NGUI's UIDrawCall: the draw call of a panel, here only for its clipping modes.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	/// <summary>How a panel clips its widgets.</summary>
	public enum Clipping
	{
		None,
		SoftClip
	}
}
