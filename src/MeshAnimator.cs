using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALVEDOR.Animation;
using JALVEDOR.Util;

/// <summary>
/// Plays a MeshAnimation by swapping the MeshFilter mesh. It is ticked through UpdateMonoBehaviour
/// after registering with MeshAnimatorController in Awake, and unregisters in OnDestroy.
/// </summary>
[RequireComponent (typeof (MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class MeshAnimator : MonoBehaviour, IUpdatableMonoBehaviour
{
	public Action<MeshAnimation> AnimationStarted;
	public Action<MeshAnimation> AnimationWillStart;
	public Action<MeshAnimation> AnimationFinished;
	public Action<MeshAnimation> AnimationLooped;

	public MeshAnimationGroup AnimationGroup{get; protected set;}
	public MeshAnimation CurrentAnimation{get; protected set;}
	public bool IsRepeatPlay{get; protected set;}
	public bool IsPlaying{get; protected set;}
	public int CurrentFrame {get; protected set;}
	/// <summary>
	/// Multiplies the frame interval, so 2.0 plays at half speed.
	/// </summary>
	public float SpeedFactor{get; set;}
	
	public float NormalizedTime{
		get{
			return normalizedTime;
		}
	}

	protected float normalizedTime;
	protected float normalizedRatio;
	protected float frameInterval;
	protected float nextUpdate;
	protected float lastUsedAnimationTime;
	protected float animationSpecificSpeedFactor = 1.0f;

	protected int startFrame;
	protected int endFrame;

	//Cached components
	protected MeshFilter meshFilter;
	protected MeshRenderer meshRenderer;
	protected List<string> particleBoneNames;
	protected List<Transform> particleBoneTransforms;
	protected Transform cachedTransform;

	[SerializeField]
	protected float walkSpeedScale = 1.0f;
	protected Dictionary<string, float> animationsSpeedFactor = new Dictionary<string, float>();

	protected void Awake ()
	{
		cachedTransform = transform;
		meshFilter = gameObject.GetComponent<MeshFilter>();
		meshRenderer = gameObject.GetComponent<MeshRenderer>();
		particleBoneNames = new List<string>();
		particleBoneTransforms = new List<Transform>();
		SpeedFactor = 1.0f;
		// Read once here, so later inspector changes to walkSpeedScale do not apply. Speed factors
		// divide the interval, so 2 makes Walk frames half as long.
		animationsSpeedFactor["Walk"] = walkSpeedScale;
		MeshAnimatorController.AddAnimator(this);
	}

	/// <summary>
	/// Creates one child GameObject per bone name. Calling this again adds a second set.
	/// </summary>
	public void SetAnimationGroup (MeshAnimationGroup pGroup)
	{
		AnimationGroup = pGroup;
		if(pGroup.BoneNames != null) {
			foreach (string boneName in pGroup.BoneNames) {
				GameObject gameObject = new GameObject(boneName);
				gameObject.transform.parent = cachedTransform;
				particleBoneNames.Add(boneName);
				particleBoneTransforms.Add(gameObject.transform);
			}		
		}		
	}

	public int GetAnimationFrameCount (string pAnimName)
	{
		int frameCount = 0;
		MeshAnimation animation = AnimationGroup.GetAnimation(pAnimName);
		if(animation != null) {
			frameCount = animation.FrameCount;
		}
		return frameCount;
	}

	public float GetAnimationSpeedFactor(string pAnimationName)
	{
		if (animationsSpeedFactor.ContainsKey(pAnimationName)) {
			return animationsSpeedFactor[pAnimationName];
		}
        return 1.0f;
	}

	public void SetAnimationSpeedFactor(string pAnimationName, float pFactor)
	{
		animationsSpeedFactor[pAnimationName] = pFactor;
	}

	public void Play (string pAnimName, bool pRepeat = false)
	{
		MeshAnimation animation = AnimationGroup.GetAnimation(pAnimName);
		if(animation != null) {
			int startFrame = 0;
			PlayRange(pAnimName, pRepeat, startFrame);
		}
	}

	public void PlayRange (string pAnimName, bool pRepeat = false, int pStart = 0, int pEnd = -1)
	{
		// Stopping first raises AnimationFinished before the new animation's start events.
		if(IsPlaying && CurrentAnimation != null) {
			Stop();
		}
		
		CurrentAnimation = AnimationGroup.GetAnimation(pAnimName);
		IsRepeatPlay = pRepeat;
		if(CurrentAnimation != null) {
			
			if(AnimationWillStart != null) {
				AnimationWillStart(CurrentAnimation);
			}
			
			// pEnd -1 means the last frame; other values are clamped to valid frame indices.
			startFrame = Mathf.Clamp(pStart, 0, CurrentAnimation.FrameCount - 1);
			
			if (pEnd == -1) {
				endFrame = CurrentAnimation.FrameCount - 1;
			} else {
				endFrame = Mathf.Clamp(pEnd, 0, CurrentAnimation.FrameCount - 1);
			}
			
			// Fps 30, SpeedFactor 1 and an animation factor of 2 give 1/30 * 1 * 0.5, about 0.0167
			// s per frame.
			animationSpecificSpeedFactor = 1.0f / GetAnimationSpeedFactor(pAnimName);				
			frameInterval = 1 / AnimationGroup.Fps;
           	nextUpdate = Time.time + frameInterval * SpeedFactor *  animationSpecificSpeedFactor;
			lastUsedAnimationTime = Time.time;
			CurrentFrame = startFrame;
			
			// Guards the division for an animation with no frames.
			if(CurrentAnimation.FrameCount == 0) {
				normalizedRatio = 0.0f;
			} else {
				normalizedRatio = 1.0f / CurrentAnimation.FrameCount;
			}
			SetNormalizedTime();
				
			IsPlaying = true;
			if(AnimationStarted != null) {
				AnimationStarted(CurrentAnimation);
			}
		}
	}

	public void Stop()
	{
		IsPlaying = false;
		MeshAnimation animation = CurrentAnimation;
		CurrentAnimation = null;
		
		if(AnimationFinished != null) {
			AnimationFinished(animation);
		}
	}
	
	public bool ContainsBone(string pBoneName)
	{
		return particleBoneNames.Contains(pBoneName);
	}
	
	public Transform GetParticleBone(string pBoneName)
	{
		int index = particleBoneNames.IndexOf(pBoneName);
		if(index >= 0) {
			return particleBoneTransforms[index];
		}
		return null;
	}
	
	protected void SetNormalizedTime()
	{
		// Normalized over the whole animation, not the played range. Frame 15 of 30 gives 0.5,
		// clamped to 0..1.
		normalizedTime = CurrentFrame * normalizedRatio;
		normalizedTime = Mathf.Clamp(normalizedTime, 0.0f, 1.0f);
	}
	
	protected void UpdateParticleTransforms(int pFrame)
	{
		for(int i = 0; i < particleBoneNames.Count; i++) {
			string boneName = particleBoneNames[i];
			Transform boneTransform = particleBoneTransforms[i];
			
			// Bone transforms follow the frame being displayed.
			boneTransform.localPosition = CurrentAnimation.GetBonePosition(pFrame, boneName);
			boneTransform.localRotation = CurrentAnimation.GetBoneRotation(pFrame, boneName);
		}	
	}

	public void UpdateMonoBehaviour()
	{
		if (IsPlaying && CurrentAnimation != null) {
			
			// Update mesh
    	    meshFilter.mesh = CurrentAnimation.GetFrame(CurrentFrame);
			UpdateParticleTransforms(CurrentFrame);

			float currTime = Time.time;
			if (currTime > nextUpdate) {
                float animationFrameInterval = frameInterval * SpeedFactor * animationSpecificSpeedFactor;

                // If the last update was really long ago, the CurrentFrame index may need to be incremented by more than 1
                int framesSkipped = 0;
                float timeElapsedSinceLastAnimationUpdate = currTime - lastUsedAnimationTime;

                // Counts whole intervals elapsed. An interval of 0.04 with 0.1 s elapsed gives 2
                // frames, leaving 0.02.
                while (timeElapsedSinceLastAnimationUpdate >= animationFrameInterval) {
                    timeElapsedSinceLastAnimationUpdate -= animationFrameInterval;
                    framesSkipped++;
                }
				
                if (framesSkipped > 0)
                {
                    CurrentFrame += framesSkipped;
                    SetNormalizedTime();

                    float timeElapsedAfterAnimationUpdated = currTime - nextUpdate;
                    nextUpdate = lastUsedAnimationTime + ((framesSkipped+1) * animationFrameInterval);
                    lastUsedAnimationTime = currTime - timeElapsedAfterAnimationUpdated;
                }			
			}
			
			// AnimationLooped fires on passing the range end even when not repeating.
			if(CurrentFrame > endFrame) {
				
				if(AnimationLooped != null) {
					AnimationLooped(CurrentAnimation);
				}
				
				if(IsRepeatPlay) {
					if(endFrame <= 0) {
						CurrentFrame = 0;
					} else {
						// Wraps by subtracting endFrame, so play resumes near 0 rather than
						// startFrame. With endFrame 20, frame 22 becomes 2.
						while(CurrentFrame >= endFrame) {
							CurrentFrame -= endFrame;
						}
					}
				} else {
					// Holds the last frame; Stop clears CurrentAnimation, so the shown mesh stays.
					CurrentFrame = endFrame;
					Stop();
				}
			}
		}
	}

	private void OnDestroy ()
	{
		MeshAnimatorController.RemoveAnimator(this);
	}
}
