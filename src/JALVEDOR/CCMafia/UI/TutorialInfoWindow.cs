using UnityEngine;
using System;
using System.Collections.Generic;

using JALVEDOR.UI;
using JALVEDOR.CCMafia.Tutorial;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Explains a tutorial step before it starts. Its button closes it and hands the step to the
	/// callback given at opening.
	/// </summary>
	public class TutorialInfoWindow : PopupWindowSceneController
	{
		private const string WINDOW_SCENE_NAME = "TutorialInfo";

		private const string PARAM_TUTORIAL_STEP		= "__tutorial_step__";
		private const string PARAM_FINISH_CALLBACK		= "__tutorial_finish_callback__";

		/// <summary>
		/// One page per step, in the order of TutorialManager.GameTutorial; only the opened step's
		/// page is shown.
		/// </summary>
		public GameObject[] StepPages;

		private TutorialManager.GameTutorial step;
		private Action<TutorialManager.GameTutorial> finishCallback;

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			step = (TutorialManager.GameTutorial)parameters[PARAM_TUTORIAL_STEP];
			finishCallback = (Action<TutorialManager.GameTutorial>)parameters[PARAM_FINISH_CALLBACK];

			for (int i = 0; i < StepPages.Length; i++)
			{
				NGUITools.SetActive(StepPages[i], i == (int)step);
			}

			base.SetupDialog(parameters, onSetupDone);
		}

		/// <summary>
		/// window button callback
		/// </summary>
		public void OnConfirmButton()
		{
			WindowManager.Instance.PopDialog();

			if (finishCallback != null)
			{
				finishCallback(step);
			}
		}

		public static void OpenWindow(TutorialManager.GameTutorial pStep, Action<TutorialManager.GameTutorial> pOnFinish)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_TUTORIAL_STEP] = pStep;
			parameters[PARAM_FINISH_CALLBACK] = pOnFinish;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
	}
}
