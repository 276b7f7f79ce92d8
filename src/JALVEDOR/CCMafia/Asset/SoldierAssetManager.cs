/*
 * Builds soldier unit objects by chaining animation group, material and prefab loads from
 * MobileUnitAssetManager. It then adds a soldier blob shadow that is hidden for air units. Names
 * derive from the soldier's AssetName, and material names also carry the level. The lazily created
 * singleton keeps its own caches and one StringBuilder that all the name methods reuse.
 */
namespace JALVEDOR.CCMafia.Asset 
{
	using JALVEDOR.Animation;
	using JALVEDOR.Asset;
	using JALVEDOR.CCMafia.Data;
	using JALVEDOR.Core;
	using System;
	using System.Text;
	using UnityEngine;
	
	public class SoldierAssetManager : MobileUnitAssetManager
    {     
        private static SoldierAssetManager instance;

		private StringBuilder stringBuilder;

		private SoldierAssetManager() {
			stringBuilder = new StringBuilder();
		}

		public static SoldierAssetManager Instance {
			get {
				if (instance == null) 
					instance = new SoldierAssetManager();
				
				return instance;
			}
		}

		/// <summary>
		/// Only the material depends on level and context; animation and prefab always use Base.
		/// The callback receives the object handed to the shadow's Init callback, along with this
		/// request's id, level and context.
		/// </summary>
		public void GetSoldier(int pSoldierId, int pSoldierLevel, GameAssetContext pContext, Action<GameObject, LoadedUnitInfo> pCallback) {
		
			// Load Animation
			string animationName = GetSoldierAnimationName(pSoldierId, GameAssetContext.Base);
			LoadMeshAnimationGroup(pSoldierId, animationName, (pAnimationGroup) => {
				
				// Load Material
				string materialName = GetSoldierMaterialName(pSoldierId, pSoldierLevel, pContext);
				LoadMaterial(materialName, (pMaterial) => {

					// Load Prefab
					string prefabName = GetSoldierPrefabName(pSoldierId, GameAssetContext.Base);
					LoadPrefab(prefabName, (pPrefabObject) => {
						
						// Create Unit
						GameObject unitObject = CreateUnitObject(pPrefabObject, pMaterial, pAnimationGroup);
						
						BlobShadow shadow = unitObject.GetComponent<BlobShadow>();
						shadow = shadow != null ? shadow : unitObject.AddComponent<BlobShadow>();
						shadow.Init(unitObject, BlobShadow.ShadowType.SoldierShadow, (pObject) => {
							
							SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
							// Air units keep their shadow object but with its renderer disabled;
							// every other move type shows it.
							shadow.ShadowObject.GetComponent<Renderer>().enabled = (soldierData.Move_Type == UnitType.Air) ? false : true;

							pCallback(pObject, new LoadedUnitInfo(pSoldierId, pSoldierLevel, pContext));
							});
					});
				});
			});
		}

		/// <summary>
		/// Loads only the level's material, through the same cache GetSoldier uses, and tags it
		/// with the request's id, level and context.
		/// </summary>
		public void GetMaterial(int pSoldierId, int pSoldierLevel, GameAssetContext pContext, Action<Material, LoadedUnitInfo> pCallback) {
			
			// Load Material
			string materialName = Instance.GetSoldierMaterialName(pSoldierId, pSoldierLevel, pContext);
			LoadMaterial(materialName, (pMaterial) => {
				pCallback(pMaterial, new LoadedUnitInfo(pSoldierId, pSoldierLevel, pContext));
			});
		}
		
		/// <summary>
		/// The icon name comes from the level-specific data's FullImage, so different levels can
		/// show different images.
		/// </summary>
		public void GetSoldierIcon(int pSoldierId, int pLevel, Action<Texture2D> pCallback) {

			// Get SoldierData
			SoldierLevelData soldierData = GameData.Instance.SoldierData.GetSoldierLevelData(pSoldierId, pLevel);
			
			// Create SoldierPortrait
			string icon = soldierData.FullImage;
			LoadTexture(icon, (result) => {
				pCallback(result);
			});
		}
		
		/// <summary>
		/// For example, AssetName "thug" at level 3 gives "thug_3_material"; pContext is not read.
		/// </summary>
		public string GetSoldierMaterialName(int pSoldierId, int pLevel, GameAssetContext pContext) {
			stringBuilder.Clear();

			SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
			stringBuilder.Append(soldierData.AssetName);
			stringBuilder.Append("_");
			stringBuilder.Append(pLevel);
			stringBuilder.Append("_material");
			return stringBuilder.ToString();
		}
		
		public string GetSoldierAnimationName(int pSoldierId, GameAssetContext pContext) {
			stringBuilder.Clear();

			SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
			stringBuilder.Append(soldierData.AssetName);
			stringBuilder.Append("_animation");
			return stringBuilder.ToString();
		}
		/// <summary>
		/// For example, AssetName "thug" with Base gives "thug_base_prefab".
		/// </summary>
		public string GetSoldierPrefabName(int pSoldierId, GameAssetContext pContext) {
			stringBuilder.Clear();

			SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
			stringBuilder.Append(soldierData.AssetName);
			stringBuilder.Append("_");
			stringBuilder.Append(CCMafiaAssetManagerUtils.GetContextString(pContext));
			stringBuilder.Append("_prefab");
			return stringBuilder.ToString();
		}
	}
}
