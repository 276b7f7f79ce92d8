using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Base of the windows that slide in from a side of the screen. The opener names the side with
	/// PARAM_SLIDE_START; showing and hiding finish at once.
	/// </summary>
	public class SlidingWindowSceneController : AnimatedWindowSceneController
	{
		public const string PARAM_SLIDE_START = "__param_slide_start__";

		public enum SlidePosition
		{
			Left
		}
	}
}
