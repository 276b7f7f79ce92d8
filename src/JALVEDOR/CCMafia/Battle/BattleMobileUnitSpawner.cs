using System;
using JALVEDOR.CCMafia.Data;
using UnityEngine;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.FightClub;
using JALVEDOR.CCMafia.Units;

namespace JALVEDOR.CCMafia.Battle
{
    /// <summary>
    /// The Battle specific spawner wrapper class that simplifies the spawning for battle scenarios.
    /// Internally using the <see cref="MobileUnitGameObjectPool"/> to cleanly manage the pooling and loading of units.
    /// </summary>
    public class BattleMobileUnitSpawner
    {
        /// <summary>
        /// The grid used for this battle
        /// </summary>
        private Grid grid;

        /// <summary>
        /// The parent object to which new units are attached
        /// </summary>
        private GameObject parentObject;

        /// <summary>
        /// The battle controller that owns the battle manager
        /// </summary>
        private BattleController battleController;

        /// <summary>
        /// The mobile unit pool
        /// </summary>
        private MobileUnitGameObjectPool unitPool;

        /// <summary>
        /// Particle prefab played at every unit spawn position; may be null if the resource failed
        /// to load.
        /// </summary>
        private ParticleSystem spawnEffect;

        /// <summary>
        /// Path to the spawn effect prefab
        /// </summary>
        readonly string spawnEffectPath = "Prefabs/FXs/soldier_dispatching_fx";

        public BattleMobileUnitSpawner(BattleController pController, Grid pGrid, GameObject pParentObject)
        {
            this.grid = pGrid;
            this.parentObject = pParentObject;
            this.battleController = pController;

            // Pooled units are created under the controller's parent object, while loaded units
            // are later reparented to parentObject.
            this.unitPool = new MobileUnitGameObjectPool(pController.ParentObject, GameAssetContext.Battle);

            // Loaded once per spawner; when both the prefab and the pool exist it is registered up
            // front with 20 instances so spawn bursts reuse pooled emitters.
            spawnEffect = Resources.Load<ParticleSystem>(spawnEffectPath);
            // Pre register it for better performance
            if (spawnEffect != null && BattlePool.Instance != null)
            {
                BattlePool.Instance.RegisterPrefab(spawnEffect.gameObject, 20);
            }
        }

        #region Defender Soldiers

        /// <summary>
        /// Spawns the specified defender soldier and returns it via the output action
        /// </summary>
        public void SpawnDefenderSoldier(int pSoldierId, int pSoldierLevel, BattleArmyCampBuildingEntity pArmyCampEntity, Action<BattleSoldierDefenderMobileUnit> pOnUnitSpawnedCallback)
        {
            // Defenders always start on a random walkable tile of their own camp, never at a
            // caller-supplied position.
            Point2D randomTile = GridUtil.GetRandomBuildingWalkableTile(pArmyCampEntity);

            // Passing false marks the unit as a defender, which the pool receives as the inverted
            // flag in LoadSoldier.
            CreateSoldierUnitGameObject(pSoldierId, pSoldierLevel, randomTile, false, (pSoldierGameObject) =>
            {
                var unit = new BattleSoldierDefenderMobileUnit(battleController, pSoldierGameObject, grid, pArmyCampEntity, pSoldierId, pSoldierLevel);
                pOnUnitSpawnedCallback(unit);
            });
        }

        /// <summary>
        /// Helper function to create a soldier unit
        /// </summary>
        private void CreateSoldierUnitGameObject(int pSoldierId, int pSoldierLevel, Point2D pTileCoords, bool pIsAttacker, Action<GameObject> pOnGameObjectCreatedCallback)
        {
            // early out if we don't have a parent object
            if (parentObject == null)
            {
                // Without a parent object the load is never started, so the callback is never
                // invoked and callers get no unit.
                return;
            }

            // Convert tile-coords to world-coords 
            Vector3 worldPos = GridUtil.TileCoordToWorldPoint(pTileCoords, grid, false, Vector3.zero);

            // Loading may complete later, so this callback re-checks the battle state before using
            // the result.
            Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> onLoaded = (pResult, pInfo) =>
            {
                // parentObject being null here means the battle was torn down while loading; the
                // loaded object is destroyed and the callback is skipped.
                if (parentObject == null)
                {
                    // early out if battle was destoyed in the meantime. Destroy the new unit
                    UnityEngine.Object.Destroy(pResult);
                    return;
                }

                // and its position and parent
                GameObject unitGameObject = pResult;
                unitGameObject.transform.position = worldPos;
                unitGameObject.transform.parent = parentObject.transform;

                // Assumes BattlePool.Instance exists at this point, unlike the constructor, which
                // checks it.
                BattlePool.Instance.SpawnAndPlayEmitter(spawnEffect, worldPos);
              
                // Assign the grid
                PathFollower followerComponent = unitGameObject.GetComponentInChildren<PathFollower>();
                // The unit prefab must contain a PathFollower somewhere in its hierarchy,
                // otherwise this throws before the callback runs.
                followerComponent.Grid = grid;

                // The game object is handed over only after position, parent and grid are set, so
                // the wrapper unit sees a fully placed object.
                pOnGameObjectCreatedCallback(unitGameObject);
            };

            // And load it
            unitPool.LoadSoldier(pSoldierId, pSoldierLevel, onLoaded, !pIsAttacker);
        }

        #endregion

        #region Attacker/Defender Soldiers

