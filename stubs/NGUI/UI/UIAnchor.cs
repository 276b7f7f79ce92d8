// Stand-in for NGUI's UIAnchor: pins an object to a side of the screen; it keeps the side.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	/// <summary>The side of the screen an object is pinned to.</summary>
	public enum Side
	{
		Center,
		Bottom
	}

	/// <summary>The side the object is pinned to.</summary>
	public Side side = Side.Center;
}
