/*
 * Steers a projectile straight at a tracked Transform, re-aiming every frame, and ends the flight
 * within a fixed radius of it.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Audio;

using JALVEDOR.CCMafia.Battle;

/// <summary>
/// Base class for projectile flyers that only proceeds along a prescribed flight path.
/// </summary>
public class GuidedProjectileFlyer : AbstractProjectileFlyer
{
    private const float EXPLOSION_RADIUS_SQUARED    = 0.75f;
    private void Reset()
    {
        Speed = 10;
    }
    protected virtual void GuidanceUpdate()
    {
        // Reads targetTransform every frame, so Fire must be given a tracking Transform.
        targetPoint = targetTransform.position;
        currentFlightDirection = (targetPoint - CachedTransform.position).normalized;
    }

    protected override void MoveProjectile()
    {
        GuidanceUpdate();

        // The frame time is capped at 0.0333 s, so at speed 10 a long frame moves the projectile
        // at most about 0.33 units.
        CachedTransform.position += currentFlightDirection * Speed * Mathf.Min(Time.deltaTime, 0.0333f);
        CachedTransform.rotation = Quaternion.LookRotation(currentFlightDirection);
    }

    protected override bool IsTargetHit()
    {
        // A squared distance below 0.75 means within about 0.87 units.
        return ((CachedTransform.position - targetTransform.position).sqrMagnitude < EXPLOSION_RADIUS_SQUARED);
    }

    protected override void OnDestroy()
    {
        targetTransform = null;

        base.OnDestroy();
    }
}
