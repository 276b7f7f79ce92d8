/*
 * Shows the battle report mail list. SetupDialog subscribes to BattleReportData changes and to a
 * finished-viewing notification, then requests page 0. Each data change adds a row for every mail
 * without one, found by a child name derived from its AutoId. Clicking a row moves a shared view
 * button beside it and records that row as the selection, which the view and attack buttons use.
 * Viewing a result hides this window, loads BattleHud additively and requests the mail, and the
 * finished-viewing notification shows the window again.
 */
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Table Windows, 
	/// BattleReport getData from MSG_RESP_EMAILINHEAD.
	/// </summary>
	public class ReportsSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "BattleReport";
		
		public GameObject gameObjectReportItemPrefab;
		
		public UIGrid pUIGrid;
		
		private DataContainer<BattleReportData> battleReportDataContainer;
		
		public GameObject gameObjectViewButton;
		
		private BattleReportItem pBattleReportItemSelected;

		/// <summary>
		/// Row names use this value minus the mail AutoId, so AutoId 42 gives BattleReport9958.
		/// Lookups use the same formula, which keeps each mail to one row.
		/// </summary>
		private int pReportItemMaxCount = 10000;

		public static void OpenWindow()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}

		public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			battleReportDataContainer = DataCenter.Instance.GetData<BattleReportData>(BattleReportData.BATTLEREPORT_DATA_ID);
			battleReportDataContainer.OnDataChanged += OnBattleReportDataGetChanged;

			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_FINISHED_VIEWING_RESULTS", new NotifyDelegate(OnFinishViewingBattleNotification));

			// Asks for page 0; rows appear when BattleReportData raises OnDataChanged.
			OnRequestEmailInformation(0);
			
			SetTitle();
			
			base.SetupDialog(parameters, onSetupDone);
		}

		// Update battle report dictionary.
		private void OnBattleReportDataGetChanged(BattleReportData pBattleReportData)
		{
			// get Email information from BattleReportData.
			Dictionary<int, MSG_RESP_EMAILINFO_TEMP> pEmailInfoMap = pBattleReportData.GetCurrentPageEmailInfoMap();

			// Every change adds a row for each mail not listed yet; rows already in the grid stay.
			ArrayList pEMailKeyList = new ArrayList(pEmailInfoMap.Keys);

			for (int i = 0; i < pEMailKeyList.Count; ++i)
			{
				int pEmailKey = (int) pEMailKeyList[i];
				// Skips mails whose row name is already a child of the grid, so repeated changes
				// only add rows for new mails.
				if (pEmailInfoMap.ContainsKey(pEmailKey) && pUIGrid.transform.Find(WINDOW_SCENE_NAME + (pReportItemMaxCount - pEmailKey)) == null)
				{
					MSG_RESP_EMAILINFO_TEMP pCurMsg = pEmailInfoMap[pEmailKey];
					InstantiateMailItem(pCurMsg, 
					                    pBattleReportData.GetWinFlag(pCurMsg.WinFlag),
					                    pBattleReportData.FormateTimeTrim(pCurMsg.DateTime, 1)
					                    );
				}
			}
			
			UIGridResetPosition();
		}

		// Instantiate battle report item.
		private void InstantiateMailItem(MSG_RESP_EMAILINFO_TEMP pEmailInfo, ReportWinFlag pReportWinFlag, String strTime)
		{
			BattleReportItem pItem = NGUITools.AddChild(pUIGrid.gameObject, gameObjectReportItemPrefab).GetComponent<BattleReportItem>();
			pItem.name = WINDOW_SCENE_NAME + (pReportItemMaxCount - pEmailInfo.AutoId).ToString();
			// The row reports both its own clicks and its result button to OnDelegateReport.
			pItem.pDelegateItemGetClick += OnDelegateReport; 
			
			pItem.InitReportData(pEmailInfo, pReportWinFlag, strTime);
		}
		
		// OnClick battele report item.
		private void OnDelegateReport(BattleReportItem pBattleReportItem, ReportUIClickType pReportUIClickType)
		{
			// ShowButton moves the shared view button to the clicked row's height, keeping its x
			// and setting z to 0, and makes that row the selection. A different row that was
			// selected before is reset, so its next click shows the button again.
			if(pReportUIClickType == ReportUIClickType.ShowButton)
			{
				// Show view button.
				gameObjectViewButton.SetActive(true);

				Vector3 pItemPos = gameObjectViewButton.transform.localPosition;
				gameObjectViewButton.transform.localPosition = new Vector3(pItemPos.x, pBattleReportItem.transform.localPosition.y, 0);

				// Record select item.
				if (pBattleReportItemSelected == null)
				{
					pBattleReportItemSelected = pBattleReportItem;
				}
				else
				{
					// Reset last time select item.
					if (pBattleReportItemSelected.GetEmailID() != pBattleReportItem.GetEmailID())
					{
						pBattleReportItemSelected.ResetSelected();
					}

					pBattleReportItemSelected = pBattleReportItem;
				}
			}
			else if(pReportUIClickType == ReportUIClickType.UnShowButton)
			{
				// UnShowButton hides the button but keeps the selected row.
				gameObjectViewButton.SetActive(false);
			}
			else if(pReportUIClickType == ReportUIClickType.ViewBattleResult)
			{
				// Request EmailInformation ,if ok, call RequestReadingEmailInformation. and then data process do DataChange notification.
				RequestReadingEmailInformation(pBattleReportItem.GetEmailID());
			}
			
			else if(pReportUIClickType == ReportUIClickType.ViewBattleVideo)
			{
			}
		}
		
		private void UIGridResetPosition()
		{
			pUIGrid.Reposition();
		}
		
		private void OnRequestEmailInformation(int nPageId)
		{
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_EMAILINFO", nPageId);
		}
		
		// Finish to see battle result(back from battle hud)
		private void OnFinishViewingBattleNotification()
		{
			// Brings back the window root that RequestReadingEmailInformation hid.
			NGUITools.SetActive(animatedRoot, true);
		}

		private static void OnWindowRestored()
		{
			OpenWindow();
		}

		// View User ViewPlayerBase
		public void OnButtonViewUserGetClick()
		{
            // Uses the row selected by an earlier ShowButton click. The restore callback is
            // registered before leaving so the report list can be reopened.
            NotificationCenter.Instance.Notify<System.Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnWindowRestored);
			NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", pBattleReportItemSelected.GetUserID());
		}
		
		private void RequestReadingEmailInformation(int pID)
		{
			// Hides this window, loads the BattleHud scene additively, then requests the mail; the
			// finished-viewing notification shows the window again.
			NGUITools.SetActive(animatedRoot, false);
			Application.LoadLevelAdditive("BattleHud");
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_READEMAIL", pID);
		}
        
		public void OnButtonAttackUserGetClick()
		{
            NotificationCenter.Instance.Notify<System.Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnWindowRestored);
			NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE", pBattleReportItemSelected.GetUserID());
		}
		
		private void OnDestroy()
		{
			// Removes the data handler and the notification listener that SetupDialog added.
			battleReportDataContainer.OnDataChanged -= OnBattleReportDataGetChanged;

			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_FINISHED_VIEWING_RESULTS", new NotifyDelegate(OnFinishViewingBattleNotification));
		}
	}
}
