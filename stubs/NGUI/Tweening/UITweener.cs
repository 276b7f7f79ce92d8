// Stand-in for NGUI's UITweener: the base of the tweens. A tween that plays reaches its end value
// on the next frame, then switches itself off and runs its onFinished list.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	int playFrame;

	/// <summary>Run when the tween reaches its end.</summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>Sets the tweened value to its start (pAtEnd false) or its end (pAtEnd true).</summary>
	protected abstract void Apply(bool pAtEnd);

	/// <summary>The tween of type T on pGameObject (added when missing), playing from now.</summary>
	protected static T Begin<T>(GameObject pGameObject) where T : UITweener
	{
		T aTween = pGameObject.GetComponent<T>();
		if (aTween == null)
		{
			aTween = pGameObject.AddComponent<T>();
		}
		aTween.PlayForward();
		return aTween;
	}

	void OnEnable()
	{
		playFrame = Time.frameCount;
	}

	void Update()
	{
		if (Time.frameCount <= playFrame)
		{
			return;
		}
		Apply(true);
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	/// <summary>Puts the tweened value back to its start.</summary>
	public void ResetToBeginning()
	{
		playFrame = Time.frameCount;
		Apply(false);
	}

	/// <summary>Plays the tween towards its end.</summary>
	public void PlayForward()
	{
		playFrame = Time.frameCount;
		enabled = true;
	}
}