        /// <summary>
        /// Spawns the specified attacker soldier and returns it via the output action
        /// </summary>
        public void SpawnAttackerSoldier(Point2D pPosition, int pSoldierId, int pSoldierLevel, int pArmyCampBaseId, Action<BattleSoldierAttackerMobileUnit> pOnUnitSpawnedCallback)
        {
            // create a copy for the lambda to not have outer references
            Point2D position = pPosition;

            // true marks an attacker; the pool receives the inverted value.
            CreateSoldierUnitGameObject(pSoldierId, pSoldierLevel, position, true, (pSoldierGameObject) =>
                {
                    var unit = new BattleSoldierAttackerMobileUnit(battleController, pSoldierGameObject, grid, pSoldierId, pSoldierLevel, pArmyCampBaseId);
                    pOnUnitSpawnedCallback(unit);
                }
            );
        }
        #endregion

        #region Defender Heroes

        /// <summary>
        /// Spawns the specified defender hero and returns it via the output action
        /// </summary>
        public void SpawnDefenderHero(int pHeroId, int pServerIndexId, int pHeroLevel, int pHeroSkillLevel, int pTalentId, BattleHeroBaseBuildingEntity pHeroBaseEntity, Action<BattleHeroDefenderMobileUnit> pOnUnitSpawnedCallback)
        {
            Point2D randomTile = GridUtil.GetRandomBuildingWalkableTile(pHeroBaseEntity);

            // Defender heroes, like defender soldiers, spawn on a random walkable tile of their
            // base building.
            CreateHeroUnitGameObject(pHeroId, pHeroLevel, randomTile, false, (pHeroGameObject) =>
            {
                var unit = new BattleHeroDefenderMobileUnit(battleController, pHeroGameObject, grid, pHeroBaseEntity, pHeroId, pServerIndexId, pHeroLevel, pHeroSkillLevel, pTalentId);
                pOnUnitSpawnedCallback(unit);
            });
        }

        /// <summary>
        /// Helper function to create a hero unit
        /// </summary>
        private void CreateHeroUnitGameObject(int pHeroId, int pHeroLevel, Point2D pTileCoords, bool pIsAttacker, Action<GameObject> pOnGameObjectCreatedCallback)
        {
            // Convert tile-coords to world-coords 
            Vector3 worldPos = GridUtil.TileCoordToWorldPoint(pTileCoords, grid, false, Vector3.zero);

            // Unlike the soldier path, there is no early null check on parentObject before
            // loading; only this callback checks it.
            Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> onLoaded = (pResult, pInfo) =>
            {
                if (parentObject == null)
                {
                    // early out if battle was destoyed in the meantime. Destroy the new unit
                    UnityEngine.Object.Destroy(pResult);
                    return;
                }

                // and its position and parent
                GameObject unitGameObject = pResult;
                unitGameObject.transform.position = worldPos;
                unitGameObject.transform.parent = parentObject.transform;

                BattlePool.Instance.SpawnAndPlayEmitter(spawnEffect, worldPos);

                // Assign the grid
                PathFollower followerComponent = unitGameObject.GetComponentInChildren<PathFollower>();
                followerComponent.Grid = grid;

                pOnGameObjectCreatedCallback(unitGameObject);
            };

            // And load it
            unitPool.LoadHero(pHeroId, pHeroLevel, onLoaded, !pIsAttacker);
        }
        #endregion

        #region Attacker/Defender Heroes

        /// <summary>
        /// Spawns the specified attacker hero and returns it via the output action
        /// </summary>
        public void SpawnAttackerHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pHeroLevel, int pHeroSkillLevel, int pTalentId, Action<BattleHeroAttackerMobileUnit> pOnUnitSpawnedCallback)
        {
            // create a copy for the lambda to not have outer references
            Point2D position = pPosition;

            CreateHeroUnitGameObject(pHeroId, pHeroLevel, position, true, (pSoldierGameObject) =>
            {
                var unit = new BattleHeroAttackerMobileUnit(battleController, pSoldierGameObject, grid, pHeroId, pServerIndexId, pHeroLevel, pHeroSkillLevel, pTalentId);
                pOnUnitSpawnedCallback(unit);
            }
            );
        }

        /// <summary>
        /// Spawns the specified attacker hero for the fight club and returns it via the output action
        /// </summary>
        public void SpawnFightClubHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pHeroLevel, int pHeroSkillLevel, int pTalentId, BattleBuildingEntity pBuilding, FightClubConsts.Team pTeam, Action<FightClubMobileUnit> pOnUnitSpawnedCallback)
        {
            // create a copy for the lambda to not have outer references
            Point2D position = pPosition;

            // Fight club heroes are loaded as attackers regardless of team; the team is only
            // passed to the unit wrapper.
            CreateHeroUnitGameObject(pHeroId, pHeroLevel, position, true, (pHeroGameObject) =>
            {
                var unit = new FightClubMobileUnit(battleController, pHeroGameObject, grid, pHeroId, pServerIndexId, pHeroLevel, pHeroSkillLevel, pTalentId, pBuilding, pTeam);
                pOnUnitSpawnedCallback(unit);
            }
            );
        }
        #endregion

        #region Unit caching

        /// <summary>
        /// Preloads, instantiates and caches the specified number of soldiers
        /// </summary>
        public void PreCacheSoldiers(int pSoldierId, int pSoldierLevel, int pCount)
        {
            unitPool.PreCacheSoldier(pSoldierId, pSoldierLevel, pCount);
        }

        /// <summary>
        /// Preloads, instantiates and caches the specified number of hero
        /// </summary>
        public void PreCacheHeros(int pHeroId, int pHeroLevel, int pCount)
        {
            unitPool.PreCacheHero(pHeroId, pHeroLevel, pCount);
        }
        #endregion
    }
}
