/*
 * Pairs a projectile GameObject with its flyer so a pool can reuse it. Subclasses fire the flyer
 * and call ExpireProjectile when a flight finishes. That raises OnProjectileExpire for the owning
 * pool, and Dispose destroys the GameObject.
 */
using UnityEngine;
using System;

namespace JALVEDOR.CCMafia.Battle
{
    /// <summary>
    /// Represents a wrapper around a projectile flyer component for easier recycling/caching.
    /// </summary>
    public abstract class AbstractProjectileEntity
    {
        /// <summary>
        /// ProjectilePool subscribes to this to push the entity back onto its stack.
        /// </summary>
        public event Action<AbstractProjectileEntity> OnProjectileExpire;

        public GameObject SceneObject             { get; private set; }
        public abstract AbstractProjectileFlyer Flyer                { get; }
        
        public AbstractProjectileEntity(GameObject gameObject)
        {
            SceneObject = gameObject;
        }

        public abstract void FireProjectile(Vector3 pOrigin, Vector3 pDirection, Vector3 pTargetPosition, Action<AbstractProjectileFlyer> pDamagePayloadDelegate, Transform pMainTargetTrackingTransform = null);

        public virtual void Dispose()
        {
            if (SceneObject != null)
            {
                // Destroying SceneObject also destroys the flyer it carries.
                UnityEngine.Object.Destroy(SceneObject);
            }
        }

        protected void ExpireProjectile()
        {
            if (OnProjectileExpire != null)
            {
                OnProjectileExpire(this);
            }
        }
    }
}
