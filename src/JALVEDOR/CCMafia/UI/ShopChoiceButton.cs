/*
 * Raises its callback with its configured shop category when clicked; does nothing while no
 * callback is set.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
	public class ShopChoiceButton : MonoBehaviour
	{
		public delegate void ClickCallback(ShopSection.ShopCatagoryType type);
		
		public ClickCallback callback;
		public ShopSection.ShopCatagoryType ButtonType;

		private void OnClick()
		{
			if (callback != null) {
				callback(ButtonType);
			}
		}
	}
}
