/*
 * Loads building prefabs and icons through AssetManager and caches the loaded originals by asset
 * name. GetBuilding builds a prefab name from the building's level data and the asset context. It
 * hands the caller a fresh instance, either from the cache or after an asynchronous load.
 * GetBuildingIcon caches and returns the shared texture itself. One lazily created instance owns
 * both caches and the StringBuilder reused for name building.
 */
namespace JALVEDOR.CCMafia.Asset {
	using System;
	using System.Collections.Generic;
	using System.Text;
	using JALVEDOR.CCMafia.Data;
	using JALVEDOR.Core;
	using UnityEngine;
	using JALVEDOR.Animation;
	using JALVEDOR.Asset;

	public class BuildingAssetManager {
		private static BuildingAssetManager instance;

		private Dictionary<string, GameObject> cachedPrefabs;
		private Dictionary<string, Texture2D> cachedTextures;
		/// <summary>
		/// Reused by every GetBuildingPrefabName call and cleared at its start; ToString returns a
		/// new string, so earlier results are unaffected.
		/// </summary>
		private StringBuilder stringBuilder;

		private BuildingAssetManager() {
			cachedPrefabs = new Dictionary<string, GameObject>();
			cachedTextures = new Dictionary<string, Texture2D>();
			stringBuilder = new StringBuilder();
		}

		public static BuildingAssetManager Instance {
			get {
				if (instance == null) 
					instance = new BuildingAssetManager();

				return instance;
			}
		}

		/// <summary>
		/// Each call yields a new instance of the cached original. On a cache hit the callback runs
		/// before this method returns; otherwise it runs when the load completes. A failed load
		/// calls back with null.
		/// </summary>
		public void GetBuilding(int pBuildingId, int pBuildingLevel, GameAssetContext pContext, Action<GameObject> pCallback) {
			string prefabName = GetBuildingPrefabName(pBuildingId, pBuildingLevel, pContext);
			if (cachedPrefabs.ContainsKey(prefabName)) {
				GameObject prefabObject = UnityEngine.Object.Instantiate(cachedPrefabs[prefabName]) as GameObject;
				pCallback(prefabObject);
			}
			else {
				AssetManager.Instance.LoadAsset(prefabName, (obj) => {
					if (obj != null) {
						GameObject prefabObject = obj as GameObject;
						
						// If two loads of one name overlap, the first to finish is cached and both
						// callbacks instantiate that cached prefab.
						if (!cachedPrefabs.ContainsKey(prefabName))
							cachedPrefabs[prefabName] = prefabObject;

						GameObject building = UnityEngine.Object.Instantiate(cachedPrefabs[prefabName]) as GameObject;
						pCallback(building);
					}
					else {
						pCallback(null);
					}
				}, false);
			}
		}
		/// <summary>
		/// The level is used as given, without the clamping GetBuildingPrefabName applies. The
		/// callback receives the shared texture, not a copy.
		/// </summary>
		public void GetBuildingIcon(int pBuildingId, int pBuildingLevel, Action<Texture2D> pCallback) {
			GeneralBuildingLevelData building = GameData.Instance.BuildingData.GetBuildingLevelData(pBuildingId, pBuildingLevel);

			string iconName = building.Icon;
			if (cachedTextures.ContainsKey(iconName)) {
				Texture2D icon = cachedTextures[iconName];
				pCallback(icon);
			}
			else {
				AssetManager.Instance.LoadAsset(iconName, (obj) => {
					Texture2D iconResult = obj as Texture2D;
					
					// Cache texture
					if (!cachedTextures.ContainsKey(iconName))
						cachedTextures[iconName] = iconResult;
					
					pCallback(iconResult);
				}, false);
			}
		}

		/// <summary>
		/// The name is AssetName, context word and suffix joined by underscores; for example,
		/// AssetName "house" in the Battle context gives "house_battle_prefab".
		/// </summary>
		public string GetBuildingPrefabName(int pBuildingId, int pBuildingLevel, GameAssetContext pContext) {
			stringBuilder.Clear();
			BaseBuildingData baseBuilding = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
			// Clamps the level into 0..LevelCount() - 1. With 10 levels, -3 becomes 0 and 12 becomes
			// 9.
			pBuildingLevel = Mathf.Min(Mathf.Max(0, pBuildingLevel), baseBuilding.LevelCount() - 1);
			GeneralBuildingLevelData building = GameData.Instance.BuildingData.GetBuildingLevelData(pBuildingId, pBuildingLevel);
			stringBuilder.Append(building.AssetName);
			stringBuilder.Append("_");
			stringBuilder.Append(GetContextString(pContext));
			stringBuilder.Append("_prefab");
			return stringBuilder.ToString();
		}


		/// <summary>
		/// Enum values without a case return null; Append adds nothing for a null string, so the
		/// name would read "house__prefab".
		/// </summary>
		string GetContextString (GameAssetContext pContext)
		{
			string contextString = null;
			switch (pContext) {
				
				case GameAssetContext.Base: {
					contextString = "base";
					break;
				}
				case GameAssetContext.Battle: {
					contextString = "battle";
					break;
				}
				case GameAssetContext.Loading: {
					contextString = "loading";
					break;
				}
			}
			return contextString;
		}

	}
}
