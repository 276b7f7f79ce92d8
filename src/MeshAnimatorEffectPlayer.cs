using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.Animation;

/// <summary>
/// Starts and stops particle or trail effects on animator bones as the animation's normalized time
/// crosses each timing's start and end.
/// </summary>
[RequireComponent (typeof (MeshAnimator))]
public class MeshAnimatorEffectPlayer : MonoBehaviour
{
	[Serializable]
	public class EffectsBoneInfo
	{
		public string 			boneName;
		public GameObject 		effectPrefab;
		public EffectsTiming[] 	timing;
	}
	
	[Serializable]
	public class EffectsTiming
	{
		/// <summary>
		/// Both times are compared with MeshAnimator.NormalizedTime, so they lie in 0..1.
		/// </summary>
		public float startTime;
		public float endTime;
		public string animationName;
	}
	
	private abstract class EffectsContainer
	{
		public float startTime;
		public float endTime;
		public sbyte animationToken;
		
		public EffectsContainer(float pStartTime, float pEndTime)
		{
			startTime = pStartTime;
			endTime = pEndTime;	
			// -1 never matches the player's token (0..127), so the first run can always start the
			// effect.
			animationToken = -1;
		}
		
		public abstract void Play();
		public abstract void Stop();
		public abstract bool IsPlaying();		
	}
	
	private class ParticlesContainer : EffectsContainer
	{
		public ParticleSystem particle;
		public ParticlesContainer(ParticleSystem pParticle, float pStartTime, float pEndTime) : base(pStartTime, pEndTime)
		{
			particle = pParticle;
		}			
		
		public override void Play()
		{
			particle.Play(true);
		}
		
		public override void Stop()
		{
			particle.Stop(true);
		}
		
		public override bool IsPlaying() {
			return particle.isPlaying;
		}			
	}
	
	private class TrailContainer : EffectsContainer
	{
		public TrailRenderer trail;
		public TrailContainer(TrailRenderer pTrail, float pStartTime, float pEndTime) : base(pStartTime, pEndTime)
		{
			trail = pTrail;
		}
		
		public override void Play()
		{
			trail.enabled = true;
		}
		
		public override void Stop()
		{
			trail.enabled = false;
		}
		
		public override bool IsPlaying() {
			return trail.enabled;
		}						
	}
	
	public EffectsBoneInfo[] 	particleBoneInfos;

	private string animationName;
	private float time;
	private Dictionary<string, List<EffectsContainer>> animationEffectMap;
	private MeshAnimator animator;
	/// <summary>
	/// Bumped on every start or loop, it marks which run an effect already played in, so each
	/// effect starts once per run.
	/// </summary>
	private sbyte animationToken = 0;

	private void Start ()
	{
		animationEffectMap = new Dictionary<string, List<EffectsContainer>>();
		animator = gameObject.GetComponent<MeshAnimator>();
		animator.AnimationFinished += OnAnimationFinished;
		animator.AnimationWillStart += OnAnimationWillStart;
		// A loop counts as a fresh start, so effects replay each cycle.
		animator.AnimationLooped += OnAnimationWillStart;
		foreach(EffectsBoneInfo particleInfo in particleBoneInfos) {
			string boneName = particleInfo.boneName;
			Transform bone = animator.GetParticleBone(boneName);
			
			GameObject effectInstance = null;
			
			foreach (EffectsTiming timingInfo in particleInfo.timing) {
				// One instance per bone info is created by the first timing and shared by the rest
				// through ref.
				EffectsContainer container = InstantiateEffect(particleInfo.effectPrefab, bone, timingInfo, ref effectInstance);					
				if(!animationEffectMap.ContainsKey(timingInfo.animationName)) {
					animationEffectMap[timingInfo.animationName] = new List<EffectsContainer>();
				}
				animationEffectMap[timingInfo.animationName].Add(container);
			}
		}
	}
	
	private void OnDestroy()
	{
		if(animator != null) {
			animator.AnimationFinished -= OnAnimationFinished;
			animator.AnimationWillStart-= OnAnimationWillStart;
			animator.AnimationLooped -= OnAnimationWillStart;
		}
	}
	
	private void OnAnimationFinished(MeshAnimation animation)
	{
		if(animationEffectMap.ContainsKey(animation.Name)) {
			ICollection<EffectsContainer> effectBoneContainers = animationEffectMap[animation.Name];
			if(effectBoneContainers.Count > 0) {
				foreach(EffectsContainer effectContainer in effectBoneContainers) {
					effectContainer.Stop();
				}	
			}
		}
		// Update stays off until the next start or loop.
		enabled = false;
	}

	private void OnAnimationWillStart(MeshAnimation animation)
	{
		enabled = true;
		// Wraps to 0 after 127, staying within sbyte range.
		animationToken = (sbyte)((animationToken + 1) & 127);
	}		

	private void Update()
	{			
		if(animator.CurrentAnimation == null) {
			return;
		}
		
		animationName = animator.CurrentAnimation.Name;
		time = animator.NormalizedTime;
		if(animationEffectMap.ContainsKey(animationName)) {
			foreach(EffectsContainer container in animationEffectMap[animationName] ) {
				// Once an effect has played in this run, only the end time is checked.
				if(time >= container.startTime && container.animationToken != animationToken) {
					// An effect still running from an earlier run is not restarted, and its token
					// is left unchanged, so it is retried next frame.
					if(!container.IsPlaying()) {
						container.Play();
						container.animationToken = animationToken;
					}
				} else if(time >= container.endTime) {
					container.Stop();	
				}
			}								
		}
		
	}
	
	public void StopAllEffects()
	{
		if(animationEffectMap != null) {
			foreach(KeyValuePair<string, List<EffectsContainer>> entry in animationEffectMap)
			{			
				List<EffectsContainer> containerList = entry.Value;
				foreach(EffectsContainer container in containerList) {
					container.Stop();	
				}
			}
		}
	}
	
	private EffectsContainer InstantiateEffect(GameObject pEffectObject, Transform pParentBone, EffectsTiming pTiming, ref GameObject pEffectInstance)
	{
		EffectsContainer container = null;
		if(pEffectInstance == null) {
			pEffectInstance = Instantiate(pEffectObject) as GameObject;
			pEffectInstance.transform.parent = pParentBone;
			pEffectInstance.transform.localPosition = Vector3.zero;
			pEffectInstance.transform.localRotation = Quaternion.identity;
		}
		
		// A ParticleSystem on the root takes priority. Otherwise the first TrailRenderer, inactive
		// ones included, is used; the result is null when neither exists.
		ParticleSystem particle = pEffectInstance.GetComponent<ParticleSystem>();
		if(particle != null) {
			container = new ParticlesContainer(particle, pTiming.startTime, pTiming.endTime);
		}
		
		if(container == null) {
			TrailRenderer[] trails = pEffectInstance.GetComponentsInChildren<TrailRenderer>(true);
			if(trails != null && trails.Length > 0) {
				container = new TrailContainer(trails[0], pTiming.startTime, pTiming.endTime);
			}
		}
		return container;
	}
}
