/*
 * Fight club main window. OpenWindow posts the racing info request and pushes the scene. On Start
 * the section subscribes to the FightClubData container and redraws on every change: counters and
 * timers, the opponent grid keyed by list index, and a fixed pool of report rows. Selecting an
 * opponent keeps at most one user Id in pSelectedList and enables the challenge button.
 * OnChallenge sends that Id if battle chances remain and shows a message otherwise. Once data has
 * arrived, Update counts both timers down once per second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.GameContext;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.UI
{
	public class FightClubSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "FightClub";
		private const int MAXIMUM_BATTLE_CHANCES_REACHED_TEXT_ID = 60320;
		private const int NO_BATTLE_CHANCES_LEFT_ID = 60321;
		private const string REQUEST_RACING_INFO_COMMAND = "JALVEDOR.NC.Context.FightClubContext.REQUEST_RACING_INFO";
		private const string REQUEST_RACING_BATTLE_COMMAND = "JALVEDOR.NC.Context.FightClubContext.REQUEST_RACING_BATTLE";
		//containner
		DataContainer <FightClubData>fightClubDataContainer;
		//list
		public FightClubReport[] ReportItemList;
		
		/// <summary>
		/// Stays false until the first UpdateUI call, so Update does nothing before data arrives.
		/// </summary>
		bool NeedToUpdateUI=false;
		//label
		public UILabel labelBattleChances;
		public UILabel labelRacingRewardTime;
		public UILabel labelHonorPoint;
		public UILabel labelRankingId;
		public UILabel labelRacingRefreshTime;
		public UILabel labelRewardValue;//!<奖励总价值
		
		/// <summary>
		/// Local countdowns that are copied from the data on each change and decremented by the
		/// per-second tick.
		/// </summary>
		int RacingRefreshTime = 0;//!<距离下一次刷新时间
		int RacingRewardTime = 0;//!<距离下一次领取时间
		
		public GameObject pObjectPrefab;
		public UIGrid gridPanel;
		
		float SecondUpdate = 0;
		
		/// <summary>
		/// Holds the UserId of the selected opponent. SetItemSelected clears the list first, so it
		/// never has more than one entry.
		/// </summary>
		List<long> pSelectedList = new List<long>();
		
		public UIButton ChallengeButton;
		
		/// <summary>
		/// Maps each list index to its FightClubItem, which is reused across data changes.
		/// </summary>
		Hashtable hashtableObject;
		
		public override void SetupDialog(Dictionary<string, object> pParameters, System.Action pOnSetupDone)
		{
			base.SetupDialog(pParameters, pOnSetupDone);
		}
		
		public static void OpenWindow()
		{
			NotificationCenter.Instance.Notify(REQUEST_RACING_INFO_COMMAND);
			Dictionary<string, object> Params = new Dictionary<string, object>();
			
			JALVEDOR.UI.WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), Params);
		}
		
		// Use this for initialization
		void Start () {
			hashtableObject = new Hashtable();
			
			// The challenge button stays disabled until an opponent is selected.
			ChallengeButton.isEnabled = false;
			ChallengeButton.UpdateColor(false ,true);
			
			fightClubDataContainer = DataCenter.Instance.GetData<FightClubData>("JALVEDOR.SharedData.FightClubData");
			fightClubDataContainer.OnDataChanged += OnFightClubDataGetChanged;
			
			// Data can still be null here; in that case the OnDataChanged subscription above
			// handles the data when it arrives.
			if(fightClubDataContainer.Data !=null)
			{
				OnFightClubDataGetChanged(fightClubDataContainer.Data);
			}
		}
		
		void OnDestroy()
		{
			hashtableObject.Clear();
			fightClubDataContainer.OnDataChanged -= OnFightClubDataGetChanged;
		}
		
		void OnFightClubDataGetChanged(FightClubData pData)
		{
			UpdateUI(pData);
			UpdateHeroData(pData);
			UpdateReportData(pData);
			
		}
		
		private void UpdateReportData(FightClubData pData)
		{
			List<RacingReportEntity> pList = pData.GetRacingReportList();
			
			// Rows past the report count are hidden and unhooked, so 2 reports with 5 rows hide
			// rows 2 to 4. Reports beyond the number of rows are dropped by
			// InstantiateReportObject.
			for(int i = pList.Count ; i< ReportItemList.Length;i++)
			{
				NGUITools.SetActive(ReportItemList[i].gameObject ,false);
				ReportItemList[i].ButtonClickCallback = null;
			}
			
			for(int i = 0 ; i< pList.Count; i++)
			{
				InstantiateReportObject(pList[i] ,i);
			}
		}
		
		void ReportButtonGetClick(uint pId)
		{
			RacingReportEntity Entity = fightClubDataContainer.Data.GetReportEntity(pId);
			if(Entity == null)
			{
				return ;
			}
            // The section closes before the result popup opens, and leaving that popup reopens the
            // section.
            JALVEDOR.UI.WindowManager.Instance.PopDialog();
			
			FightClubBattleResult.OpenWindow(Entity.RankChange,Entity.Type);
		}
		
		private void InstantiateReportObject(RacingReportEntity pEntity ,int pIndex)
		{
			if(pIndex >= ReportItemList.Length)
			{
				return;
			}
			
			NGUITools.SetActive(ReportItemList[pIndex].gameObject,true);
			ReportItemList[pIndex].InitData(pEntity);
			ReportItemList[pIndex].ButtonClickCallback = ReportButtonGetClick;
		}
		
		
		
		
		private void UpdateHeroData(FightClubData pData)
		{
			List<RacingEnemyEntity> pList = pData.GetRacingEnemyList();

			// Items are keyed by list index and refreshed in place; none are removed here.
			for(int i = 0 ; i < pList.Count ; i++)
			{
				InstantiateObject(pList[i] ,i);
			}
			gridPanel.Reposition();
		}
		
		
		//0 = no select 
		//1 = select
		private void SetItemSelected(int pId ,bool pSelected)
		{
			pSelectedList.Clear();
			for(int i = 0 ; i < hashtableObject.Count ; i++)
			{
				FightClubItem tObject = hashtableObject[i] as FightClubItem;
				
				if(tObject == null)
				{
					continue;
				}
				
				if(i != pId)
				{
					tObject.SetSelected(false);
				}
				else
				{
					if(pSelected)
					{
						pSelectedList.Add(tObject.Data.UserId);
					}
				}
			}
			bool Enabled = (pSelectedList.Count == 0)?false:true;
			ChallengeButton.isEnabled = Enabled;
			ChallengeButton.UpdateColor(Enabled ,true);
		}
		
		
		private void InstantiateObject(RacingEnemyEntity pEntity ,int pIndex)
		{
			if(pObjectPrefab == null)
			{
				return ;
			}
			
			// An existing item keeps its current click handler; only new items get SetItemSelected
			// hooked.
			if(hashtableObject.Contains(pIndex))
			{
				FightClubItem tFightClubItem = hashtableObject[pIndex] as FightClubItem;
				tFightClubItem.InitData(pEntity,pIndex);
			}
			else
			{
				GameObject tObject = Object.Instantiate(pObjectPrefab) as GameObject;
				tObject.transform.parent = gridPanel.transform;
				tObject.transform.localPosition = Vector3.zero;
				tObject.transform.localScale = Vector3.one;
				tObject.name = "item"+pIndex.ToString();
				
				
				FightClubItem tFightClubItem = tObject.GetComponent<FightClubItem>();
				if(tFightClubItem != null)
				{
					tFightClubItem.InitData(pEntity,pIndex);
					tFightClubItem.ItemGetClick = SetItemSelected;
					hashtableObject[pIndex] = tFightClubItem;
				}
			}
		}
		
		void Update()
		{
			if(!NeedToUpdateUI)
			{
				return ;
			}
			
			// Accumulates frame time and ticks once per full second, then resets to zero and drops
			// the leftover fraction; 1.02 s runs one tick and restarts at 0.
			SecondUpdate += Time.deltaTime;
			if(SecondUpdate >= 1f)
			{
				SecondUpdate = 0f;
				UpdateUIPerSecond();
			}
		}
		void UpdateUIPerSecond()
		{
			UpdateUIRefreshTime();
			UpdateUIRewardTime();
		}
		
		void UpdateUIRefreshTime()
		{
			if(fightClubDataContainer.Data.RacingRefreshTime <= 0)
			{
				return;
			}
			// Decrements the copy made in UpdateUI and leaves the data's own value unchanged.
			RacingRefreshTime--;
			labelRacingRefreshTime.text = GetFormatTimeString(RacingRefreshTime);
		}
		
		string GetFormatTimeString(int pTime)
		{
			return TextHelper.FormateTimeTrim(pTime,3);
		}
		
		void UpdateUIRewardTime()
		{
			if(fightClubDataContainer.Data.RacingRewardTime <= 0)
			{
				return;
			}
			
			RacingRewardTime--;
			
			labelRacingRewardTime.text = GetFormatTimeString(RacingRewardTime);
		}
		
		string FormateDateTime(int time)
		{
			return time.ToString();
		}
		
		
		private void UpdateUI(FightClubData pData)
		{
			labelBattleChances.text = pData.BattleChances.ToString();
			labelHonorPoint.text = pData.HonorPoint.ToString();
			labelRankingId.text = pData.RankingId.ToString();
			
			// Both timers are read from the container rather than from pData and are cast to int.
			RacingRefreshTime = (int)fightClubDataContainer.Data.RacingRefreshTime;
			RacingRewardTime = (int)fightClubDataContainer.Data.RacingRewardTime;
			
			labelRacingRewardTime.text = string.Empty;
			labelRacingRefreshTime.text = string.Empty;

			labelRacingRewardTime.text = GetFormatTimeString(RacingRewardTime);
			labelRacingRefreshTime.text = GetFormatTimeString(RacingRefreshTime);
			
			// When the refresh time is zero, the timer text is replaced with the maximum chances
			// message.
			if(RacingRefreshTime == 0)
			{
				labelRacingRefreshTime.text = TextHelper.GetText(MAXIMUM_BATTLE_CHANCES_REACHED_TEXT_ID);
			}
			
			labelRewardValue.text = pData.RewardValue.ToString();
			
			// Starts the per-second countdown in Update.
			NeedToUpdateUI = true;
		}
		
		public void OnChallenge()
		{
			if(pSelectedList.Count != 0)
			{
				// Only the first selected Id is sent. With no chances left, the no-chances text is
				// pushed to OverScreenText instead, and with nothing selected, nothing happens.
				if (fightClubDataContainer.Data.BattleChances > 0)
				{
					long UserId = pSelectedList[0];
					NotificationCenter.Instance.Notify<long>(REQUEST_RACING_BATTLE_COMMAND ,UserId);
				}
				else
				{
					string NoBattle = TextHelper.GetText(NO_BATTLE_CHANCES_LEFT_ID);
					
					OverScreenText.Push(NoBattle);
				}
			}
		}
		
		public void OnBuyBattleChances()
		{
		}
		
	}
}
