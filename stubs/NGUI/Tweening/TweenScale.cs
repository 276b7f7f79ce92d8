// Stand-in for NGUI's TweenScale: tweens the local scale of its object.
using UnityEngine;

public class TweenScale : UITweener
{
	/// <summary>Local scale at the start.</summary>
	public Vector3 from = Vector3.one;

	/// <summary>Local scale at the end.</summary>
	public Vector3 to = Vector3.one;

	protected override void Apply(bool pAtEnd)
	{
		transform.localScale = pAtEnd ? to : from;
	}

	/// <summary>Tweens the scale of pGameObject from its current scale to pScale; the tween ends on
	/// the next frame, whatever pDuration.</summary>
	public static TweenScale Begin(GameObject pGameObject, float pDuration, Vector3 pScale)
	{
		TweenScale aTween = Begin<TweenScale>(pGameObject);
		aTween.from = pGameObject.transform.localScale;
		aTween.to = pScale;
		return aTween;
	}
}
