using UnityEngine;

using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// One soldier type in the training center's list: its icon and level, greyed while not yet
	/// available. Clicking it opens the soldier's upgrade window.
	/// </summary>
	public class UpgradeUnitItem : MonoBehaviour
	{
		public UISprite Icon;
		public UILabel StarLabel;
		/// <summary>
		/// Arrows to the neighbouring items; the section turns them on or off by the item's place.
		/// </summary>
		public UISprite ArrowSprite;
		public UISprite ArrowSprite2;

		/// <summary>
		/// Set by the section before the first SetData.
		/// </summary>
		public int soldierID;

		/// <summary>
		/// One-based, as UnitInfoSection takes it; 0 while the soldier is not available.
		/// </summary>
		int level;

		public void SetData(TrainingCenterSharedData pData)
		{
			// The shared data gives a zero-based level.
			int levelIndex = pData.GetLevelForSoldier(soldierID);
			bool isAvailable = pData.IsSoldierAvailable(soldierID);
			level = isAvailable ? levelIndex + 1 : 0;

			Icon.spriteName = GameData.Instance.SoldierData.GetSoldierLevelData(soldierID, levelIndex).Icon_s;
			Icon.IsGrayscaled = !isAvailable;
			StarLabel.text = isAvailable ? level.ToString() : string.Empty;
		}

		void OnClick()
		{
			UnitInfoSection.OpenUpgradeWindow(soldierID, level);
		}
	}
}
