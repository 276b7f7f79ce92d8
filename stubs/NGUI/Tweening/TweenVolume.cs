// Stand-in for NGUI's TweenVolume: tweens the volume of the AudioSource on its object.
using UnityEngine;

public class TweenVolume : UITweener
{
	/// <summary>Volume at the start.</summary>
	public float from;

	/// <summary>Volume at the end.</summary>
	public float to = 1f;

	protected override void Apply(bool pAtEnd)
	{
		AudioSource aSource = GetComponent<AudioSource>();
		if (aSource != null)
		{
			aSource.volume = pAtEnd ? to : from;
		}
	}

	/// <summary>Tweens the volume of pGameObject's AudioSource from its current volume to pVolume;
	/// the tween ends on the next frame, whatever pDuration.</summary>
	public static TweenVolume Begin(GameObject pGameObject, float pDuration, float pVolume)
	{
		TweenVolume aTween = Begin<TweenVolume>(pGameObject);
		AudioSource aSource = pGameObject.GetComponent<AudioSource>();
		aTween.from = aSource != null ? aSource.volume : 0f;
		aTween.to = pVolume;
		return aTween;
	}
}
