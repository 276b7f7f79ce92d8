using UnityEngine;

using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// One soldier type the camp can train, in its hiring window: its icon and mana price. Clicking
	/// it trains one, or asks to pay the mana lacking in gems.
	/// </summary>
	public class HireUnitItem : MonoBehaviour
	{
		public UISprite Icon;
		public UILabel CostLabel;

		int soldierID;
		int armyCampID;
		int cost;

		/// <summary>
		/// pLevel is zero-based, as the training center's shared data gives it.
		/// </summary>
		public void SetData(int pSoldierID, int pLevel, int pArmyCampID)
		{
			soldierID = pSoldierID;
			armyCampID = pArmyCampID;

			SoldierLevelData dataLevel = GameData.Instance.SoldierData.GetSoldierLevelData(pSoldierID, pLevel);
			cost = dataLevel.BuildCrystal;

			Icon.spriteName = dataLevel.Icon_s;
			CostLabel.text = cost.ToString("N0");
			// Two-digit name sorts items by soldier id in a grid, e.g. id 7 becomes "07".
			name = soldierID.ToString("D2");
		}

		void OnClick()
		{
			int mana = UIUtil.getPlayerMana();
			if (mana >= cost)
			{
				NotificationCenter.Instance.Notify<int, int>(ArmyCampManagerNotification.ARMY_CAMP_CREATE_SOLDIER, armyCampID, soldierID);
			}
			else
			{
				CostPromptPopup.OpenHireWithGemsWindow(armyCampID, soldierID, cost - mana);
			}
		}
	}
}
