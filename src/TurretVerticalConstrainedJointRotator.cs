/*
 * Pitches a joint about its local X axis toward a target, clamped to rotationalConstraintDeg
 * either side of the joint's original inherited pitch. It turns at most aimConvergenceRateDeg
 * times pPercentMaxRotationRate degrees per second. It reports ready to fire when aimed within
 * minimumAimAccuracyDeg or when the target lies at the constraint.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Battle;

public class TurretVerticalConstrainedJointRotator : TurretVerticalJointRotator {

	[SerializeField, Range(0, 89)]
	protected float rotationalConstraintDeg = 30;

	public override void UpdateAim(Vector3 pTarget, float pDeltaTime, float pPercentMaxRotationRate, AimingAlgorithm pAimAlgorithm) {
		pDeltaTime *= pPercentMaxRotationRate;
		// DeltaAngle maps the 0 to 360 Euler value into -180 to 180, for example 350 becomes -10.
		float normalizedXDegrees = Mathf.DeltaAngle(0f, originalInheritedOrientation.eulerAngles.x);
		Vector3 aimVector = pAimAlgorithm(cachedJointTransform.position, pTarget);
		Vector2 horizVect = new Vector2(aimVector.x, aimVector.z);
		// Converts radians to degrees; y is negated because a positive X rotation pitches down. A
		// target 10 up and 10 ahead gives atan2(-10, 10) = -45.
		float desiredAngle = 57.29578f * Mathf.Atan2(-aimVector.y,horizVect.magnitude);
				
		// With a neutral pitch of 0 and a 30 degree constraint, -45 is clamped to -30.
		desiredAngle = Mathf.Clamp(desiredAngle, normalizedXDegrees - rotationalConstraintDeg, normalizedXDegrees + rotationalConstraintDeg);
				
		// Example step: rate 180, delta 0.02, percent 0.5 gives at most 1.8 degrees this frame.
		currentDeflectionAngle = Mathf.MoveTowardsAngle(currentDeflectionAngle, desiredAngle, aimConvergenceRateDeg * pDeltaTime);
		Vector3 desiredAngles = cachedJointTransform.localEulerAngles;
		desiredAngles.x = currentDeflectionAngle;
		// Only the pitch is replaced; the existing local yaw and roll are kept.
		cachedJointTransform.localEulerAngles = desiredAngles;
	
		// Compares the clamped angle's magnitude with rotationalConstraintDeg, for example -30
		// against 30 counts as at the limit.
		jointIsAtRotationalLimit = Mathf.Approximately(Mathf.Abs(desiredAngle), rotationalConstraintDeg);

		// Measured against the clamped target, so a target outside the range still counts as aimed
		// once the joint reaches the bound.
		float degreeAccuracy = Mathf.Abs(desiredAngle - currentDeflectionAngle);
		this.finishedAiming = degreeAccuracy <= minimumAimAccuracyDeg;
	}

	public override bool IsReadyToFire()
	{
		return jointIsAtRotationalLimit || finishedAiming;
	}

	public override float GetMaxDeflectionAngleDegrees()
	{
		return rotationalConstraintDeg;
	}
}
