/*
 * Moves an unguided projectile along a ballistic arc rather than a straight line. The launch
 * vector comes from the horizontal distance and either a fixed or a solved incline. Fire recovers
 * that incline from the direction, hands it to the evaluator and records the launch time, so
 * MoveProjectile can sample the position from elapsed time. Flight ends near the target point or
 * at ground height.
 */
using JALVEDOR.CCMafia.Battle;
using UnityEngine;

public class BallisticUnguidedProjectileFlyer : UnguidedProjectileFlyer
{
    #region fields / properties
    private const float EXPLOSION_RADIUS = 0.4f;
    private float launchTimeStamp;
    private BallisticsEvaluator evaluator;
    [SerializeField]
    protected bool UseFixedLaunchIncline;
    [SerializeField]
    protected float Gravity = 10f;
    [SerializeField]
    protected float FixedLaunchIncline = 15f;
    #endregion
    private void Reset()
    {
        Speed = 14f;
    }

    public override Vector3 CalculateRequiredLaunchVector(Vector3 pOrigin, Vector3 pTargetPoint)
    {
        var deltaXZoriginTarget = pTargetPoint - pOrigin;
        // Flattening onto the XZ plane makes deltaXZ the ground distance; the height difference is
        // passed to the solver separately.
        deltaXZoriginTarget.y = 0f;
        var deltaXZ = deltaXZoriginTarget.magnitude;
        
        float required_incline = UseFixedLaunchIncline ? FixedLaunchIncline :BallisticsEvaluator.CalculateRequiredLaunchIncline(Speed, Gravity, deltaXZ, pOrigin.y - pTargetPoint.y, true);
        // For example, deltaXZ 10 and incline 45° give y = 10, so the normalized vector rises at
        // 45°.
        deltaXZoriginTarget.y = deltaXZ * Mathf.Tan(Mathf.Deg2Rad * required_incline);
        return deltaXZoriginTarget.normalized;
    }

    public override void Fire(Vector3 pOrigin, Vector3 pDirection, Vector3 pTargetPosition, Transform pTargetTransform = null)
    {
        // The Euler x pitch is positive when pointing down, so negating it yields an upward
        // incline.
        float launchIncline = -Quaternion.LookRotation(pDirection).eulerAngles.x;
        launchIncline = BattleUtils.NormalizeAngleDegrees(launchIncline, 0f);
        this.evaluator.InitializeFixedAngle(pOrigin, pTargetPosition, launchIncline, Gravity);
        this.launchTimeStamp = Time.timeSinceLevelLoad;
        base.Fire(pOrigin, pDirection, pTargetPosition, pTargetTransform);
    }

    protected override void MoveProjectile()
    {
        var prev = this.CachedTransform.position;
        // The position is read from elapsed time rather than accumulated per frame.
        this.CachedTransform.position = this.evaluator.Evaluate(Time.timeSinceLevelLoad - this.launchTimeStamp);
        var vFlightDir = CachedTransform.position - prev;
        this.currentFlightDirection = vFlightDir.normalized;
        // Speed is this frame's displacement divided by deltaTime.
        this.currentFlightSpeed = vFlightDir.magnitude / Time.deltaTime;
        this.CachedTransform.forward = this.currentFlightDirection;
    }

    protected override bool IsTargetHit()
    {
        // Counts as a hit within 0.4 units of the target point, or once the projectile reaches y =
        // 0.
        return (CachedTransform.position - this.targetPoint).magnitude < EXPLOSION_RADIUS || CachedTransform.position.y <= 0f;
    }
}
