// Stand-in for NGUI's TweenPosition: tweens the local position of its object.
using UnityEngine;

public class TweenPosition : UITweener
{
	/// <summary>Local position at the start.</summary>
	public Vector3 from;

	/// <summary>Local position at the end.</summary>
	public Vector3 to;

	protected override void Apply(bool pAtEnd)
	{
		transform.localPosition = pAtEnd ? to : from;
	}
}
