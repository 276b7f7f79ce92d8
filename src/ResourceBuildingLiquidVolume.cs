using UnityEngine;

/// <summary>
/// Animates a liquid volume in a "resource building", so that it visually reflects the amount of resources in store.
/// Should be attached to anything that should be a carrier of the visuals
/// </summary>
public class ResourceBuildingLiquidVolume : ResourceBuildingFullnessVisualization 
{
	// the model that reflects the state
	[SerializeField]
	protected GameObject moveableVolume;

	private Transform moveableVolumeTransform;
	
	private float initialHeight;

	[SerializeField]
	protected float maxFillDisplacement = 0.65F;

	void Awake()
	{
		moveableVolumeTransform = moveableVolume.transform;
		initialHeight = moveableVolumeTransform.localPosition.y;
	}


	public override void NotifyFullnessChanged(float pFullnessFraction) 
	{
		pFullnessFraction = Mathf.Clamp01(pFullnessFraction); // ensure the desired 0 to 1 scale

		// update the graphics state to the given fraction
		
		Vector3 transformLocalPosition = moveableVolumeTransform.localPosition;
		// The height is linear in fullness: for example, 0.5 with the default 0.65 lifts the
		// volume 0.325 above its starting height.
		transformLocalPosition.y = maxFillDisplacement * pFullnessFraction + initialHeight;
		moveableVolumeTransform.localPosition = transformLocalPosition;

	}
}
