/*
 * Keeps a stack of reusable projectile entities for one asset, each built by a caller-supplied
 * callback. The constructor preloads pInitialCount entities, and GetProjectileEntity loads a new
 * one whenever the stack is empty. Each loaded entity is parented under BattlePool and subscribed
 * to its expire event, which pushes it back when its flight ends. After Dispose, entities still in
 * flight are disposed when they expire instead of being pushed back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.Battle
{
    /// <summary>
    /// Base class for collecting, updating, and recycling projectile entities.
    /// Can be subclassed to allow for higher granularity control over the pool.
    /// </summary>
    public class ProjectilePool
    {
        public delegate AbstractProjectileEntity CreateProjectileEntityCallback(GameObject projectileObject);

        public ProjectilePool(string pProjectileAssetName, CreateProjectileEntityCallback pProjectileCreationCallback, int pInitialCount = 1)
        {
            // Capacity is twice the preload count. With pInitialCount 0 nothing is preloaded, and
            // the first request loads one entity.
            dataPool = new Stack<AbstractProjectileEntity>(pInitialCount * 2);

            assetName                       = pProjectileAssetName;
            projectileEntityCreationCallback = pProjectileCreationCallback;
            isDisposed                      = false;

            for (int i = 0; i < pInitialCount; ++i)
            {
                LoadProjectile();
            }
        }

        public CreateProjectileEntityCallback ProjectileEntityCallback { get { return projectileEntityCreationCallback; } }

        public void ReturnProjectileEntity(AbstractProjectileEntity pEntity)
        {
            // Once the pool is disposed, returning entities are destroyed rather than stored.
            if (!isDisposed)
                dataPool.Push(pEntity);
            else
                pEntity.Dispose();
        }

        public AbstractProjectileEntity GetProjectileEntity()
        {
            if (dataPool.Count <= 0)
            {
                LoadProjectile();
            }

            return dataPool.Pop();
        }

        public AbstractProjectileFlyer GetSampleProjectileFlyer()
        {
            // The sample is a separate inactive instance. It is never on the stack, not parented
            // under BattlePool and not subscribed to expiry, and it lives until Dispose.
            if (dummyProjectile == null)
            {
                dummyProjectile = projectileEntityCreationCallback(ProjectileAssetManager.Instance.LoadProjectile(assetName));
                dummyProjectile.SceneObject.SetActive(false);
            }

            return dummyProjectile.Flyer;
        }

        public void LoadProjectile()
        {
            GameObject projectileObject = ProjectileAssetManager.Instance.LoadProjectile(assetName);
            AbstractProjectileEntity newProjectile = projectileEntityCreationCallback(projectileObject);
            newProjectile.SceneObject.transform.parent = BattlePool.Instance.CachedTransform;

            // This subscription is what brings the entity back onto the stack after each flight.
            newProjectile.OnProjectileExpire += ProjectileHitTargetEventHandler;

            dataPool.Push(newProjectile);
        }

        private void ProjectileHitTargetEventHandler(AbstractProjectileEntity pEntity)
        {
            ReturnProjectileEntity(pEntity);
        }

        public void Dispose()
        {
            // Only entities currently on the stack are disposed here. Ones in flight reach
            // ReturnProjectileEntity later and are disposed there, because isDisposed is set
            // below.
            foreach (AbstractProjectileEntity projEntity in dataPool)
            {
                projEntity.Dispose();
            }

            if (dummyProjectile != null)
            {
                dummyProjectile.Dispose();
                dummyProjectile = null;
            }

            dataPool.Clear();

            isDisposed = true;
        }

        private Stack<AbstractProjectileEntity> dataPool;

        private bool isDisposed;
        private AbstractProjectileEntity dummyProjectile;

        private CreateProjectileEntityCallback projectileEntityCreationCallback;

        private string assetName;
    }
}
