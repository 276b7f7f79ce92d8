/*
 * Shared popup frame that sets the title text and, on the close button, posts a popup exit
 * notification before popping the top dialog.
 */
using UnityEngine;

using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.UI
{
	public class PromptBackWindow : MonoBehaviour {

		public UILabel			TitleLabel;

		public void SetTitle(string pTitle)
		{
			TitleLabel.text = pTitle;
		}
		
		public void OnCloseButton()
		{
			NotificationCenter.Instance.Notify (UIManagerNotification.POPUP_EXIT);

			WindowManager.Instance.PopDialog();
		}
	}
}
