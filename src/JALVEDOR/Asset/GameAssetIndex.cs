using System;
using System.Collections.Generic;

namespace JALVEDOR.Asset
{
	/// <summary>
	/// Where each asset lives: its bundle and its path inside the bundle, and each bundle's file,
	/// version and CRC. Read from the text asset Resources/asset_manager_index, one entry a line,
	/// fields split by spaces; blank lines and lines starting with '#' are skipped:
	///   bundle NAME FILE VERSION CRC [core]   a bundle file under streaming assets; "core" marks
	///                                         the bundles AssetManager.LoadCoreBundles loads
	///   asset NAME BUNDLE PATH                an asset by name, at PATH inside bundle BUNDLE
	/// </summary>
	public class GameAssetIndex
	{
		/// <summary>
		/// What the index knows of one asset.
		/// </summary>
		public abstract class AssetInfo
		{
		}

		/// <summary>
		/// An asset stored in a bundle.
		/// </summary>
		public class BundledAssetInfo : AssetInfo
		{
			public string BundleName { get; private set; }

			public string AssetPath { get; private set; }

			public BundledAssetInfo(string pBundleName, string pAssetPath)
			{
				BundleName = pBundleName;
				AssetPath = pAssetPath;
			}
		}

		public class BundleInfo
		{
			/// <summary>
			/// The bundle file, relative to the streaming assets folder.
			/// </summary>
			public string Path { get; private set; }

			public int Version { get; private set; }

			public uint Crc { get; private set; }

			public BundleInfo(string pPath, int pVersion, uint pCrc)
			{
				Path = pPath;
				Version = pVersion;
				Crc = pCrc;
			}
		}

		private Dictionary<string, BundleInfo> bundles = new Dictionary<string, BundleInfo>();
		private Dictionary<string, AssetInfo> assets = new Dictionary<string, AssetInfo>();
		private List<string> coreBundles = new List<string>();

		/// <summary>
		/// Names of the bundles marked "core".
		/// </summary>
		public ICollection<string> CoreBundles
		{
			get { return coreBundles; }
		}

		/// <summary>
		/// Throws FormatException on a line that is not a bundle or asset entry.
		/// </summary>
		public static GameAssetIndex DeserializeIndex(string pIndexData)
		{
			GameAssetIndex aIndex = new GameAssetIndex();
			string[] aLines = pIndexData.Split('\n');
			for (int i = 0; i < aLines.Length; i++)
			{
				string aLine = aLines[i].Trim();
				if (aLine.Length == 0 || aLine.StartsWith("#"))
				{
					continue;
				}
				string[] aFields = aLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (aFields[0] == "bundle" && (aFields.Length == 5 || aFields.Length == 6))
				{
					aIndex.bundles[aFields[1]] = new BundleInfo(aFields[2], int.Parse(aFields[3]), uint.Parse(aFields[4]));
					if (aFields.Length == 6 && aFields[5] == "core")
					{
						aIndex.coreBundles.Add(aFields[1]);
					}
				}
				else if (aFields[0] == "asset" && aFields.Length == 4)
				{
					aIndex.assets[aFields[1]] = new BundledAssetInfo(aFields[2], aFields[3]);
				}
				else
				{
					throw new FormatException("Asset index line " + (i + 1) + ": " + aLine);
				}
			}
			return aIndex;
		}

		/// <summary>
		/// Null for a name the index does not hold.
		/// </summary>
		public AssetInfo GetAssetInfo(string pAssetName)
		{
			AssetInfo aInfo;
			assets.TryGetValue(pAssetName, out aInfo);
			return aInfo;
		}

		/// <summary>
		/// Null for a name the index does not hold.
		/// </summary>
		public BundleInfo GetBundleInfo(string pBundleName)
		{
			BundleInfo aInfo;
			bundles.TryGetValue(pBundleName, out aInfo);
			return aInfo;
		}
	}
}
