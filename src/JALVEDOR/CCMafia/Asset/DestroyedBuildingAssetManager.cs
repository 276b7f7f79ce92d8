/*
 * Resolves asset names for destroyed buildings and vehicles from game data. It loads the named
 * prefab through AssetManager and hands back the loaded original rather than an instance. It keeps
 * no cache of its own.
 */
namespace JALVEDOR.CCMafia.Asset
{
	using System;
	using JALVEDOR.CCMafia.Data;
	using JALVEDOR.CCMafia.Asset;
	using JALVEDOR.Asset;
	using UnityEngine;

	public class DestroyedBuildingAssetManager 
	{     
		private static DestroyedBuildingAssetManager instance;

		public DestroyedBuildingAssetManager ()
		{

		}

		public static DestroyedBuildingAssetManager Instance {
			get {
				if (instance == null)
					instance = new DestroyedBuildingAssetManager();
				
				return instance;
			}
		}

		public void GetDestroyedBuilding(string pDestroyedBuildingName, Action<GameObject> pCallback) {
			
			AssetManager.Instance.LoadAsset(pDestroyedBuildingName, (obj) => {
				GameObject prefabObject = obj as GameObject;
				pCallback(prefabObject);
			}, false);
		}

		public string GetDestroyedBuildingPrefabName(int pBuildingLevel) {
			// Levels of zero or below are looked up as level 1; for example, 0 and -2 both read
			// the level 1 entry.
			DestroyedBuilding destroyedBuilding = GameData.Instance.DestroyedBuildingdata.GetDestroyedBuildingByLevel((pBuildingLevel > 0) ? pBuildingLevel : 1);
			return destroyedBuilding.AssetName;
		}

		public string GetDestroyedVehiclePrefabName() {
			DestroyedBuilding destroyedBuilding = GameData.Instance.DestroyedBuildingdata.GetDestroyedVehicle();
			return destroyedBuilding.AssetName;
		}

	}
}
