using System;
using System.Collections.Generic;
using JALVEDOR.UI;

namespace JALVEDOR
{
	/// <summary>
	/// One dialog known to WindowManager: how it loads, its window once loaded, its parameters and
	/// where it is in its life. The callback hears every change of state the manager reports.
	/// </summary>
	public class DialogInfo
	{
		/// <summary>
		/// A Regular dialog is hidden when another is pushed above it; a Fixed one stays on screen.
		/// </summary>
		public enum DialogType
		{
			Regular,
			Fixed
		}

		public enum DialogState
		{
			Loading,
			Loaded,
			ShowAnimationBegun,
			ShowAnimationFinished,
			HideAnimationBegun,
			HideAnimationFinished
		}

		public IWindowLoader windowLoader;
		public IWindowController dialogSceneController;
		public DialogType type;
		public DialogState state;
		public Dictionary<string, object> parameters;
		public Action<DialogInfo> callbackFunc;
		public int cameraDepth;

		/// <summary>
		/// Reports the current state to the callback given at push, if any.
		/// </summary>
		public void Callback()
		{
			if (callbackFunc != null)
			{
				callbackFunc(this);
			}
		}

		/// <summary>
		/// Unloads the window at once, with no hide animation.
		/// </summary>
		public void Dispose()
		{
			windowLoader.UnloadWindow();
		}
	}
}
