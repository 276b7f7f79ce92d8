/*
 * Base for unit asset managers. It keeps per-instance caches of loaded prefabs, materials and
 * textures keyed by asset name. It also assembles a unit object from a prefab, a material and a
 * mesh animation group. Every loader calls back at once on a cache hit, and otherwise when
 * AssetManager finishes loading. Each subclass singleton therefore has its own separate caches.
 */
namespace JALVEDOR.CCMafia.Asset {
	
	using JALVEDOR.Asset;
	using System;
	using System.Collections.Generic;
	using JALVEDOR.Animation;
	using JALVEDOR.CCMafia.Data;
	using UnityEngine;

	public class MobileUnitAssetManager {
		
		private Dictionary<string, GameObject> cachedPrefabs;
		private Dictionary<string, Material> cachedMaterials;
		private Dictionary<string, Texture2D> cachedTextures;
		
		protected MobileUnitAssetManager() {
			cachedPrefabs = new Dictionary<string, GameObject>();
			cachedMaterials = new Dictionary<string, Material>();
			cachedTextures = new Dictionary<string, Texture2D>();
		}

		/// <summary>
		/// Only the first MeshRenderer and first MeshAnimator found, inactive children included,
		/// are set up. The prefab needs at least one of each, or indexing [0] throws. The unit
		/// starts on a looping Idle animation.
		/// </summary>
		protected GameObject CreateUnitObject (GameObject pPrefab, Material pMaterial, MeshAnimationGroup pAnimationGroup) {
			
			// Instatiate prefab into unityObject
			GameObject unityObject = UnityEngine.Object.Instantiate(pPrefab) as GameObject;
			
			// Setup meshRenderer with material
			MeshRenderer[] mr = unityObject.GetComponentsInChildren<MeshRenderer>(true);
			mr[0].material = pMaterial;
			
			// Setup meshAnimator with animationGroup
			MeshAnimator[] ma = unityObject.GetComponentsInChildren<MeshAnimator>(true);
			ma[0].SetAnimationGroup(pAnimationGroup);
			ma[0].Play("Idle", true);
			
			// return
			return unityObject;
		}

		/// <summary>
		/// Animation groups are cached by unit id inside MeshAnimationLoader, not by name in this
		/// class.
		/// </summary>
		protected void LoadMeshAnimationGroup(int pUnitId, string pAnimationName, Action<MeshAnimationGroup> pCallback) {

			// check if we have it in cache
			MeshAnimationGroup animationGroup = MeshAnimationLoader.Instance.GetAnimationGroupFromCache(pUnitId);
			if (animationGroup != null && pCallback != null) {
				pCallback(animationGroup);
				return;
			}

			// Load animation
			AssetManager.Instance.LoadAsset(pAnimationName, (obj) => {

				// create animationGroup
				TextAsset textAsset = obj as TextAsset;
				// The asset is expected to be a TextAsset. MeshAnimationLoader parses its raw
				// bytes and calls pCallback with the resulting group.
				byte[] bytes = textAsset.bytes;
				
				MeshAnimationLoader.Instance.LoadAnimationGroup(pUnitId, bytes, pCallback);
				}, true);
		}

		protected void LoadMaterial(string pMaterialName, Action<Material> pCallback) {
			if (cachedMaterials.ContainsKey(pMaterialName)) {
				Material material = cachedMaterials[pMaterialName];
				pCallback(material);
			}
			else {
				AssetManager.Instance.LoadAsset(pMaterialName, (obj) => {
					Material material = obj as Material;
					
					// If loads overlap, the first result stays cached, but each callback still
					// receives the object its own load produced.
					if (!cachedMaterials.ContainsKey(pMaterialName))
						cachedMaterials[pMaterialName] = material;
					
					pCallback(material);
				}, false);
			}
		}

		/// <summary>
		/// Hands back the cached original prefab; CreateUnitObject is what instantiates it.
		/// </summary>
		protected void LoadPrefab(string pPrefabName, Action<GameObject> pCallback) {
			if (cachedPrefabs.ContainsKey(pPrefabName)) {
				GameObject prefabObject = cachedPrefabs[pPrefabName];
				pCallback(prefabObject);
			}
			else {
				AssetManager.Instance.LoadAsset(pPrefabName, (obj) => {
					GameObject prefabObject = obj as GameObject;
					
					if (!cachedPrefabs.ContainsKey(pPrefabName))
						cachedPrefabs[pPrefabName] = prefabObject;
					
					pCallback(prefabObject);
				}, false);
			}
		}
		
		protected void LoadTexture(string pTextureName, Action<Texture2D> pCallback) {
			if (cachedTextures.ContainsKey(pTextureName)) {
				Texture2D texture = cachedTextures[pTextureName];
				pCallback(texture);
			}
			else {
				AssetManager.Instance.LoadAsset(pTextureName, (obj) => {
					Texture2D texture = obj as Texture2D;
					
					if (!cachedTextures.ContainsKey(pTextureName))
						cachedTextures[pTextureName] = texture;
					
					pCallback(texture);
				}, false);
			}
		}

		/// <summary>
		/// Carries back to a load callback the id, level and context the load was requested with.
		/// </summary>
		public struct LoadedUnitInfo {
			public int UnitId { get; private set; }
			public int UnitLevel { get; private set; }
			public GameAssetContext Context { get; private set; }

			/// <summary>
			/// Chaining to this() zero-initializes the struct so its auto-property setters can be
			/// called in the constructor.
			/// </summary>
			public LoadedUnitInfo(int pUnitId, int pUnitLevel, GameAssetContext pContext): this() {
				UnitId = pUnitId;
				UnitLevel = pUnitLevel;
				Context = pContext;
			}
		}
	}
}
