using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using JALVEDOR.Util;

namespace JALVEDOR.Asset
{
    /// <summary>
    /// Manages assets for the game at runtime. Holds onto and releases asset bundles when needed.
    /// Usage:
    /// 1. AssetManager.Load()
    /// 2. myManager = AssetManager.Instance
    /// 3. myManager.LoadCoreBundles()
    /// 4. myManager.LoadAsset()
    /// </summary>
    public class AssetManager
    {
		public const string RESOURCES_DEFAULT_INDEX_PATH = "asset_manager_index";
		
		private static AssetManager instance;
		
		/// <summary>
		/// Null until Load or LoadDefaultIndex has run.
		/// </summary>
		public static AssetManager Instance { get { return instance; } }
        
        /// <summary>
        /// Uses a default location for the index.
        /// </summary>
        public static void LoadDefaultIndex()
        {
			TextAsset indexFile = Resources.Load(RESOURCES_DEFAULT_INDEX_PATH) as TextAsset; 
            Load(indexFile.text);
        }

        public static void Load(string pIndexData)
        {
            // Each call replaces the instance with a new bundle helper, so earlier reference
            // counts are not carried over.
            instance = new AssetManager();
            instance.assetIndex = GameAssetIndex.DeserializeIndex(pIndexData);
        }
        
        private GameAssetIndex assetIndex;
        private AssetBundleHelper bundleHelper;

        
		private AssetManager()
        {
            bundleHelper = new AssetBundleHelper();
        }

		/// <summary>
		/// Loads the core bundles asynchronously
		/// </summary>
		/// <param name="pBundlesLoaded">Action to call once bundles are loaded.</param> 
        public void LoadCoreBundles(Action pBundlesLoaded)
        {
			ICollection<string> coreBundles = assetIndex.CoreBundles;
			int coreBundleLoadingCount = coreBundles.Count;
			foreach (string bName in coreBundles)
			{
				GameAssetIndex.BundleInfo bundleInfo = assetIndex.GetBundleInfo(bName);
				string path = GetBundlePath(bundleInfo.Path);
                // Core bundles are retained with false and never released here, so they stay
                // loaded. The false also sticks for any later Retain of the same path.
                bundleHelper.Retain(path, bundleInfo.Version, bundleInfo.Crc, false);
                // Fires immediately if the bundle is already loaded. If a core bundle fails to
                // load, its callback never runs and pBundlesLoaded is not reached through it.
                bundleHelper.RetrieveBundle(path, (AssetBundle pBundle) =>
                {
					coreBundleLoadingCount--;
					if (coreBundleLoadingCount <= 0)
					{
						pBundlesLoaded();
					}
				});
			}

			// Covers an empty core list, where no callback would fire.
			if (coreBundleLoadingCount <= 0)
			{
				pBundlesLoaded();
			}
        }

		/// <summary>
		/// Loads the asset using the supplied name.
		/// </summary>
		/// <param name="pAssetName">Name of the asset to load, as defined in its index info.</param>
		/// <param name="pAssetLoadedCallback">Callback to invoke once the asset is loaded.</param> 
		/// <param name="pReleaseBundle">Whether all assets loaded from the bundle are unloaded when the bundle is released.</param>
		public void LoadAsset(string pAssetName, Action<UnityEngine.Object> pAssetLoadedCallback, bool pReleaseBundle = false)
		{
			GameAssetIndex.AssetInfo assetInfo = assetIndex.GetAssetInfo(pAssetName);
			// Assets that are not bundled fall through and the callback is not called.
			if (assetInfo != null)
			{
		        GameAssetIndex.BundledAssetInfo bundleAssetInfo = assetInfo as GameAssetIndex.BundledAssetInfo;
		        if (bundleAssetInfo != null)
		        {
                    LoadBundledAsset(bundleAssetInfo, pAssetLoadedCallback, pReleaseBundle);
		        }
			}
			else
			{
				Debug.LogError("Unable to find asset for " + pAssetName);
				pAssetLoadedCallback(null);
			}
		}

		private void LoadBundledAsset(GameAssetIndex.BundledAssetInfo pBundleAssetInfo, Action<UnityEngine.Object> pAssetLoadedCallback, bool pReleaseBundle = false)
		{
			GameAssetIndex.BundleInfo bundleInfo = assetIndex.GetBundleInfo(pBundleAssetInfo.BundleName);
			string bundlePath = GetBundlePath(bundleInfo.Path);
			// Retained for this load and released right after the callback, so the bundle stays
			// only if someone else also holds it.
			bundleHelper.Retain(bundlePath, bundleInfo.Version, bundleInfo.Crc, pReleaseBundle);
			bundleHelper.LoadAsset(bundlePath, pBundleAssetInfo.AssetPath, 
				(UnityEngine.Object obj) =>
				{
					pAssetLoadedCallback(obj);
					bundleHelper.Release(bundlePath);
				});
		}

        private string GetBundlePath(string pFileName)
        {
            string path = null;
            string pathSeparator = "/";
            // Bundles live under streaming assets, joined with "/".
            path = AssetManagerUtils.GetStreamingAssetFilePath(pathSeparator, pFileName);
            return path;
        }
    }
}
