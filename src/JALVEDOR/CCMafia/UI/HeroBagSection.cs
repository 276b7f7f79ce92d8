using System;
using System.Collections.Generic;

using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// The hero altar's window, opened from the altar's menu with the altar's level.
	/// </summary>
	public class HeroBagSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "HeroBag";

		private const string PARAM_BUILDING_LEVEL = "__building_level__";

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}

		public static void OpenWindow(int pLevel)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_BUILDING_LEVEL] = pLevel;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
	}
}
