using UnityEngine;

/// <summary>
/// Base class for aiming a single joint. Subclasses step the aim per call and report readiness and
/// deflection limits.
/// </summary>
public abstract class TurretJointRotator : MonoBehaviour {

	[SerializeField]
	protected float aimConvergenceRateDeg = 180.0f;
	[SerializeField]
	protected float minimumAimAccuracyDeg = 1.0f;

	protected Vector3 neutralAimPose;
	protected Vector3 aimTarget;
	/// <summary>
	/// Stays false until UpdateAim has run at least once.
	/// </summary>
	protected bool finishedAiming = false;
	protected bool jointIsAtRotationalLimit = false;
	/// <summary>
	/// Holds the last applied angle in degrees. The vertical rotator feeds it back in as its
	/// current pitch.
	/// </summary>
	protected float currentDeflectionAngle = 0.0f;

	/// <summary>
	/// Cached transform and orientations of the joint, taken on Awake.
	/// </summary>
	protected Transform cachedJointTransform;
	protected Quaternion originalLocalOrientation;
	protected Quaternion originalInheritedOrientation;
	/// <summary>
	/// Captured once in Awake, so later motion of the parent is not reflected. Cached so UpdateAim
	/// can map a world rotation into local space without inverting it every frame.
	/// </summary>
	protected Quaternion inverseOriginalInheritedOrientation;

	private void Awake()
	{
		cachedJointTransform = this.transform;
		originalLocalOrientation = cachedJointTransform.localRotation;
		originalInheritedOrientation = Quaternion.Inverse(cachedJointTransform.localRotation) * cachedJointTransform.rotation;
		inverseOriginalInheritedOrientation = Quaternion.Inverse(originalInheritedOrientation);
		// The joint's world forward at Awake, returned by NeutralAimPose.
		neutralAimPose = cachedJointTransform.forward;
	}


	/// <summary>
	/// Computes and sets the relative local orientation of the joint this TurretJointRotator is attached to.
	/// </summary>
	/// <param name="pTarget">World space position to aim the joint this rotator is attached to at.</param>
	/// <param name="pDeltaTime">Elapsed time of this step.</param>
	/// <param name="pPercentMaxRotationRate">Fraction of the maximum rotation rate to apply.</param>
	/// <param name="pAlgorithm">Computes the aim direction from the joint position to the target.</param>
	public abstract void UpdateAim(Vector3 pTarget, float pDeltaTime, float pPercentMaxRotationRate, AimingAlgorithm pAlgorithm);

	public abstract bool IsReadyToFire();

	/// <summary>
	/// The maximum deflection in degrees the joint rotator can handle.
	/// </summary>
	/// <returns>The max deflection angle degrees.</returns>
	public abstract float GetMaxDeflectionAngleDegrees();

	public Vector3 NeutralAimPose()
	{
		return neutralAimPose;
	}

	public float GetCurrentDeflectionAngleDegrees()
	{
		return currentDeflectionAngle;
	}

	/// <summary>
	/// Default aim: the straight vector from joint to target, so its magnitude is the distance.
	/// </summary>
	public static Vector3 DirectAimAlgorithm(Vector3 pFrom, Vector3 pTo)
	{
		return pTo - pFrom;
	}
}
