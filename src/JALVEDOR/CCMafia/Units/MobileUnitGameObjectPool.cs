/*
 * Keeps queues of idle unit objects keyed by kind, id and level. The PreCache calls ask the asset
 * managers for instances and park each one, inactive under the parent, when its callback arrives.
 * The Load calls hand a parked instance straight to an attacker's callback, and go to the asset
 * manager when the queue is empty or the unit defends. A Load made before the pre-cache callbacks
 * have arrived therefore loads a fresh instance.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Asset;
using UnityEngine;

namespace JALVEDOR.CCMafia.Units
{
	/// <summary>
	/// Loads battle units through the asset managers and keeps pre-cached instances, inactive under
	/// the parent object, for the attacking army. Defenders always load their own, so they never
	/// take an instance counted for the attackers.
	/// </summary>
	public class MobileUnitGameObjectPool
	{
		private GameObject parentObject;
		private GameAssetContext context;
		/// <summary>
		/// Keys come from GetKey; each queue hands out its objects in the order they were parked.
		/// </summary>
		private Dictionary<string, Queue<GameObject>> cachedUnits;

		public MobileUnitGameObjectPool(GameObject pParentObject, GameAssetContext pContext)
		{
			parentObject = pParentObject;
			context = pContext;
			cachedUnits = new Dictionary<string, Queue<GameObject>>();
		}

		#region Soldiers

		public void LoadSoldier(int pSoldierId, int pSoldierLevel, Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> pCallback, bool pIsDefender)
		{
			if (pIsDefender || !TakeCached(GetKey("Soldier", pSoldierId, pSoldierLevel), pSoldierId, pSoldierLevel, pCallback))
			{
				SoldierAssetManager.Instance.GetSoldier(pSoldierId, pSoldierLevel, context, pCallback);
			}
		}

		public void PreCacheSoldier(int pSoldierId, int pSoldierLevel, int pCount)
		{
			string key = GetKey("Soldier", pSoldierId, pSoldierLevel);
			// A pCount of zero or less requests nothing.
			for (int i = 0; i < pCount; ++i)
			{
				// The lambda captures key, so each arriving object is filed under its own unit.
				// The LoadedUnitInfo from the manager is dropped, and TakeCached builds a new one
				// when the object is handed out.
				SoldierAssetManager.Instance.GetSoldier(pSoldierId, pSoldierLevel, context, (pResult, pInfo) => Cache(key, pResult));
			}
		}

		#endregion

		#region Heroes

		public void LoadHero(int pHeroId, int pHeroLevel, Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> pCallback, bool pIsDefender)
		{
			if (pIsDefender || !TakeCached(GetKey("Hero", pHeroId, pHeroLevel), pHeroId, pHeroLevel, pCallback))
			{
				HeroAssetManager.Instance.GetHero(pHeroId, pHeroLevel, context, pCallback);
			}
		}

		public void PreCacheHero(int pHeroId, int pHeroLevel, int pCount)
		{
			string key = GetKey("Hero", pHeroId, pHeroLevel);
			for (int i = 0; i < pCount; ++i)
			{
				HeroAssetManager.Instance.GetHero(pHeroId, pHeroLevel, context, (pResult, pInfo) => Cache(key, pResult));
			}
		}

		#endregion

		/// <summary>
		/// For example, GetKey("Hero", 5, 2) gives "Hero_5_2"; the kind prefix keeps a hero and a
		/// soldier with the same id and level in separate queues.
		/// </summary>
		private static string GetKey(string pKind, int pUnitId, int pUnitLevel)
		{
			return pKind + "_" + pUnitId + "_" + pUnitLevel;
		}

		private void Cache(string pKey, GameObject pUnitObject)
		{
			// Parenting the object and switching it off keep it out of play until TakeCached turns
			// it back on.
			pUnitObject.transform.parent = parentObject.transform;
			pUnitObject.SetActive(false);

			Queue<GameObject> queue;
			if (!cachedUnits.TryGetValue(pKey, out queue))
			{
				// The first object parked for a key creates that key's queue.
				queue = new Queue<GameObject>();
				cachedUnits[pKey] = queue;
			}
			queue.Enqueue(pUnitObject);
		}

		/// <summary>
		/// Hands a cached instance to pCallback at once; false when none is left.
		/// </summary>
		private bool TakeCached(string pKey, int pUnitId, int pUnitLevel, Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> pCallback)
		{
			Queue<GameObject> queue;
			if (!cachedUnits.TryGetValue(pKey, out queue) || queue.Count == 0)
			{
				return false;
			}
			GameObject unitObject = queue.Dequeue();
			// The object is active again before the callback runs, but it is still a child of
			// parentObject.
			unitObject.SetActive(true);
			// The info is built here because Cache did not keep the manager's.
			pCallback(unitObject, new MobileUnitAssetManager.LoadedUnitInfo(pUnitId, pUnitLevel, context));
			return true;
		}
	}
}
