using UnityEngine;

namespace JALVEDOR.Asset
{
	public static class AssetManagerUtils
	{
		/// <summary>
		/// The URL that WWW reads a streaming asset from, e.g. ("/GameData/Xmls/", "Building.xml").
		/// On Android the streaming assets path is already a URL inside the package; elsewhere it is
		/// a folder, read through file://.
		/// </summary>
		public static string GetStreamingAssetFilePath(string pFolder, string pFileName)
		{
			string path = Application.streamingAssetsPath + pFolder + pFileName;
			if (Application.platform != RuntimePlatform.Android)
			{
				path = "file://" + path;
			}
			return path;
		}
	}
}
