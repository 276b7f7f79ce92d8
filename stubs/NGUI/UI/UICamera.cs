// Stand-in for NGUI's UICamera: turns input into events on the widgets under it. There is no
// input, so no event is sent and nothing is ever hit.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>The last raycast hit of an input event (none: there is no input).</summary>
	public static RaycastHit lastHit;

	/// <summary>Layers whose objects receive events.</summary>
	public LayerMask eventReceiverMask;
}
