using UnityEngine;

using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// One building a town hall level allows, with how many of it.
	/// </summary>
	public class AvailableBuildingItem : MonoBehaviour
	{
		public UISprite Icon;
		public UILabel CountLabel;

		public void SetData(int pBuildingID, int pAmount)
		{
			BaseBuildingData buildingData = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingID);

			Icon.spriteName = buildingData.IconShop;
			Icon.MakePixelPerfect();
			CountLabel.text = TextHelper.GetFormatedText(1849, pAmount);
		}
	}
}
