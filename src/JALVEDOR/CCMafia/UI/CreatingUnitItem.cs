using UnityEngine;

using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// One soldier type in a camp's training queue, in its hiring window: its icon and the number
	/// waiting. Clicking it cancels one of them.
	/// </summary>
	public class CreatingUnitItem : MonoBehaviour
	{
		public UISprite Icon;
		public UILabel CountLabel;

		int soldierID;
		int armyCampID;

		/// <summary>
		/// pLevel is zero-based, as the training center's shared data gives it.
		/// </summary>
		public void SetData(ArmyCampSharedData.SoldierCreating pSoldier, int pLevel, int pArmyCampID)
		{
			soldierID = pSoldier.SoldierId;
			armyCampID = pArmyCampID;

			Icon.spriteName = GameData.Instance.SoldierData.GetSoldierLevelData(soldierID, pLevel).Icon_s;
			CountLabel.text = TextHelper.GetFormatedText(1849, pSoldier.Quantity);
		}

		void OnClick()
		{
			NotificationCenter.Instance.Notify<int, int>(ArmyCampManagerNotification.ARMY_CAMP_CANCEL_SOLDIER, armyCampID, soldierID);
		}
	}
}
