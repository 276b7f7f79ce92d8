/*
 * Caches Material objects by name in a singleton created on first access. Get returns null for
 * unknown names, and Put adds or overwrites an entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialBucket {
	private static MaterialBucket instance;
	private Dictionary<string, Material> loadedMaterials;
	
	private MaterialBucket()
	{
		loadedMaterials = new Dictionary<string, Material>();
	}
	
	public static MaterialBucket Instance
	{
		get {
			if (instance == null)
				instance = new MaterialBucket();
			return instance;
		}
	}
	
	/// <summary>
	/// A stored null also reads as null, so callers treat it as a cache miss.
	/// </summary>
	public Material Get(string pMaterialName)
	{
		if (loadedMaterials.ContainsKey(pMaterialName))
		{
			return loadedMaterials[pMaterialName];
		}
		return null;
	}
	
	public void Put(string pMaterialName,Material pMaterial)
	{
		loadedMaterials[pMaterialName] = pMaterial;
	}
}
