/*
 * Reference-counts asset bundles by path, downloads each one once through a coroutine, and hands
 * the bundle or assets from it to callbacks. Retain creates the entry and starts the download the
 * first time a path is seen. RetrieveBundle and LoadAsset answer at once if the bundle has
 * arrived, or queue their callbacks on the entry until the load completes. Release decrements the
 * count and unloads the bundle at zero. A path that was never retained makes RetrieveBundle and
 * LoadAsset call back with null.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using JALVEDOR.Util;

namespace JALVEDOR.Asset
{
	public class AssetBundleHelper
	{
		private Dictionary<string, BundleInfo> bundleData;

		public AssetBundleHelper()
		{
			bundleData = new Dictionary<string, BundleInfo>();
		}

		public void Retain(string bundlePath, int pVersion, uint pCrc, bool unloadAllAssets = true)
		{
			BundleInfo bundleInfo = null;
			if (bundleData.ContainsKey(bundlePath))
			{
				bundleInfo = bundleData[bundlePath];
			}
			else
			{
				bundleInfo = new BundleInfo(bundlePath, pVersion, pCrc);
				bundleData[bundlePath] = bundleInfo;
				LoadBundle(bundleInfo);
			}

			++bundleInfo.refCount;
			// The flag is ANDed, so a single Retain with false keeps the bundle's loaded assets
			// alive on unload even if every other caller passed true.
			bundleInfo.unloadAllAssetsOnRelease &= unloadAllAssets;
		}

		public void Release(string bundlePath)
		{
			if (bundleData.ContainsKey(bundlePath))
			{
				BundleInfo bundleInfo = bundleData[bundlePath];
				--bundleInfo.refCount;
				// Should reference count hit zero
				if (bundleInfo.refCount <= 0)
				{
					bundleInfo.bundle.Unload(bundleInfo.unloadAllAssetsOnRelease);
					// Dropping the entry means a later Retain for this path starts a fresh
					// download.
					bundleData.Remove(bundlePath);
				}
			}
			else
			{
				//Something wrong occurred!
				//Check code for invalid Release
			}
		}

		public void RetrieveBundle(string pBundlePath, Action<AssetBundle> pCallback)
		{
			if (bundleData.ContainsKey(pBundlePath))
			{
				BundleInfo bundleInfo = bundleData[pBundlePath];
				if (bundleInfo.bundle != null)
				{
					pCallback(bundleInfo.bundle);
				}
				else
				{
					// While the download is pending, callbacks are chained onto one multicast
					// delegate that the load callback invokes once and then clears.
					bundleInfo.bundleLoadedCallback += pCallback;
				}
			}
			else
			{
				pCallback(null);
			}
		}

		public void LoadAsset(string pBundlePath, string pAssetPath, Action<UnityEngine.Object> pCallback)
		{
			if (bundleData.ContainsKey(pBundlePath))
			{
				BundleInfo bundleInfo = bundleData[pBundlePath];

				CallbackInfo cInfo = new CallbackInfo();
				cInfo.callback = pCallback;
				cInfo.assetPath = pAssetPath;

				if (bundleInfo.bundle != null)
				{
					LoadAsset(bundleInfo.bundle, cInfo);
				}
				else
				{
					// Queued asset requests are replayed in order by the load callback once the
					// bundle arrives.
					bundleInfo.callbacks.Add(cInfo);
				}
			}
			else
			{
				pCallback(null);
			}
		}

		private void LoadBundle(BundleInfo pBundleInfo)
		{
			LoadBundle(pBundleInfo.BundlePath, pBundleInfo.Version, pBundleInfo.Crc, 
				(AssetBundle pBundle) =>
				{
					if (pBundle != null)
					{
						pBundleInfo.bundle = pBundle;

						if (pBundleInfo.bundleLoadedCallback != null)
						{
							pBundleInfo.bundleLoadedCallback(pBundle);
							pBundleInfo.bundleLoadedCallback = null;
						}

						foreach (CallbackInfo callback in pBundleInfo.callbacks)
						{
							LoadAsset(pBundle, callback);
						}
						pBundleInfo.callbacks.Clear();
					}
					else
					{
						// On a failed load the entry is dropped, so queued callbacks are never
						// invoked and the counts from earlier Retains are lost; a later Retain
						// tries the download again.
						bundleData.Remove(pBundleInfo.BundlePath);
						Debug.LogError("Could not load bundle " + pBundleInfo.BundlePath);
					}	
				});
		}

		private void LoadAsset(AssetBundle bundle, CallbackInfo cInfo)
		{
			MonoBehaviourUtility.Instance.StartCoroutine(PerformAssetLoading(cInfo.assetPath, bundle, cInfo.callback));
		}

		private IEnumerator PerformAssetLoading(string assetName, AssetBundle bundle, Action<UnityEngine.Object> callback)
		{
			AssetBundleRequest assetRequest = bundle.LoadAsync(assetName, typeof(UnityEngine.Object));
			yield return assetRequest;
			callback(assetRequest.asset);
		}

		private void LoadBundle(string path, int pVersion, uint pCrc, Action<AssetBundle> callback)
		{
			MonoBehaviourUtility.Instance.StartCoroutine(PerformBundleLoading(path, pVersion, pCrc, callback));
		}

		private IEnumerator PerformBundleLoading(string path, int pVersion, uint pCrc, Action<AssetBundle> callback)
		{
			// Unity's cache is keyed by path and version, so a changed pVersion forces a new
			// download instead of reusing the cached bundle.
			WWW loader = WWW.LoadFromCacheOrDownload(path, pVersion, pCrc);
			yield return loader;

			AssetBundle bundle = null;
			if (String.IsNullOrEmpty(loader.error))
			{
				try
				{
					bundle = loader.assetBundle;
				}
				catch(System.Exception e)
				{
					Debug.LogError("Error loading asset bundle at path " + path + ". \n" + e.Message);
				}
			}
			else
			{
				Debug.LogError("Error loading asset bundle at path " + path + ". \n" + loader.error);
			}
			// The callback always runs, with null when the request reported an error or reading
			// assetBundle threw.
			callback(bundle);
		}

		private class BundleInfo
		{
			public int refCount;
			public List<CallbackInfo> callbacks;
            public AssetBundle bundle;
			public Action<AssetBundle> bundleLoadedCallback;
			public bool unloadAllAssetsOnRelease;

			public BundleInfo(string path, int pVersion, uint pCrc)
			{
				callbacks = new List<CallbackInfo>();
				refCount = 0;
				unloadAllAssetsOnRelease = true;
				BundlePath = path;
				Version = pVersion;
				Crc = pCrc;
			}

			public string BundlePath
			{
				get; private set;
			}

			public int Version
			{
				get; private set;
			}

			public uint Crc
			{
				get; private set;
			}
		}

		private struct CallbackInfo
		{
			public Action<UnityEngine.Object> callback;
			public string assetPath;
		}
	}
}
