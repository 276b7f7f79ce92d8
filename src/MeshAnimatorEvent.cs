using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.Animation;

/// <summary>
/// Raises named events as the MeshAnimator on this object passes set points of its animations.
/// Each event fires once per run of its animation; a loop starts a new run.
/// </summary>
[RequireComponent(typeof(MeshAnimator))]
public class MeshAnimatorEvent : MonoBehaviour
{
	[Serializable]
	public class AnimationEventInfo
	{
		public string eventName;
		public string animationName;
		/// <summary>
		/// Compared with MeshAnimator.NormalizedTime, so it lies in 0..1.
		/// </summary>
		public float time;
	}

	public AnimationEventInfo[] events = new AnimationEventInfo[0];

	private Dictionary<string, Action<string, MeshAnimator>> callbacks = new Dictionary<string, Action<string, MeshAnimator>>();
	private MeshAnimator animator;
	private float lastTime;

	private void Awake()
	{
		animator = GetComponent<MeshAnimator>();
		animator.AnimationStarted += OnAnimationRunStarted;
		animator.AnimationLooped += OnAnimationRunStarted;
	}

	private void OnDestroy()
	{
		animator.AnimationStarted -= OnAnimationRunStarted;
		animator.AnimationLooped -= OnAnimationRunStarted;
	}

	public void RegisterEventCallback(string pEventName, Action<string, MeshAnimator> pCallback)
	{
		Action<string, MeshAnimator> registered;
		callbacks.TryGetValue(pEventName, out registered);
		callbacks[pEventName] = registered + pCallback;
	}

	public void UnregisterEventCallback(string pEventName, Action<string, MeshAnimator> pCallback)
	{
		Action<string, MeshAnimator> registered;
		if (callbacks.TryGetValue(pEventName, out registered))
		{
			callbacks[pEventName] = registered - pCallback;
		}
	}

	private void OnAnimationRunStarted(MeshAnimation pAnimation)
	{
		lastTime = -1f;
	}

	/// <summary>
	/// Fires the events of the current animation whose time was passed since the last frame.
	/// </summary>
	private void Update()
	{
		MeshAnimation animation = animator.CurrentAnimation;
		if (animation == null)
		{
			return;
		}
		float time = animator.NormalizedTime;
		foreach (AnimationEventInfo info in events)
		{
			Action<string, MeshAnimator> callback;
			if (info.animationName == animation.Name && info.time > lastTime && info.time <= time
				&& callbacks.TryGetValue(info.eventName, out callback) && callback != null)
			{
				callback(info.eventName, animator);
			}
		}
		lastTime = time;
	}
}
