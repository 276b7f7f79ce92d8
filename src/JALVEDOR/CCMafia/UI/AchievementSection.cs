using System.Collections.Generic;

using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// The achievements window; it takes no parameters.
	/// </summary>
	public class AchievementSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "Achievement";

		public static void OpenWindow()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
	}
}
