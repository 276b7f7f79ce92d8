using System;
using System.Collections.Generic;

using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// An army camp's hiring window, opened from the camp's menu with the camp's id and level.
	/// </summary>
	public class HireUnitSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "HireUnit";

		private const string PARAM_BUILDING_ID		= "__building_id__";
		private const string PARAM_BUILDING_LEVEL	= "__building_level__";

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}

		public static void OpenWindow(int pBuildingID, int pLevel)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_BUILDING_ID] = pBuildingID;
			parameters[PARAM_BUILDING_LEVEL] = pLevel;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
	}
}
