/*
 * Builds building and unit GameObjects asynchronously through a singleton whose public methods
 * start coroutines on MonoBehaviourUtility's shared host and hand the finished instance to a
 * callback. Each part (prefab, material, animation group) is first looked up in a name- or
 * id-keyed cache and otherwise requested from AssetManager, whose completion callback stores the
 * result in that cache. The coroutines poll once per frame until a callback has filled a local
 * variable with a non-null value. Units need material, then animation group, then prefab, strictly
 * in that order, before the copy is instantiated and set up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.Animation;
using JALVEDOR.Asset;
using JALVEDOR.Util;
using UnityEngine;
using JALVEDOR.CCMafia.Data;


public class AssetLoader
{
	// asset loading context
	public enum GameContext {
		Base,
		Battle,
		Loading
	}

	/// <summary>
	/// Created on first read of Instance and kept for the rest of the run.
	/// </summary>
	private static AssetLoader instance;

	private AssetLoader()
	{
	}

	public static AssetLoader Instance
	{
		get 
		{
			if (instance == null)
			{
				instance = new AssetLoader();
			}
			return instance;
		}
	}

	/// <summary>
	/// Returns at once; the new instance arrives later through pCallback, and only then.
	/// </summary>
	public void GetBuilding(int pBuildingId, int pBuildingLevel, GameContext pContex, Action<GameObject> pCallback)
	{
		MonoBehaviourUtility.Instance.StartCoroutine(GetBuildingSequence(pBuildingId, pBuildingLevel, pContex, pCallback));
	}

	private IEnumerator GetBuildingSequence(int pBuildingId, int pBuildingLevel, GameContext pContext, Action<GameObject> pCallback)
	{
		// Defers the lookup by one frame, so pCallback never runs inside the caller's own call.
		yield return null;

		GameObject prefab = null;
		// On a cache hit this callback runs synchronously and the wait loop below is skipped;
		// otherwise the loop waits until AssetManager delivers a non-null prefab.
		GetBuildingPrefab(pBuildingId, pBuildingLevel, pContext, (GameObject result) => {
			prefab = result;
		});
		while (prefab == null)
		{
			yield return null;
		}

		// With a null pCallback nothing is instantiated, though the prefab still ends up loaded
		// and cached.
		if (pCallback != null)
		{
			// A copy is handed out so callers never alter the cached prefab that later requests
			// reuse.
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			pCallback(go);
		}
	}

	private void GetBuildingPrefab(int pBuildingId, int pBuildingLevel, GameContext pContext, Action<GameObject> pCallback)
	{
		string prefabName = GameData.Instance.AssetPathsData.GetBuildingPrefabName(pBuildingId, pBuildingLevel, pContext);
		GameObject prefab = PrefabBucket.Instance.Get(prefabName);
		if (prefab != null && pCallback != null)
		{
			pCallback(prefab);
		}
		else 
		{
			AssetManager.Instance.LoadAsset(prefabName, (UnityEngine.Object result) =>
				{
					// Put overwrites by name, so a second load of the same prefab replaces the
					// earlier entry.
					PrefabBucket.Instance.Put(prefabName,(GameObject)result);
					if (pCallback != null)
					{
						pCallback((GameObject)result);
					}
				}, false);
		}
	}

	public void GetUnit(int pUnitId, int pUnitLevel, GameContext pContext, Action<GameObject> pCallback)
	{
		MonoBehaviourUtility.Instance.StartCoroutine(GetUnitSequence(pUnitId, pUnitLevel, pContext, pCallback));
	}

	private IEnumerator GetUnitSequence(int pUnitId, int pUnitLevel, GameContext pContext, Action<GameObject> pCallback)
	{
		// Each wait loop ends only when its callback supplies a non-null value, so the three parts
		// are fetched one after another, never in parallel.
		Material mat = null;
		GetUnitMaterial(pUnitId, pUnitLevel, (Material result) => {
			mat = result;
		});
		while (mat == null) 
		{
			yield return null;
		}

		JALVEDOR.Animation.MeshAnimationGroup group = null;
		GetUnitAnimation(pUnitId, (JALVEDOR.Animation.MeshAnimationGroup result) => {
			group = result;
		});
		while (group == null) 
		{
			yield return null;
		}

		GameObject prefab = null;
		GetUnitPrefab(pUnitId, pContext, (GameObject result) => {
			prefab = result;
		});
		while (prefab == null) 
		{
			yield return null;
		}

		if (pCallback != null)
		{
			GameObject go = GameObject.Instantiate(prefab) as GameObject;

			// Requires the unit prefab to have a MeshRenderer and a MeshAnimator somewhere in its
			// hierarchy; a missing one throws here.
			MeshRenderer renderer = go.GetComponentInChildren<MeshRenderer>();			
			renderer.material = mat;

			MeshAnimator animator = go.GetComponentInChildren<MeshAnimator>();
			animator.SetAnimationGroup(group);
			animator.Play("Idle",true);

			// The callback receives the instance already carrying the level-specific material and
			// playing the "Idle" clip.
			pCallback(go);

		}

		yield return null;
	}

	private void GetUnitPrefab(int pUnitId, GameContext pContext, Action<GameObject> pCallback)
	{
		string prefabName = GameData.Instance.AssetPathsData.GetUnitPrefabName(pUnitId,pContext);
		GameObject prefab = PrefabBucket.Instance.Get(prefabName);
		if (prefab != null && pCallback != null)
		{
			pCallback(prefab);
		}
		else 
		{
			AssetManager.Instance.LoadAsset(prefabName, (UnityEngine.Object result) =>
				{
					PrefabBucket.Instance.Put(prefabName,(GameObject)result);
					if (pCallback != null)
					{
						pCallback((GameObject)result);
					}
				}, false);
		}
	}

	private void GetUnitMaterial(int pUnitId, int pUnitLevel, Action<Material> pCallback)
	{
		string materialName = GameData.Instance.AssetPathsData.GetUnitMaterialName(pUnitId,pUnitLevel);
		Material mat = MaterialBucket.Instance.Get(materialName);
		if (mat != null && pCallback != null)
		{
			pCallback(mat);
		}
		else 
		{
			AssetManager.Instance.LoadAsset(materialName, (UnityEngine.Object result) =>
			{
					MaterialBucket.Instance.Put(materialName, (Material)result);
		
					if (pCallback != null)
					{
						pCallback((Material)result);
					}
			}, false);
		}
	}

	private void GetUnitAnimation(int pUnitId, Action<MeshAnimationGroup> pCallback)
	{
		// Animation groups are cached by unit id alone, so every level of a unit shares one group.
		MeshAnimationGroup anim = MeshAnimationLoader.Instance.GetAnimationGroupFromCache(pUnitId);
		if (anim != null && pCallback != null)
		{
			pCallback(anim);
		}
		else 
		{
			string assetName = GameData.Instance.AssetPathsData.GetUnitAnimationName(pUnitId);
			// The asset is read as a TextAsset whose raw bytes go to MeshAnimationLoader; that
			// loader queues the decoding and calls pCallback once the group is built.
			AssetManager.Instance.LoadAsset(assetName, (UnityEngine.Object obj) => 
				{
					TextAsset lAnimationTextAsset = obj as TextAsset;
					byte[] animationData = lAnimationTextAsset.bytes;
					MeshAnimationLoader.Instance.LoadAnimationGroup(pUnitId, animationData, pCallback);
				}, true);
		}
	}
}
