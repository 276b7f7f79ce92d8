/*
 * Moves a projectile GameObject from a launch point toward a target each frame and reports when
 * the flight ends. Fire stores the target and calls InitializeFlight. InitializeFlight places and
 * orients the object, records the launch time, activates it and raises OnProjectileFired. While
 * the object is active, Update lets the subclass move it through MoveProjectile. The flight ends
 * when IsTargetHit is true or the lifetime has run out. In both cases the impact effect and sound
 * play, OnProjectileHitTarget is raised and the object is deactivated. Awake deactivates the
 * object, so it stays idle until fired.
 */
using UnityEngine;
using System;

using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Audio;

/// <summary>
/// Base class for all flyers that are capable of moving a projectile launched from launch to its target.
/// </summary>
[DisallowMultipleComponent()]
public abstract class AbstractProjectileFlyer : MonoBehaviour
{
    public event Action<AbstractProjectileFlyer> OnProjectileHitTarget;
    public event Action<AbstractProjectileFlyer> OnProjectileFired;

    public float                                Speed               = 10f;

    /// <summary>
    /// Flights older than this many seconds end as if they had hit, so a projectile that never
    /// reaches its target still raises the hit event and goes idle.
    /// </summary>
    [SerializeField]
    protected float                             maxLifetimeSeconds  = 8;
    [SerializeField]
    private ParticleSystem                      ImpactParticleEffect;
    [SerializeField]
    private string                              impactSoundEffectId;

    protected Vector3                           targetPoint;
    protected Transform                         targetTransform;

    protected Vector3                           currentFlightDirection;
    protected float                             currentFlightSpeed;

    /// <summary>
    /// Holds Time.timeSinceLevelLoad at the latest launch and is reset on every Fire, so each
    /// flight gets the full lifetime.
    /// </summary>
    private float                               launchTime;

    protected abstract bool IsTargetHit();
    protected abstract void MoveProjectile();

    protected Transform CachedTransform { get; private set; }

    /// <summary>
    /// Computes the direction for an object to be launched at a specific point
    /// </summary>
    public virtual Vector3 CalculateRequiredLaunchVector(Vector3 pOrigin, Vector3 pTargetPoint)
    {
        return (pTargetPoint - pOrigin).normalized;
    }

    public virtual void Fire(Vector3 pOrigin, Vector3 pDirection, Vector3 pTargetPosition, Transform pTargetTransform = null)
    {
        targetTransform = pTargetTransform;
        targetPoint = pTargetPosition;

        InitializeFlight(pOrigin, pDirection);
    }

    protected void InitializeFlight(Vector3 pOrigin, Vector3 pDirection)
    {
        CachedTransform.position = pOrigin;
        // The object's forward uses the raw direction, while the stored flight direction is
        // normalized; a zero direction leaves currentFlightDirection at zero.
        CachedTransform.forward = pDirection;

        currentFlightDirection = pDirection.normalized;
        currentFlightSpeed = Speed;

        launchTime = Time.timeSinceLevelLoad;

        Activate(true);

        TriggerFiredEvent();
    }

    private void Update()
    {
        MoveProjectile();

        // The projectile moves before the checks, so the hit test sees this frame's position.
        if (IsTargetHit() || HasExceededLifetime())
        {
            TriggerHitTargetEvent();
            Activate(false);
        }
    }
    private bool HasExceededLifetime()
    {
        return ((Time.timeSinceLevelLoad - launchTime) > maxLifetimeSeconds);
    }

    private void Awake()
    {
        UpdateCachedTransform();
        Activate(false);
    }

    protected void UpdateCachedTransform()
    {
        if (CachedTransform == null)
            CachedTransform = transform;
    }

    protected void TriggerHitTargetEvent()
    {
        if (this.ImpactParticleEffect != null)
        {
            // Only the yaw is kept, so the effect stands upright. A projectile pitched down 30°
            // with yaw 90° spawns its effect at rotation (0, 90, 0).
            Quaternion effectRotation = Quaternion.Euler(0f, CachedTransform.rotation.eulerAngles.y, 0f);
            BattlePool.Instance.SpawnAndPlayEmitter(this.ImpactParticleEffect, CachedTransform.position, effectRotation);
        }

        if (!string.IsNullOrEmpty(impactSoundEffectId))
        {
            SoundFXManager.Instance.PlaySoundFX(impactSoundEffectId);
        }
        
        if (OnProjectileHitTarget != null)
        {
            OnProjectileHitTarget(this);
        }
    }

    protected void TriggerFiredEvent()
    {
        if (OnProjectileFired != null)
        {
            OnProjectileFired(this);
        }
    }

    /// <summary>
    /// Deactivating the GameObject also stops Unity from calling Update, which is what halts the
    /// flight.
    /// </summary>
    public void Activate(Boolean pActivate)
    {
        gameObject.SetActive(pActivate);
    }

    public Boolean IsFlying()
    {
        return gameObject.activeSelf;
    }

    protected virtual void OnDestroy()
    {
        OnProjectileHitTarget = null;
    }
}
