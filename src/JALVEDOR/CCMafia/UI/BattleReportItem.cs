/*
 * Displays one battle report as a list row. InitReportData stores the mail record, win flag and
 * time text and fills the labels and stars at once. A click on the row flips a selected flag and
 * reports ShowButton or UnShowButton through pDelegateItemGetClick, and the result button reports
 * ViewBattleResult. The owner listens on that delegate and calls ResetSelected when another row
 * takes the selection.
 */
using System;
using System.Text;
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.UI
{
    public class BattleReportItem : MonoBehaviour
	{
		private MSG_RESP_EMAILINFO_TEMP Data;
		
		private ReportWinFlag DataWinFlag;
		
		private string strBattleTime;
		
		public GameObject gameObjectWinnerLabel;
		public GameObject gameObjectLoserLabel;
		public GameObject[] gameObjectWinnerStar;
		
		public UILabel labelDestroyBuildingPer;
		public UILabel labelName;
		public UILabel labelMoney;
		public UILabel labelMana;
		public UILabel labelTime;
		
		private bool bClicked;
		
		public delegate void DelegateBattleItemGetClick(BattleReportItem pBattleReportItem, ReportUIClickType pReportUIClickType);
		public DelegateBattleItemGetClick pDelegateItemGetClick;

        /// <summary>
        /// Gives the row a zero win flag and an empty time string so it has defined state before
        /// InitReportData runs.
        /// </summary>
        void Awake()
		{
			DataWinFlag          = new ReportWinFlag(0, 0);
			strBattleTime        = String.Empty;
			bClicked             = false;
			Data.Init();
		}
		
		// get player IDentify.
		public Int64 GetUserID()
		{
			return Data.SrcUserId;
		}
		
		public Int32 GetEmailID()
		{
			return Data.AutoId;
		}
		
		/// <summary>
		/// Clears the flag without notifying anyone, so the next click on this row sends ShowButton
		/// again.
		/// </summary>
		public void ResetSelected()
		{
			bClicked = false;
		}
		
		public void InitReportData(MSG_RESP_EMAILINFO_TEMP pData, ReportWinFlag pReportWinFlag, String pStringTime)
		{
			Data           = pData;
			DataWinFlag    = pReportWinFlag;
			strBattleTime  = pStringTime;
			
			UpdateUI();
		}
		
		// OnClick battele report item.
		private void OnClick()
		{
			// Each click alternates the flag, so the first click sends ShowButton and the second
			// sends UnShowButton.
			bClicked = !bClicked;
			
			ReportUIClickType pClickType = bClicked ? ReportUIClickType.ShowButton : ReportUIClickType.UnShowButton;
			if(pDelegateItemGetClick != null) { pDelegateItemGetClick(this, pClickType); }
		}
		
		private void UpdateUI()
		{
			labelDestroyBuildingPer.text = TextHelper.AddPercentSign(DataWinFlag.DestroyBuildingPer);
			labelTime.text = TextHelper.GetFormatedText(1513, strBattleTime);
			// Only the first Text.GetCStringSize(Data.Name) bytes of the name array are decoded as
			// UTF-8.
			labelName.text = System.Text.Encoding.UTF8.GetString(Data.Name, 0, Text.GetCStringSize(Data.Name));
			// Money and crystal are shown negated, so a stored -500 displays as 500.
			labelMoney.text = (-Data.Money).ToString();
			labelMana.text = (-Data.Crystal).ToString();

			// A positive Star count shows the loser label and lights stars 1 to Star, at most
			// three; with Star 2, stars 0 and 1 are on and star 2 is off. Zero or less shows the
			// winner label with no stars.
			if (DataWinFlag.Star > 0)
			{
				gameObjectLoserLabel.SetActive(true);
				gameObjectWinnerLabel.SetActive(false);

				for(int i = 0; i < 3; ++i)
				{
					if(DataWinFlag.Star < i+1)
					{
						gameObjectWinnerStar[i].SetActive(false);
					}
					else
					{
						gameObjectWinnerStar[i].SetActive(true);
					}
				}
			}
			else
			{
				gameObjectLoserLabel.SetActive(false);
				gameObjectWinnerLabel.SetActive(true);

				for(int i = 0; i < 3; ++i)
				{
					gameObjectWinnerStar[i].SetActive(false);
				}
			}
		}
		
		// UnUse.
		public void ButtonViewBattleVideoGetClick()
		{
		}
		
		public void ButtonShowBattleResultGetClick()
		{
			ReportUIClickType pClickType = ReportUIClickType.ViewBattleResult;
			if(pDelegateItemGetClick != null) { pDelegateItemGetClick(this, pClickType); }
		}
	}
}
