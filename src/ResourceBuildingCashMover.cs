using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animates a model of a volume of cash (that lives in a different, remote bag) in a "resource building", so that it visually reflects the amount of resources in store.
/// Should be attached to anything that should be a carrier of the visuals
/// </summary>
public class ResourceBuildingCashMover : ResourceBuildingFullnessVisualization 
{
	// the model that reflects the state
	[SerializeField]
	protected GameObject moveableVolume;
	
	[SerializeField]
	protected List<GameObject> fluffCashBundles;
	
	[SerializeField]
	protected float showAllFluffPercent = 0.09F; // any amount up to here will display all the available fluff bundles; see below
	
	// how much the maximum is reached in the unity units
	[SerializeField]
	protected float maxFillDisplacement = 0.65F;


	private Transform moveableVolumeTransform;
	
	private float initialHeight;
	
	// optional animation
	private Animation cashFillAnimator;

	private float previousFullnessFraction = 0.0F;

	void Awake()
	{
		moveableVolumeTransform = moveableVolume.transform;
		initialHeight = moveableVolumeTransform.localPosition.y;
		
		// search the children for the animation
		cashFillAnimator = gameObject.GetComponentInChildren<Animation>();
		
		if (cashFillAnimator == null)
		{
			Debug.LogWarning("No cash animator found");	
		}
	}

	void UpdateFillHeight(float pNewFullness)
	{
		Vector3 transformLocalPosition = moveableVolumeTransform.localPosition;
		// The volume rises linearly from its starting height, up to maxFillDisplacement above it
		// at fullness 1.
		transformLocalPosition.y = maxFillDisplacement * pNewFullness + initialHeight;
		moveableVolumeTransform.localPosition = transformLocalPosition;
	}
	
	void UpdateFluffVisibility(float pNewFullness)
	{
		// calculate in the full range amount is up to, and show all if in it
		float fluffTime = pNewFullness/showAllFluffPercent;
		
		int hideCount = Mathf.FloorToInt(fluffCashBundles.Count*fluffTime); // and how many is within range
		
		foreach(GameObject model in fluffCashBundles)
		{
			if ((--hideCount) >= 0)
			{
				model.SetActive(true);
			}
			else 
			{
				model.SetActive(false);
			}
			
		}
	}

	/// <summary>
	/// The same animation plays whether the amount goes up or down. Nothing plays when it is
	/// unchanged.
	/// </summary>
	void PlayFullnessChangeAnimation(float pNewFullness)
	{
		// flag if the resource amount decreased or increased and play the corresponding effect
		
		if (previousFullnessFraction > pNewFullness)
		{
			if (cashFillAnimator != null) 
			{
				cashFillAnimator.Play();
			}
			
		} else if (previousFullnessFraction < pNewFullness)
		{
			if (cashFillAnimator != null) 
			{
				cashFillAnimator.Play();
			}
			
		}
	}


	public override void NotifyFullnessChanged(float pFullnessFraction) 
	{
		pFullnessFraction = Mathf.Clamp01(pFullnessFraction); // ensure the desired 0 to 1 scale
		
		// After clamping, a value that is the same as before changes nothing and does not replay
		// the animation.
		if (pFullnessFraction != previousFullnessFraction)
		{
			// update the graphics state to the given fraction

			UpdateFluffVisibility(pFullnessFraction);
			
			UpdateFillHeight(pFullnessFraction);
			
			// flag...
			PlayFullnessChangeAnimation(pFullnessFraction);
			
			// store the new fullness state
			previousFullnessFraction = pFullnessFraction;
		}
	}
}
