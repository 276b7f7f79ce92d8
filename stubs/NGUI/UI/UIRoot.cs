// Stand-in for NGUI's UIRoot: the top of an interface hierarchy, keeping its scaling style.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>How the interface scales with the screen.</summary>
	public enum Scaling
	{
		PixelPerfect
	}

	/// <summary>How the interface scales with the screen.</summary>
	public Scaling scalingStyle = Scaling.PixelPerfect;
}
