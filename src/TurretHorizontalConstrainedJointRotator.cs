using UnityEngine;
using JALVEDOR.CCMafia.Battle;


/// <summary>
/// A rotator that handles the rotation of turret or head joints
/// limited to a rotational contraint.
/// </summary>
public class TurretHorizontalConstrainedJointRotator : TurretHorizontalJointRotator {

	/// <summary>
	/// Half-width of the allowed yaw arc around the neutral yaw. The default 55 allows 110 degrees
	/// in total.
	/// </summary>
	[SerializeField, Range(0, 180)]
	protected float rotationalConstraintDeg = 55;

	public override void UpdateAim(Vector3 pTarget, float pDeltaTime, float pPercentMaxRotationRate, AimingAlgorithm pAimAlgorithm)
	{
		// Scaling the step time scales the turn limit for this frame, so 0.5 halves the turn rate.
		pDeltaTime *= pPercentMaxRotationRate;
		Vector3 direction = pAimAlgorithm(cachedJointTransform.position, pTarget);
		Vector3 hdirection = direction;
		// Pitch is dropped so only yaw toward the target is followed.
		hdirection.y = 0.0f;
		// Compute the rotational difference between the target aim direction and the current aim direction
		Quaternion targetAimRotation = Quaternion.LookRotation(hdirection, Vector3.up);
		// Compute the target local rotation
		Quaternion desiredRelativeRotation = inverseOriginalInheritedOrientation * targetAimRotation;
			
		// Figure out the neutral position and the current location
		float neutralYaw = BattleUtils.NormalizeAngleDegrees(originalLocalOrientation.eulerAngles.y);
		float frameDegreeDelta = aimConvergenceRateDeg * pDeltaTime;

		float currentDegrees = cachedJointTransform.localRotation.eulerAngles.y;
		float desiredDegrees = desiredRelativeRotation.eulerAngles.y;

		// Both angles are expressed relative to the neutral yaw, so the subtraction and the arc
		// clamp below compare values in the same range.
		float normalizedDesired = BattleUtils.NormalizeAngleDegrees(desiredDegrees, neutralYaw);
		float normalizedCurrent = BattleUtils.NormalizeAngleDegrees(currentDegrees, neutralYaw);

		float degreeDifference = normalizedDesired - normalizedCurrent;
		// Turns at most aimConvergenceRateDeg * deltaTime. For example, 180 deg/s with a 0.02 s
		// step gives 3.6 degrees this frame.
		float clampedRotation = Mathf.Clamp(degreeDifference, -frameDegreeDelta, frameDegreeDelta);
		float nextLocalAimAngle = BattleUtils.NormalizeAngleDegrees(currentDegrees + clampedRotation, neutralYaw);		
		// Keeps the joint within neutralYaw ± rotationalConstraintDeg.
		float constraintClampedAimAngle = Mathf.Clamp(nextLocalAimAngle, neutralYaw - rotationalConstraintDeg, neutralYaw + rotationalConstraintDeg);
		
		jointIsAtRotationalLimit = Mathf.Approximately(constraintClampedAimAngle, nextLocalAimAngle);			
		cachedJointTransform.localRotation = Quaternion.Euler(0.0f, constraintClampedAimAngle, 0.0f);
		currentDeflectionAngle = constraintClampedAimAngle;
		
		// Measures the desired yaw against the yaw actually applied. A target well outside the arc
		// therefore keeps finishedAiming false.
		float degreeAccuracy = Mathf.Abs(BattleUtils.NormalizeAngleDegrees(desiredDegrees - constraintClampedAimAngle, 0.0f));
		finishedAiming = degreeAccuracy <= minimumAimAccuracyDeg;

	}

	/// <summary>
	/// True once the applied yaw is within minimumAimAccuracyDeg of the desired yaw.
	/// </summary>
	public override bool IsReadyToFire()
	{
		return finishedAiming;
	}

	public override float GetMaxDeflectionAngleDegrees()
	{
		return rotationalConstraintDeg;
	}
}
