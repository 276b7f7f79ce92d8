using System;

namespace JALVEDOR.UI
{
	/// <summary>
	/// Covers the game behind the windows with one sprite, shown and hidden at once.
	/// </summary>
	public class SimpleSpriteOverlay : IScreenOverlay
	{
		private UISprite overlaySprite;

		public SimpleSpriteOverlay(UISprite pOverlaySprite)
		{
			overlaySprite = pOverlaySprite;
		}

		#region IScreenOverlay methods

		public void ShowOverlayImmediately()
		{
			NGUITools.SetActive(overlaySprite.gameObject, true);
		}

		public void HideOverlayImmediately()
		{
			NGUITools.SetActive(overlaySprite.gameObject, false);
		}

		public void ShowOverlay(Action callbackWhenDone)
		{
			ShowOverlayImmediately();
			callbackWhenDone();
		}

		public void HideOverlay(Action callbackWhenDone)
		{
			HideOverlayImmediately();
			callbackWhenDone();
		}

		#endregion
	}
}
