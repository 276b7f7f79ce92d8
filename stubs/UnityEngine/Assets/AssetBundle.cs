// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest: bundles are art and not in the
// repository, so a bundle is blank and each asset loaded from it is a blank placeholder: of the
// asked type, or for a request of any asset, of the type its file extension names (a prefab
// when there is none). A load completes on the next frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		internal AssetBundle(string name)
		{
			this.name = name;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			PlayerLoop.NextFrame(() =>
			{
				Object asset;
				if (!assets.TryGetValue(name, out asset) || asset == null)
				{
					asset = Resources.Blank(type == typeof(Object) ? TypeOf(name) : type, name);
					assets[name] = asset;
				}
				request.asset = asset;
				request.Complete();
			});
			return request;
		}

		/// <summary>Unloads the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in assets.Values)
				{
					DestroyImmediate(asset);
				}
			}
			assets.Clear();
			DestroyNow();
		}

		static Type TypeOf(string assetName)
		{
			switch (Path.GetExtension(assetName).ToLowerInvariant())
			{
				case ".png":
				case ".jpg":
				case ".jpeg":
				case ".tga":
				case ".psd":
					return typeof(Texture2D);
				case ".mat":
					return typeof(Material);
				case ".wav":
				case ".mp3":
				case ".ogg":
					return typeof(AudioClip);
				case ".txt":
				case ".json":
				case ".xml":
				case ".bytes":
					return typeof(TextAsset);
				default:
					return typeof(GameObject);
			}
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
