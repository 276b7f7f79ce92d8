/*
 * Wraps a projectile object whose first flyer component among its children does the flying.
 * FireProjectile stores the caller's damage callback and starts the flyer. When the flyer reports
 * a hit, the callback runs first and the entity then expires, so its pool can reuse it.
 */
using UnityEngine;
using System;

namespace JALVEDOR.CCMafia.Battle
{
    /// <summary>
    /// Represents a wrapper around a projectile flyer component for easier recycling/caching.
    /// </summary>
    internal class GenericProjectileEntity : AbstractProjectileEntity
    {
        private AbstractProjectileFlyer projectileFlyer;
        public Action<AbstractProjectileFlyer>  OnHitPayloadDelegate;

        public GenericProjectileEntity(GameObject gameObject) : base(gameObject)
        {
            // Inactive children are included because flyers deactivate themselves in Awake. If no
            // flyer is found, FireProjectile does nothing and Flyer returns null.
            AbstractProjectileFlyer[] children = gameObject.GetComponentsInChildren<AbstractProjectileFlyer>(true);
            if (children.Length > 0)
            {
                projectileFlyer = children[0];
                projectileFlyer.OnProjectileHitTarget += ProjectileHitTargetEventHandler;
            }
        }

        public override AbstractProjectileFlyer Flyer
        {
            get { return projectileFlyer; }
        }

        public override void FireProjectile(Vector3 pLaunchPosition, Vector3 pDirection, Vector3 pTargetPosition, Action<AbstractProjectileFlyer> pDamagePayloadDelegate, Transform pTrackingTarget = null)
        {
            if (projectileFlyer == null)
            {
                return;
            }

            // Replaced on every fire, so a reused entity applies only the latest shot's payload.
            OnHitPayloadDelegate = pDamagePayloadDelegate;

            projectileFlyer.Fire(pLaunchPosition, pDirection, pTargetPosition, pTrackingTarget);
        }

        protected void ProjectileHitTargetEventHandler(AbstractProjectileFlyer pFlyer)
        {
            // The payload runs before expiry, while the entity is not yet back in its pool.
            OnHitPayloadDelegate(pFlyer);

            ExpireProjectile();
        }

        public override void Dispose()
        {
            if (projectileFlyer != null)
            {
                // Removes the handler the constructor added before the scene object is destroyed.
                projectileFlyer.OnProjectileHitTarget -= ProjectileHitTargetEventHandler;
            }

            base.Dispose();
        }
    }
}
