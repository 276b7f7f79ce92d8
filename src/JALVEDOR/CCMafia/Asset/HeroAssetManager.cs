/*
 * Builds hero unit objects by chaining the base class's cached loaders: animation group, then
 * material, then prefab. The object is then instantiated and given a blob shadow chosen by hero
 * quality. Each step starts inside the previous step's callback, so the caller's callback runs
 * only after every asset and the shadow are ready. Asset names derive from the hero's AssetName
 * via one StringBuilder that all the name methods share.
 */
namespace JALVEDOR.CCMafia.Asset {
	using System;
	using System.Text;
	using JALVEDOR.CCMafia.Data;
	using JALVEDOR.Core;
	using UnityEngine;
	using JALVEDOR.Animation;
	using Asset;

	public class HeroAssetManager : MobileUnitAssetManager {
		
		private static HeroAssetManager instance;

		private StringBuilder stringBuilder;

		private HeroAssetManager() {
			stringBuilder = new StringBuilder();
		}

		public static HeroAssetManager Instance {
			get {
				if (instance == null) 
					instance = new HeroAssetManager();

				return instance;
			}
		}


		/// <summary>
		/// Animation and prefab names always use the Base context; pContext reaches the material
		/// name method and the returned LoadedUnitInfo.
		/// </summary>
		public void GetHero(int pHeroId, int pHeroLevel, GameAssetContext pContext, Action<GameObject, LoadedUnitInfo> pCallback) {
			string animationName = GetHeroAnimationName(pHeroId, GameAssetContext.Base);
			// GetHeroAnimationName returns an empty string when the id has no hero data. Then
			// nothing loads, only an error is logged, and pCallback is never called.
			if (!string.IsNullOrEmpty(animationName)) {
				LoadMeshAnimationGroup(pHeroId, animationName, (pAnimationGroup) => {

					// Load Material
					string materialName = GetHeroMaterialName(pHeroId, pContext);
					LoadMaterial(materialName, (pMaterial) => {

						// Load Prefab
						string prefabName = GetHeroPrefabName(pHeroId, GameAssetContext.Base);
						LoadPrefab(prefabName, (pPrefabObject) => {

							// Setup Unit
							GameObject unitObject = CreateUnitObject(pPrefabObject, pMaterial, pAnimationGroup);
							
							BlobShadow.ShadowType shadowType = GetShadowType(pHeroId);
							BlobShadow blobShadow = unitObject.GetComponent<BlobShadow>();
							blobShadow = blobShadow != null ? blobShadow : unitObject.AddComponent<BlobShadow>();
							// The caller receives unitObject once the shadow's Init completes,
							// together with the id, level and context of this request.
							blobShadow.Init(unitObject, shadowType, (pGameObject) => {
							
								pCallback(unitObject, new LoadedUnitInfo(pHeroId, pHeroLevel, pContext));
							});
						});
					});
				});
			}
			else {
				Debug.LogError("Hero with id " + pHeroId + " has no animation to load");
			}
		}

		/// <summary>
		/// Green, Blue and Purple map to hero shadows of rising rank; any other quality keeps the
		/// soldier shadow.
		/// </summary>
		private BlobShadow.ShadowType GetShadowType (int pHeroId)
		{
			BlobShadow.ShadowType shadowType = BlobShadow.ShadowType.SoldierShadow;
			HeroQuality quality = GameData.Instance.HeroData.GetHeroData(pHeroId).Quality;

			switch (quality) {
			
			case HeroQuality.Green:{
				shadowType = BlobShadow.ShadowType.OrdinaryHeroShadow;
				break;
			}
			case HeroQuality.Blue: {
				shadowType = BlobShadow.ShadowType.EliteHeroShadow;
				break;
			}
			case HeroQuality.Purple: {
				shadowType = BlobShadow.ShadowType.LegendaryHeroShadow;
				break;
			}
			}
			return shadowType;
		}
		public void GetHeroIcon(int pHeroId, Action<Texture2D> pCallback) {

			// Get HeroData
			HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);

			// Load hero portrait
			string icon = heroData.IconA;
			// Goes through the base class texture cache, so repeated requests for one icon name
			// load it once.
			LoadTexture(icon, (result) => {
				pCallback(result);
			});

		}

		/// <summary>
		/// For example, AssetName "boss" gives "boss_1_material"; pContext is not read, so every
		/// context shares one material name.
		/// </summary>
		public string GetHeroMaterialName(int pHeroId, GameAssetContext pContext) {
			stringBuilder.Clear();
			
			HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
			stringBuilder.Append(heroData.AssetName);
			stringBuilder.Append("_1_material");
			return stringBuilder.ToString();
		}
		
		public string GetHeroAnimationName(int pHeroId, GameAssetContext pContext) {
			stringBuilder.Clear();
			
			HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
			if (heroData != null) {
				stringBuilder.Append(heroData.AssetName);
				stringBuilder.Append("_animation");
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// For example, AssetName "boss" with Base gives "boss_base_prefab".
		/// </summary>
		public string GetHeroPrefabName(int pHeroId, GameAssetContext pContext) {
			stringBuilder.Clear();
			
			HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
			stringBuilder.Append(heroData.AssetName);
			stringBuilder.Append("_");
			stringBuilder.Append(CCMafiaAssetManagerUtils.GetContextString(pContext));
			stringBuilder.Append("_prefab");
			return stringBuilder.ToString();
		}
	}
}
