using UnityEngine;
using JALVEDOR.CCMafia.Battle;

/// <summary>
/// A rotator that handles the rotation of turret or head joints
/// with no rotational constraint.
/// </summary>
public class TurretHorizontalFreeJointRotator : TurretHorizontalJointRotator {

	/// <summary>
	/// Reported as the max deflection because an unconstrained joint can reach any yaw, up to half
	/// a turn either side.
	/// </summary>
	protected float halfTurnAngle = 180.0f;

	private void UpdateAimContinous(Vector3 pTarget, float pDeltaTime)
	{
	}

	public override void UpdateAim(Vector3 pTarget, float pDeltaTime, float pPercentMaxRotationRate, AimingAlgorithm pAimAlgorithm)
	{
		// Scaling the step time scales the turn rate for this frame.
		pDeltaTime *= pPercentMaxRotationRate; 
		Vector3 direction = pAimAlgorithm(cachedJointTransform.position, pTarget);
		Vector3 hdirection = direction;
		hdirection.y = 0.0f;

		// Compute the rotational difference between the target aim direction and the current aim direction
		Quaternion targetAimRotation = Quaternion.LookRotation(hdirection, Vector3.up);

		// Compute the target local orientation	
		Quaternion desiredRelativeRotation = inverseOriginalInheritedOrientation * targetAimRotation;

		// Rotate one frame step toward the target orientation
		float frameDegreeDelta = aimConvergenceRateDeg * pDeltaTime;
		// RotateTowards moves at most frameDegreeDelta and never overshoots the target.
		cachedJointTransform.localRotation = Quaternion.RotateTowards(
			cachedJointTransform.localRotation,
			desiredRelativeRotation,
			frameDegreeDelta);
				
		// Compares world rotations: the horizontal look rotation against the joint's resulting
		// world rotation.
		float degreeAccuracy = Quaternion.Angle(targetAimRotation, cachedJointTransform.rotation);
		finishedAiming = degreeAccuracy <= minimumAimAccuracyDeg;

	}

	public override bool IsReadyToFire()
	{
		return finishedAiming;
	}

	public override float GetMaxDeflectionAngleDegrees()
	{
		return halfTurnAngle;
	}
}
