using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Base of the popups and sections. They show and hide at once, as the animated base does.
	/// </summary>
	public class PopupWindowSceneController : AnimatedWindowSceneController
	{
	}
}
