/*
 * Maps asset names to records holding bundle path, resource path, version and CRC, and converts
 * the whole map to and from JSON with MiniJSON. Each record is a string-keyed dictionary whose
 * keys are the constants below, so the serialized form is an object of objects keyed by asset
 * name. Deserialize rebuilds an instance by reading each record's fields and feeding them back
 * through AddAssetBundleInfo.
 */
using System.Collections.Generic;
using MiniJSON;

public class AssetPathInfo
{

    /// <summary>
    /// Outer key is the asset name; inner keys are ASSET_NAME, BUNDLE_PATH, RESOURCE_PATH, VERSION
    /// and CRC.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> bundleInfos;

    public AssetPathInfo()
    {
        bundleInfos = new Dictionary<string, Dictionary<string, object>>();
    }

    private static readonly string ASSET_NAME = "AssetName";
    private static readonly string BUNDLE_PATH = "BundlePath";
    private static readonly string RESOURCE_PATH = "ResourcePath";
    private static readonly string VERSION = "Version";
    private static readonly string CRC = "CRC";
    public void AddAssetBundleInfo(string pAssetName, string pBundlePath, string pResourcePath, int pVersion, uint pCRC)
    {
        Dictionary<string, object> bundleInfo = new Dictionary<string, object>();
        bundleInfo.Add(ASSET_NAME, pAssetName);
        bundleInfo.Add(BUNDLE_PATH, pBundlePath);
        bundleInfo.Add(RESOURCE_PATH, pResourcePath);
        bundleInfo.Add(VERSION, pVersion);
        bundleInfo.Add(CRC, pCRC);

        // Indexer assignment means adding an existing asset name replaces its record rather than
        // throwing.
        bundleInfos[pAssetName] = bundleInfo;
    }

    public string GetAssetResourcePath(string pAssetName)
    {
        // An unknown asset name yields null rather than an exception; the same holds for
        // GetAssetBundlePath.
        if (bundleInfos.ContainsKey(pAssetName))
        {
            return bundleInfos[pAssetName][RESOURCE_PATH].ToString();
        }
        return null;
    }

    public string GetAssetBundlePath(string pAssetName)
    {
        if (bundleInfos.ContainsKey(pAssetName))
        {
            return bundleInfos[pAssetName][BUNDLE_PATH].ToString();
        }
        return null;
    }

    public string Serialize()
    {
        return Json.Serialize(bundleInfos);
    }

    public static AssetPathInfo Deserialize(string pJson)
    {
        AssetPathInfo assetPathInfo = new AssetPathInfo();

        // If pJson does not parse to a JSON object, infos is null and the loop below throws.
        Dictionary<string, object> infos = Json.Deserialize(pJson) as Dictionary<string, object>;
        foreach (KeyValuePair<string, object> info in infos)
        {
            Dictionary<string, object> bundleInfo = info.Value as Dictionary<string, object>;
            // The name inside each record, not the outer JSON key, becomes the key in the rebuilt
            // map.
            string assetName = bundleInfo[ASSET_NAME].ToString();
            string bundlePath = bundleInfo[BUNDLE_PATH].ToString();
            string resoucePath = bundleInfo[RESOURCE_PATH].ToString();
            // Numbers are parsed from their text form so that whatever numeric type the JSON
            // parser returns converts cleanly; a CRC such as 3000000000 fits uint but not int.
            int version = int.Parse(bundleInfo[VERSION].ToString());
            uint crc = uint.Parse(bundleInfo[CRC].ToString());
                    
            assetPathInfo.AddAssetBundleInfo(assetName,bundlePath,resoucePath,version,crc);

        }
        return assetPathInfo;
    }
    



}
