/*
 * Caches prefab GameObjects by name in a singleton created on first access. Get returns null for
 * unknown names, and Put adds or overwrites an entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabBucket {
	private static PrefabBucket instance;
	private Dictionary<string, GameObject> loadedPrefabs;

	private PrefabBucket () {
		loadedPrefabs = new Dictionary<string, GameObject>();
	}

	public static PrefabBucket Instance
	{
		get {
			if (instance == null)
				instance = new PrefabBucket();
			return instance;
		}
	}
	
	public GameObject Get(string pPrefabName)
	{
		if (loadedPrefabs.ContainsKey(pPrefabName))
		{
			return loadedPrefabs[pPrefabName];
		}
		return null;
	}

	/// <summary>
	/// Overwrites any entry already stored under the same name.
	/// </summary>
	public void Put(string pPrefabName, GameObject pPrefab)
	{
		loadedPrefabs[pPrefabName] = pPrefab;
	}
}
