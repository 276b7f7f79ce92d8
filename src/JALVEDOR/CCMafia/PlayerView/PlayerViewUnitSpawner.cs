/*
 * Spawns soldier and hero models around their building and keeps the resulting units so they can
 * be disposed together. Each spawn picks a random walkable tile of the building, converts it to a
 * world position and then requests the model asynchronously. The callback places and parents the
 * object, points its PathFollower at the building's grid and wraps it in a BuildingBoundMobileUnit
 * with speed and move type taken from game data. The loading manager counts each pending asset,
 * adding it before the request and removing it in the callback.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Units;
using JALVEDOR.GameContext;
using UnityEngine;

namespace JALVEDOR.CCMafia.PlayerView
{
    /*
     * Holds the logic to spawn mobile units dynamically at runtime.
     */
    public class PlayerViewUnitSpawner
    {
        //Member
        private List<BuildingBoundMobileUnit> activeUnits;

        //Method
        public PlayerViewUnitSpawner()
        {
            // Filled only from asset callbacks, so a unit whose model has not loaded yet is not in
            // the list.
            activeUnits = new List<BuildingBoundMobileUnit>();
        }

        /// <summary>
        /// Disposes only the units whose callbacks have already run; a callback that arrives later
        /// still adds its unit to the list.
        /// </summary>
        public void Dispose()
        {
            foreach (BuildingBoundMobileUnit unit in activeUnits)
            {
                unit.Dispose();
            }
            activeUnits.Clear();
        }

        public void SpawnNewSoldier(BuildingEntity pBuildingEntity, int pSoldierId, int pSoldierLevel, int pSoldierCount)
        {
            // A count of zero or less spawns nothing; each soldier gets its own random tile.
            for (int i = 0; i < pSoldierCount; ++i)
            {
                Point2D pSoldierTile = GridUtil.GetRandomBuildingWalkableTile(pBuildingEntity);
                // worldPos is declared inside the loop, so each callback captures its own
                // position.
                Vector3 worldPos = GridUtil.TileCoordToWorldPoint(pSoldierTile, pBuildingEntity.CurrentGrid, false, Vector3.zero);

                GameObject newUnitObj = null;

                // Add the asset to be loaded
                if (LoadingManager.Instance != null)
                    LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Soldier);

                // The callback may run after this method returns; the tile was chosen beforehand.
                SoldierAssetManager.Instance.GetSoldier(pSoldierId, pSoldierLevel, GameAssetContext.Base,
                    (result, info) =>
                    {
                        newUnitObj = result;
                        newUnitObj.transform.position = worldPos;
                        newUnitObj.transform.parent = pBuildingEntity.Manager.ParentObject.transform;

                        // Uses the first PathFollower found, including one on an inactive child.
                        PathFollower follower = newUnitObj.GetComponentsInChildren<PathFollower>(true)[0];
                        follower.Grid = pBuildingEntity.CurrentGrid;

                        SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
                        // Move speed and move type come from the soldier's game data by id, not by
                        // level.
                        BuildingBoundMobileUnit activeUnit = new BuildingBoundMobileUnit(newUnitObj, pBuildingEntity.CurrentGrid, pBuildingEntity, soldierData.Move_Speed, soldierData.Move_Type);
                        activeUnits.Add(activeUnit);

                        if (LoadingManager.Instance != null)
                            LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Soldier);
                    }
                );
            }
        }
		
        public void SpawnNewHero(BuildingEntity pBuildingEntity, int pHeroId)
        {
            Point2D pSoldierTile = GridUtil.GetRandomBuildingWalkableTile(pBuildingEntity);
            Vector3 worldPos = GridUtil.TileCoordToWorldPoint(pSoldierTile, pBuildingEntity.CurrentGrid, false, Vector3.zero);

            GameObject newUnitObj = null;

            // Add the asset to be loaded
            if (LoadingManager.Instance != null)
                LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Hero);

            // Heroes are always requested at level 1.
            HeroAssetManager.Instance.GetHero(pHeroId, 1, GameAssetContext.Base,
                (result, info) =>
                {
                    newUnitObj = result;
                    newUnitObj.transform.position = worldPos;
                    newUnitObj.transform.parent = pBuildingEntity.Manager.ParentObject.transform;

                    // Unlike the soldier path, this searches only active children.
                    PathFollower follower = newUnitObj.GetComponentInChildren<PathFollower>();
                    follower.Grid = pBuildingEntity.CurrentGrid;

				    HeroData heroBaseData = GameData.Instance.HeroData.GetHeroData(pHeroId);
				    BuildingBoundMobileUnit activeUnit = new BuildingBoundMobileUnit(newUnitObj, pBuildingEntity.CurrentGrid, pBuildingEntity, heroBaseData.MoveSpeed, heroBaseData.MoveType);
                    activeUnits.Add(activeUnit);

                    if (LoadingManager.Instance != null)
                        LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Hero);
                }
            );
        }
    }
}
