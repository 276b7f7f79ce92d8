using UnityEngine;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Battle;

/// <summary>
/// Base class for projectile flyers that do not have a defined path.
/// </summary>
public class UnguidedProjectileFlyer : AbstractProjectileFlyer
{
    /// <summary>
    /// Squared hit radius, about 0.87 units.
    /// </summary>
    private const float EXPLOSION_RADIUS_SQUARED    = 0.75f;

    protected override bool IsTargetHit()
    {
        // Checks only the fixed launch-time target point; a moving target is not followed.
        return (CachedTransform.position - targetPoint).sqrMagnitude < EXPLOSION_RADIUS_SQUARED;
    }

    protected override void MoveProjectile()
    {
        // Straight line at constant speed, with the step clamped the same way as guided flyers.
        CachedTransform.position += currentFlightDirection * Speed * Mathf.Min(Time.deltaTime, 0.0333f);
    }
}
