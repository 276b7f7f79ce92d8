using System;
using System.Collections.Generic;

using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// A hero base's defence window, opened from the base's menu with the base's id.
	/// </summary>
	public class HeroBaseDefenceSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "HeroBaseDefence";

		private const string PARAM_BUILDING_ID = "__building_id__";

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}

		public static void OpenWindow(int pBuildingID)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_BUILDING_ID] = pBuildingID;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
	}
}
