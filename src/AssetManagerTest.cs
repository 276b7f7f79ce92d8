/*
 * On start, loads the default index and then the core bundles, and only once they finish, loads
 * one named prefab and instantiates it.
 */
using UnityEngine;
using JALVEDOR.Asset;

public class AssetManagerTest : MonoBehaviour 
{
	public GameObject testPrefab;
	// Use this for initialization
	void Start () 
	{
        AssetManager.LoadDefaultIndex();
	   // The asset load sits inside this callback so it waits for the core bundles.
	   AssetManager.Instance.LoadCoreBundles(()=>{
	       AssetManager.Instance.LoadAsset("001_crib_1_base_prefab", (obj)=> 
	            {
	                Debug.Log("Instantiating " + obj);
	                var prefab = GameObject.Instantiate(obj);
	            }, false);
	   }); 
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
} 
