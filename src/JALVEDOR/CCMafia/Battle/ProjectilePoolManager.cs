using System.Collections.Generic;

using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.Battle
{
    /// <summary>
    /// Manages the pooling of the recycling of projectiles during gameplay.
    /// </summary>
    public class ProjectilePoolManager
    {
        #region Static
        private static ProjectilePoolManager instance = null;
        public static ProjectilePoolManager Instance
        {
            get { return instance ?? (instance = new ProjectilePoolManager()); }
        }
        #endregion

        /// <summary>
        /// Pools are keyed by asset and factory together, so one asset wrapped by two factories
        /// gets two pools.
        /// </summary>
        private struct PoolKeyTuple
        {
            public string AssetName;
            public ProjectilePool.CreateProjectileEntityCallback Callback;
        }

        Dictionary<PoolKeyTuple, ProjectilePool> battleProjectilePools = new Dictionary<PoolKeyTuple, ProjectilePool>();

        private ProjectilePoolManager()
        {
            // Both mission and PVP battle ends release every pool.
            NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", CleanupOnBattleFinish);
            NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", CleanupOnBattleFinish);
        }

        /// <summary>
        /// Returns the projectile pool for the given asset and creation method, creating it if it does not exist yet.
        /// </summary>
        /// <param name="pProjectileAssetName"> Name of the asset to be loaded from the <see cref="ProjectileAssetManager"/> </param>
        /// <param name="pProjectileCreationMethod"> Callback to use to create the projectile entity</param>
        public ProjectilePool GetCreateProjectilePool(string pProjectileAssetName, ProjectilePool.CreateProjectileEntityCallback pProjectileCreationMethod)
        {
            PoolKeyTuple key;
            key.AssetName = pProjectileAssetName;
            key.Callback = pProjectileCreationMethod;

            // Disposed pools stay in the dictionary and are still handed out here.
            if (battleProjectilePools.ContainsKey(key))
            {
                ProjectilePool existing = battleProjectilePools[key];
                return existing;
            }

            // Starts with one preloaded projectile; more are loaded as needed.
            ProjectilePool newPool = new ProjectilePool(pProjectileAssetName, pProjectileCreationMethod, 1);
            battleProjectilePools.Add(key, newPool);
            return newPool;
        }

        public void ReleasePoolResources()
        {
            foreach (KeyValuePair<PoolKeyTuple, ProjectilePool> iter in battleProjectilePools)
            {
                iter.Value.Dispose();
            }
        }

        private void CleanupOnBattleFinish(BattleResultData x)
        {
            ReleasePoolResources();
        }

        private void Dispose()
        {
            NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", CleanupOnBattleFinish);
            NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", CleanupOnBattleFinish);
        }
    }
}
