/*
 * Maps a GameAssetContext to the lowercase word used in asset names, such as "battle"; any other
 * value returns null.
 */
namespace JALVEDOR.CCMafia.Asset {

	public static class CCMafiaAssetManagerUtils {
		public static string GetContextString (GameAssetContext pContext)
		{
			string contextString = null;
			switch (pContext) {
				
			case GameAssetContext.Base: {
				contextString = "base";
				break;
			}
			case GameAssetContext.Battle: {
				contextString = "battle";
				break;
			}
			case GameAssetContext.Loading: {
				contextString = "loading";
				break;
			}
			}
			return contextString;
		}
	}
}
