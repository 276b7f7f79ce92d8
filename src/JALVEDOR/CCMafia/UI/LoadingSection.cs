using System;
using System.Collections.Generic;

using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.GameContext;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Loading screen with a tip. Once it covers the screen it runs the callback given at opening,
	/// which starts the next context behind it. It closes itself when the loading manager announced
	/// after that reports everything loaded.
	/// </summary>
	public class LoadingSection : PopupWindowSceneController
	{
		private const string WINDOW_SCENE_NAME = "Loading";

		private const string PARAM_ON_OPENED = "__loading_on_opened__";

		public UILabel TipLabel;

		private Action onOpened;

		/// <summary>
		/// Set when a new loading manager is announced; a manager from before the opening may
		/// already report done.
		/// </summary>
		private bool isWaitingForLoading;

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			onOpened = (Action)parameters[PARAM_ON_OPENED];

			this.TipLabel.text = LoadingManager.GetRandomTip();

			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.FRESH_LOADING_MANAGER", OnFreshLoadingManager);

			base.SetupDialog(parameters, onSetupDone);
		}

		/// <summary>
		/// The callback runs on the first show only, not when the screen shows again after a
		/// dialog above it closes.
		/// </summary>
		protected override void ShowAnimationFinished()
		{
			if (onOpened != null)
			{
				Action aOnOpened = onOpened;
				onOpened = null;
				aOnOpened();
			}
		}

		private void OnFreshLoadingManager()
		{
			isWaitingForLoading = true;
		}

		private void Update()
		{
			if (isWaitingForLoading && LoadingManager.Instance != null && LoadingManager.Instance.IsLoadingDone())
			{
				isWaitingForLoading = false;
				WindowManager.Instance.PopDialog();
			}
		}

		private void OnDestroy()
		{
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.FRESH_LOADING_MANAGER", OnFreshLoadingManager);
		}

		/// <summary>
		/// pDialogCallback hears each state change of this dialog, up to its hide.
		/// </summary>
		public static void OpenWindow(Action pOnOpened, Action<DialogInfo> pDialogCallback = null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_ON_OPENED] = pOnOpened;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, pDialogCallback);
		}
	}
}
