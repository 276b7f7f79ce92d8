/*
 * Checks reference counting in AssetBundleHelper: a bundle retained twice keeps its loaded asset
 * through the first release, and the second release leaves the asset reading as null.
 */
using JALVEDOR.Asset;
using Xunit;

namespace Game.Tests
{
	public class AssetBundleHelperTests
	{
		[Fact]
		public void ABundleStaysWhileRetainedAndUnloadsItsAssetsOnTheLastRelease()
		{
			AssetBundleHelper helper = new AssetBundleHelper();
			string path = "file:///bundles/units.unity3d";
			helper.Retain(path, 1, 0);
			helper.Retain(path, 1, 0);
			UnityEngine.Object asset = null;
			helper.LoadAsset(path, "Assets/unit.prefab", o => asset = o);
			Frames.Until(() => asset != null);

			helper.Release(path);
			Assert.True(asset != null);
			helper.Release(path);
			Assert.True(asset == null);
		}
	}
}
