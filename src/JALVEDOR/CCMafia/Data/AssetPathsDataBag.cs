/*
 * Builds asset-bundle paths for unit and building assets. Each Get*AssetBundlePath method first
 * composes an asset name from the game data tables: the unit or building AssetName, plus a level,
 * the lowercased context and a suffix. It then asks the loaded AssetPathInfo which bundle sub-path
 * holds that name, and prefixes the result with "AssetBundles/" and the platform folder.
 * LoadFromJSON must run before any path lookup, because assetPathInfo stays null until then.
 */
using System;

namespace JALVEDOR.CCMafia.Data
{
	public class AssetPathsDataBag
	{
		private AssetPathInfo assetPathInfo;
		/// <summary>
		/// Set to "Android/" by the constructor and not changed here; its trailing slash separates
		/// it from the sub-path in GetFullAssetBundlePath.
		/// </summary>
		private string platform;
		
		public AssetPathsDataBag()
		{
			platform = "Android/";
		}

		public void LoadFromJSON(string pJson)
		{
			assetPathInfo = AssetPathInfo.Deserialize(pJson);
		}

		public string GetUnitPrefabAssetBundlePath(int pUnitId, AssetLoader.GameContext pContext)
		{
			string assetName = GetUnitPrefabName(pUnitId, pContext);
			return GetFullAssetBundlePath(assetPathInfo.GetAssetBundlePath(assetName));
		}

		public string GetBuildingPrefabAssetBundlePath(int pBuildingId, int pBuildingLevel, AssetLoader.GameContext pContext)
		{
			
			string assetName = GetBuildingPrefabName(pBuildingId, pBuildingLevel, pContext);
		    
			return GetFullAssetBundlePath(assetPathInfo.GetAssetBundlePath(assetName));
		}

		public string GetUnitMaterialAssetBundlePath(int pUnitId, int pUnitLevel)
		{
			var assetName = GetUnitMaterialName(pUnitId , pUnitLevel);
			return GetFullAssetBundlePath(assetPathInfo.GetAssetBundlePath(assetName));
		}

		public string GetUnitAnimationAssetBundlePath(int pUnitId)
		{
			
			string assetName = GetUnitAnimationName(pUnitId);
			return GetFullAssetBundlePath(assetPathInfo.GetAssetBundlePath(assetName));
		}

		/// <summary>
		/// Example: a sub-path "units/a" becomes "AssetBundles/Android/units/a".
		/// </summary>
		private string GetFullAssetBundlePath(string pSubPath)
		{
			return "AssetBundles/" + platform + pSubPath;
		}

		/// <summary>
		/// Produces "&lt;AssetName&gt;_&lt;level&gt;_&lt;context&gt;_prefab" from the enum member's
		/// name, lowercased; a context member named Xyz at level 3 gives
		/// "&lt;AssetName&gt;_3_xyz_prefab".
		/// </summary>
		public string GetBuildingPrefabName(int pBuildingId, int pBuildingLevel, AssetLoader.GameContext pContext)
		{
			string assetName = GetBuildingAssetNameFromId(pBuildingId) + "_" + pBuildingLevel + "_" + pContext.ToString().ToLower() + "_prefab";
			return assetName;
		}

		public string GetUnitPrefabName(int pUnitId, AssetLoader.GameContext pContext)
		{
			return GetUnitAssetNameFromId(pUnitId) + "_" + pContext.ToString().ToLower() + "_prefab";
		}

		public  string GetUnitMaterialName(int pUnitId, int pUnitLevel)
		{
			return GetUnitAssetNameFromId(pUnitId) + "_" + pUnitLevel.ToString() + "_material";
		}


		public string GetUnitAnimationName(int pUnitId)
		{	
			return GetUnitAssetNameFromId(pUnitId) + "_animation";
		}

		/// <summary>
		/// Ids below 200 are looked up as soldiers and all others as heroes; returns null when the
		/// table has no entry. A null name still concatenates in the callers, so for a missing unit
		/// GetUnitAnimationName yields just "_animation".
		/// </summary>
		public 	string GetUnitAssetNameFromId(int pUnitId)
		{
			string assetName = null;

			if(IsSoldier(pUnitId))
			{	
				SoldierData soldier = GameData.Instance.SoldierData.GetSoldierData(pUnitId);

				if(soldier != null) 
					assetName = GameData.Instance.SoldierData.GetSoldierData(pUnitId).AssetName;

			}

			else
			{
				HeroData hero = GameData.Instance.HeroData.GetHeroData(pUnitId);

				if(hero != null) 
					assetName = hero.AssetName;
				
			}
			return assetName;
		}			

		public string GetBuildingAssetNameFromId(int pBuildingId)
		{
			string assetName = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId).AssetName;
			return assetName;
		}	
		
		private bool IsSoldier(int pUnitId) {
			return pUnitId < 200;
		}
	}
}
