/*
 * Shows rubble where a destroyed building stood. On construction it requests the rubble prefab for
 * each level from 1 to 20 plus a vehicle variant. As each prefab arrives it is stored by name and
 * registered with the battle pool. The manager also subscribes to BuildingDestroyed; Dispose
 * unsubscribes and empties the map.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Battle;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BattleDestroyedBuildingManager
	{
        private BattleController battleController;
		Dictionary<string, GameObject> destroyedBuildingMap;

		public BattleDestroyedBuildingManager(BattleController pBattleController)
		{
			this.battleController = pBattleController;

			this.destroyedBuildingMap = new Dictionary<string, GameObject>();
			this.PreLoadDestroyedBuildings();

			this.battleController.BuildingManager.BuildingDestroyed += this.BuildingDestroyedEventHandler;
		}

		public void Dispose()
		{
			this.battleController.BuildingManager.BuildingDestroyed -= this.BuildingDestroyedEventHandler;
			this.destroyedBuildingMap.Clear();
		}

		protected void BuildingDestroyedEventHandler(BattleBuildingEntity pBuildingEntity)
		{
			// Walls get no rubble, and nothing spawns without a parent object, or without a scene
			// object to take the position from.
			if (this.battleController.ParentObject == null ||
				pBuildingEntity == null ||
				pBuildingEntity.SceneObject == null ||
				pBuildingEntity.IsWall()) { return; }

			string prefabName = string.Empty;
			// Entity ID 15 uses the vehicle prefab; every other building picks its rubble by
			// level.
			if (pBuildingEntity.EntityData.ID == 15)
			{
				prefabName = DestroyedBuildingAssetManager.Instance.GetDestroyedVehiclePrefabName();
			}
			else
			{
				prefabName = DestroyedBuildingAssetManager.Instance.GetDestroyedBuildingPrefabName(pBuildingEntity.Level);
			}

			// An entry stays null until the asset callback delivers it, so a building destroyed
			// before loading finishes leaves no rubble. Names that were never preloaded are
			// skipped as well.
			if (this.destroyedBuildingMap.ContainsKey(prefabName) && this.destroyedBuildingMap[prefabName] != null)
			{
				GameObject destroyedBuilding = BattlePool.Instance.Spawn(this.destroyedBuildingMap[prefabName]);
				destroyedBuilding.transform.parent = this.battleController.ParentObject.transform;
				destroyedBuilding.transform.position = pBuildingEntity.SceneObject.transform.position;
				destroyedBuilding.SetActive(true);
			}
		}

		private void PreLoadDestroyedBuildings()
		{
			for(int i = 1; i <= 20; i++)
			{
				string prefabName = DestroyedBuildingAssetManager.Instance.GetDestroyedBuildingPrefabName(i);
				this.PreLoadSingleDestroyedBuilding(prefabName);
			}

			string vehiclePrefabName = DestroyedBuildingAssetManager.Instance.GetDestroyedVehiclePrefabName();
			this.PreLoadSingleDestroyedBuilding(vehiclePrefabName);
		}

		private void PreLoadSingleDestroyedBuilding(string pPrefabName)
		{
			if (this.destroyedBuildingMap.ContainsKey(pPrefabName) == false)
			{
				// The null placeholder marks the name as already requested, so levels that share
				// one prefab name load it only once.
				this.destroyedBuildingMap.Add(pPrefabName, null);

				DestroyedBuildingAssetManager.Instance.GetDestroyedBuilding(pPrefabName, (result) =>
				{
					this.destroyedBuildingMap[pPrefabName] = result;
					BattlePool.Instance.RegisterPrefab(this.destroyedBuildingMap[pPrefabName], 10);
				});
			}
		}
	}
}
