/*
 * Four public scale values that TargetFollowingUI stores as zoomProperties when present.
 */
using UnityEngine;

public class TargetFollowingZoomProperties : MonoBehaviour
{
	public float BaseScale;
	public float ScalePivot;
	public float ScaleMinClamp;
	public float ScaleMaxClamp;
}
