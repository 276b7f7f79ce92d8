/*
 * Report row: InitData keeps the report Id and shows its text, and the button passes that Id to
 * ButtonClickCallback, which is cleared on destroy.
 */
using UnityEngine;
using System;
using JALVEDOR.CCMafia.SharedData;
namespace JALVEDOR.CCMafia.UI
{
	public class FightClubReport : MonoBehaviour 
	{
		public Action<uint> ButtonClickCallback;
		uint ReportId;
		public UILabel labelContext;
		
		public void InitData(RacingReportEntity pData)
		{
			ReportId = pData.ReportId; 
			labelContext.text = pData.txtContent;
		}
		
		void OnDestroy()
		{
			ButtonClickCallback =null;
		}
		
		public void ButtonGetClick()
		{
			if(ButtonClickCallback != null)
			{
				ButtonClickCallback(ReportId);
			}
		}
	}
}
