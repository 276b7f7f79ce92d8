/*
 * Drives a paged leaderboard window with three tabs: individual ranking, fight club and guild.
 * OpenWindow packs the starting tab and page into the parameters that SetupDialog reads. Pages are
 * requested by notification, and the reply arrives through the ranking container's OnDataChanged,
 * which fills the matching grid with rows reused by index. Before leaving for another player's
 * base, the tab and page are kept in static fields and OnWindowRestored is handed to the game
 * scene so the window can reopen where it was. A mission data subscription keeps the total star
 * label current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.UI;

using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Commands;
using JALVEDOR.NC;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.UI
{
	public class RankingSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "Ranking";

		private const string INITIAL_PAGE_KEY = "INITIAL_PAGE_KEY";
		/// <summary>
		/// A page of -1 means no specific page, so SetupDialog asks for the current page instead of
		/// a numbered one.
		/// </summary>
		public const int DEFAULT_INITIAL_PAGE = -1;

		private const string INITIAL_TAB_KEY = "INITIAL_TAB_KEY";
		public const RankingDataType DEFAULT_INITIAL_TAB = RankingDataType.Ranking;

		private DataContainer<RankingData> rankingDataContainer;
		private DataContainer<MissionSharedData> missionDataContainer;
		private DataContainer<PlayerData> playerDataContainer;

		/// <summary>
		/// One-based page number as shown in labelPage; StoreCurrentState saves it.
		/// </summary>
		private int currentPage = DEFAULT_INITIAL_PAGE;

		/// <summary>
		/// Set in SetupDialog and cleared in OnDestroy, so it is non-null only while a window is
		/// set up.
		/// </summary>
		public static RankingSection Instance;

		public GameObject gameObjectRankingItemPrefab;
		/// <summary>
		/// Row pools per tab, indexed by position on the page; only the first nDataLen rows of the
		/// latest page stay active.
		/// </summary>
		private List<RankingItem> RankingItemList;
		private List<RankingItem> ArenaItemList;
		private List<RankingItem> GuildItemList;

		public UIScrollView RankingScrollPanel;
		public UIGrid       pUIGridRanking;
		public UIGrid       pUIGridArena;
		public UIGrid       pUIGridGuild;

		// Personal Rank Info UI.
		public UILabel NameLabel;  // Player name
		public UILabel labelPage;	// Page number

		// Left column.
		public UILabel labelPlayerEctypeStar; 	// Player EctypeStar
		
		// Right column.
		public UILabel labelPlayerRankingID;	// Player Ranking ID
		public UILabel labelPlayerBattlePower;  // Player Battle Power

        public GameObject gameObjectRankingButton;
        public GameObject objectFightClubButton;

        public GameObject objectPersonalRank;

        [SerializeField]
        private UIToggleEx individualTabToggle;
        [SerializeField]
        private UIToggleEx fightClubTabToggle;
        [SerializeField]
        private UIToggleEx guildCoinsTabToggle;
        [SerializeField]
        private UIToggleEx guildRepTabToggle;

        private RankingDataType dataType;

		public static void OpenWindow(RankingDataType pInitialTab = DEFAULT_INITIAL_TAB, int pInitialPage = DEFAULT_INITIAL_PAGE)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add(INITIAL_TAB_KEY, pInitialTab);
			parameters.Add(INITIAL_PAGE_KEY, pInitialPage);
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		
		/// <summary>
		/// Both parameter keys are read with direct casts, so callers must supply them as
		/// OpenWindow does. The tab is read before SetSelectedTab and ResetUI because both depend
		/// on dataType, and the pools are created before any data handler is attached.
		/// </summary>
		public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			Instance = this;
			
			playerDataContainer = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID);
			
			RankingItemList     = new List<RankingItem>();
			ArenaItemList       = new List<RankingItem>();
			GuildItemList       = new List<RankingItem>();

			dataType = (RankingDataType)parameters[INITIAL_TAB_KEY];
			SetSelectedTab();
			
			ResetUI();

			rankingDataContainer = DataCenter.Instance.GetData<RankingData>(RankingData.RANKING_DATA_ID);
			rankingDataContainer.OnDataChanged += OnRankingDataGetChanged;

			missionDataContainer = DataCenter.Instance.GetData<MissionSharedData>(MissionSharedData.SHARED_DATA);
			missionDataContainer.OnDataChanged += OnMissionDataGetChanged;
			// Called once directly so the star label is filled now rather than on the next mission
			// change.
			OnMissionDataGetChanged(missionDataContainer.Data);

			// Any page other than -1 is sent as a string through the numbered request; -1 asks for
			// the current page.
			int pPage = (int)parameters[INITIAL_PAGE_KEY];
			if (pPage == DEFAULT_INITIAL_PAGE) 
			{
				RequestRankingData(RankingDataPageType.Current, dataType);
			} 
			else 
			{
				NotificationCenter.Instance.Notify<string, RankingDataType>("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO_NUMBER", pPage.ToString(), dataType);
			}

			NameLabel.text = PlayerManager.Instance.PlayerName;
			
			SetTitle();
			
			// The base setup runs last, after subscriptions and requests are in place, and
			// receives onSetupDone.
			base.SetupDialog(parameters, onSetupDone);
		}
		
		/// <summary>
		/// Checks exactly one of the individual, fight club and guild reputation toggles, the one
		/// that matches dataType.
		/// </summary>
		private void SetSelectedTab()
		{
			bool bRankingEnabled = dataType == RankingDataType.Ranking;
			bool bFightClubEnabled = dataType == RankingDataType.Arena;
			bool bGuildRepEnabled = dataType == RankingDataType.Guild;
			individualTabToggle.SetChecked(bRankingEnabled);
			fightClubTabToggle.SetChecked(bFightClubEnabled);
			guildRepTabToggle.SetChecked(bGuildRepEnabled);
		}

		private void OnRankingDataGetChanged(RankingData pRankingData)
		{
			// The fight club button is only switched on here, once the data reports the building
			// available; this handler never hides it.
			if(!objectFightClubButton.activeSelf && pRankingData.IsFightClubBuildingAvailable)
			{
				NGUITools.SetActive(objectFightClubButton, true);
			}

			// Any type other than Ranking is drawn as arena rows; guild rows go to the guild grid.
			if(pRankingData.DataType == RankingDataType.Ranking)
			{
				UpdateRankingData(pRankingData);
			}
			else
			{
				UpdateArenaData(pRankingData);
			}
		}
		
		private void OnMissionDataGetChanged(MissionSharedData pMissionSharedData)
		{
			// Sums GetStarCount over every passed mission; with null data the label shows 0.
			// Passed missions with 3, 2 and 1 stars give 6.
			int pAllStar = 0;
			
			if (pMissionSharedData != null)
			{
				ICollection<int> pMissionIDlist = pMissionSharedData.GetPassedMissions();
				
				int[] pMissionIDs = new int[pMissionIDlist.Count];
				pMissionIDlist.CopyTo(pMissionIDs, 0);
				
				for (int i = 0; i < pMissionIDs.Length; i++)
				{
					int mid = pMissionIDs[i];
					pAllStar +=  pMissionSharedData.GetStarCount(mid);
				}
			}
			
			labelPlayerEctypeStar.text = pAllStar.ToString();
		}
		
		private void UpdateRankingData(RankingData pRankingData)
		{
			// nCurPage is zero-based, so nCurPage 2 displays as page 3 of nSumPage.
			currentPage = pRankingData.nCurPage+1;
			labelPage.text = TextHelper.GetDividedText(currentPage, pRankingData.nSumPage);

			for (int i = 0; i < pRankingData.nDataLen; ++i)
			{
				MSG_RANKUSERINFO pItemdata = pRankingData.Data[i];
				// The absolute rank assumes ten rows per page: row index 4 on nCurPage 2 gives 4 +
				// 1 + 20 = 25.
				int pRanking = i+1 + pRankingData.nCurPage * 10;

				// My Infomation.
				if (pItemdata.UserId == AuthManager.Instance.UserID)
				{
					// The player's own row, matched by user ID, fills the personal rank and battle
					// power labels; if the player is not on this page, those labels keep their
					// earlier text.
					labelPlayerRankingID.text   = pRanking.ToString();
					labelPlayerBattlePower.text = pItemdata.BattlePower.ToString();
				}

				// UIUtil.GetItem supplies the row at index i from RankingItemList, with the grid
				// and prefab passed in. The row is then renamed with its rank padded to ten
				// digits, e.g. rank 25 gives RankingItem0000000025, so names compare in rank
				// order.
				RankingItem pItem = UIUtil.GetItem(RankingItemList, i, pUIGridRanking.gameObject, gameObjectRankingItemPrefab);

				// Order  index.
				pItem.name = "RankingItem" + pRanking.ToString("D10");

				// Ranking rows get both view and attack callbacks; arena and guild rows get only
				// the view callback.
				pItem.delegateViewPlayer  = OnDelegateRankingViewPlayer;
				pItem.delegateAttackPlayer = OnDelegateRankingAttackPlayer;
				pItem.InitRankingData(pItemdata, pRanking);
			}

			// Hide remains items.
			for (int i = 0; i < RankingItemList.Count; ++i)
			{
				// Rows past nDataLen are hidden, so a 7-entry page shown after a 10-entry one
				// hides rows 7 to 9.
				RankingItemList[i].gameObject.SetActive(i < pRankingData.nDataLen);
			}

			UIGridResetPosition();
		}

		private void UpdateArenaData(RankingData pRankingData)
		{
			// Guild data uses the guild pool and grid; every other type reaching here uses the
			// arena pool and grid.
			bool bGuild = pRankingData.DataType == RankingDataType.Guild;
			List<RankingItem> pItemList = bGuild ? GuildItemList : ArenaItemList;
			UIGrid pGrid = bGuild ? pUIGridGuild : pUIGridArena;

			currentPage = pRankingData.nCurPage+1;
			labelPage.text = TextHelper.GetDividedText(currentPage, pRankingData.nSumPage);
			
			for (int i = 0; i < pRankingData.nDataLen; ++i)
			{
				MSG_RANKUSERINFO pItemdata = pRankingData.Data[i];
				int pRanking = i+1 + pRankingData.nCurPage * 10;

				// The mail reward for this rank comes from the FightClubType.Mail reward data;
				// mailValue stays -1 when there is none.
				RacingRewardData reward = GameData.Instance.RacingRewardData.GetRacingRewardDataByType(FightClubType.Mail);
				int mailValue = -1;
				if(reward != null)
				{
					mailValue = reward.GetRacingAwardValue(pRanking);
				}
				
				// My Infomation.
				if (pItemdata.UserId == AuthManager.Instance.UserID)
				{
					// Only the rank label is set for the player's own row here; battle power keeps
					// whatever text it had.
					labelPlayerRankingID.text   = pRanking.ToString();
				}
				
				RankingItem pItem = UIUtil.GetItem(pItemList, i, pGrid.gameObject, gameObjectRankingItemPrefab);

				// Order  index.
				pItem.name = "RankingItem" + pRanking.ToString("D10");
				
				pItem.delegateViewPlayer  = OnDelegateRankingViewPlayer;
				pItem.InitArenaData(pItemdata, pRanking, mailValue);
			}
			
			// Hide remains items.
			for (int i = 0; i < pItemList.Count; ++i)
			{
				pItemList[i].gameObject.SetActive(i < pRankingData.nDataLen);
			}
			
			UIGridResetPosition();
		}

		/// <summary>
		/// Static so the values outlive this window while another base is visited; OnWindowRestored
		/// reads them and then resets them.
		/// </summary>
		private static int previousInstancePage = DEFAULT_INITIAL_PAGE;
        private static RankingDataType previousInstanceTab = DEFAULT_INITIAL_TAB;
        /// <summary>
        /// Saves the page and tab, and passes OnWindowRestored to the game scene through
        /// SAVED_MENU_STATE so the window can be reopened later.
        /// </summary>
        private void StoreCurrentState()
        {
			previousInstancePage = currentPage;
            previousInstanceTab = dataType;
            NotificationCenter.Instance.Notify<System.Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnWindowRestored);
        }

		private void OnDelegateRankingViewPlayer(RankingItem pRankingItem)
		{
            StoreCurrentState();
			NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", pRankingItem.Data.UserId);
		}
        
		private void OnDelegateRankingAttackPlayer(RankingItem pRankingItem)
		{
            // Gold shortfall for a PVP attack, never negative: a cost of 300 with 120 gold gives
            // 180, and with 500 gold gives 0.
            int goldNeeded = Mathf.Max(0, playerDataContainer.Data.PvpBattleCost - playerDataContainer.Data.Gold);
            int pEnemyUserID = (int) pRankingItem.Data.UserId;

            // Checks run in order. Having no fighters opens a prompt without saving state. An
            // unexpired ProtectTimeStamp asks before protection is lost, and a gold shortfall
            // offers to pay it. Otherwise the attack is requested directly. The last three
            // branches save state first.
            if (!UIUtil.DoesPlayerHaveFighters())
            {
                PromptPopup.OpenNeedFightersWindow();
            }
            else if (playerDataContainer.Data.ProtectTimeStamp >= Time.GetCurrentTimeStampSec())
            {
                StoreCurrentState();
                PromptPopup.OpenLosingProtectionWindow(goldNeeded, pEnemyUserID);
            }
            else if( goldNeeded > 0 )
            {
                StoreCurrentState();
                CostPromptPopup.OpenPVPwithGoldWindow(goldNeeded, pEnemyUserID);
            }
            else
            {
                StoreCurrentState();
                NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE", pRankingItem.Data.UserId);
            }
		}
        /// <summary>
        /// Reopens with the saved tab and page, then puts the statics back to their defaults.
        /// </summary>
        private static void OnWindowRestored()
        {
			OpenWindow(previousInstanceTab, previousInstancePage);
			previousInstanceTab = DEFAULT_INITIAL_TAB;
			previousInstancePage = DEFAULT_INITIAL_PAGE;
        }

        /// <summary>
        /// Resets the scroll view, then repositions each grid whose own GameObject is active.
        /// </summary>
        private void UIGridResetPosition()
        {
			RankingScrollPanel.ResetPosition();
			
			if (pUIGridRanking.gameObject.activeSelf) { pUIGridRanking.Reposition(); }
			if (pUIGridArena.gameObject.activeSelf)   { pUIGridArena.Reposition();   }
			if (pUIGridGuild.gameObject.activeSelf)   { pUIGridGuild.Reposition();   }
        }

		// button click event function.
		public void OnButtonPrevious()
		{
			RequestRankingData(RankingDataPageType.Previous, dataType);
		}
		
		public void OnButtonFirst()
		{
			RequestRankingData(RankingDataPageType.First, dataType);
		}
		
		public void OnButtonNext()
		{
			RequestRankingData(RankingDataPageType.Next, dataType);
		}
		
		public void OnButtonLast()
		{
			RequestRankingData(RankingDataPageType.Last, dataType);
		}

		/// <summary>
		/// Sends the page label's current text, unparsed, together with the current tab through the
		/// numbered-page request.
		/// </summary>
		public void OnButtonSearchGetClick()
		{
			string pNumberString = labelPage.text;
			NotificationCenter.Instance.Notify<string, RankingDataType>("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO_NUMBER", pNumberString, dataType);
		}

		// Request ranking data from notification.
		private void RequestRankingData(RankingDataPageType pPage, RankingDataType pType)
		{
			// Only sends the request; the window updates when the ranking container raises
			// OnDataChanged.
			NotificationCenter.Instance.Notify<RankingDataPageType, RankingDataType>("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO", pPage, pType);
		}

		// OnClick ranking button
		public void OnButtonRanking()
		{
			// dataType changes before the request and ResetUI, so both use the new tab; the new
			// rows appear only when the reply arrives.
			dataType = RankingDataType.Ranking;
			RequestRankingData(RankingDataPageType.Current, dataType);
			ResetUI();
		}

		public void OnButtonArena()
		{
			dataType = RankingDataType.Arena;
			RequestRankingData(RankingDataPageType.Current, dataType);
			ResetUI();
		}

		public void OnButtonGuild()
		{
			dataType = RankingDataType.Guild;
			RequestRankingData(RankingDataPageType.Current, dataType);
			ResetUI();
		}

		/// <summary>
		/// Clears the personal labels, shows only the selected tab's panel and hides every row in
		/// that tab's pool; the null checks cover pools that have not been created yet.
		/// </summary>
		private void ResetUI()
		{
			ClearPersonalInfo();
			SetUIPanel(dataType);
			
			switch (dataType)
			{
			case RankingDataType.Ranking:
				if (RankingItemList != null)
				{
					for(int i = 0; i < RankingItemList.Count; ++i)
					{
						RankingItemList[i].gameObject.SetActive(false);
					}
				}
				break;
			case RankingDataType.Arena:
				if (ArenaItemList != null)
				{
					for(int i = 0; i < ArenaItemList.Count; ++i)
					{
						ArenaItemList[i].gameObject.SetActive(false);
					}
				}
				break;
			case RankingDataType.Guild:
				if (GuildItemList != null)
				{
					for(int i = 0; i < GuildItemList.Count; ++i)
					{
						GuildItemList[i].gameObject.SetActive(false);
					}
				}
				break;
			}
		}
		
		private void SetUIPanel(RankingDataType pType)
		{
			// The personal rank panel is shown only on the individual ranking tab.
			NGUITools.SetActive(objectPersonalRank, (pType == RankingDataType.Ranking));

			// if UIGrid is disabled, UIScrollView repeat Reset. 
			NGUITools.SetActive(pUIGridRanking.transform.parent.gameObject, (pType == RankingDataType.Ranking));
			NGUITools.SetActive(pUIGridArena.transform.parent.gameObject,   (pType == RankingDataType.Arena));
			NGUITools.SetActive(pUIGridGuild.transform.parent.gameObject,   (pType == RankingDataType.Guild));
		}
		
		private void ClearPersonalInfo()
		{
			labelPlayerRankingID.text = "---";
			labelPlayerBattlePower.text = "---";
		}


		/// <summary>
		/// Unsubscribes both container handlers so they stop calling into the destroyed window,
		/// then empties the pools.
		/// </summary>
		private void OnDestroy()
		{
			Instance = null;

			rankingDataContainer.OnDataChanged -= OnRankingDataGetChanged;
			
			missionDataContainer.OnDataChanged -= OnMissionDataGetChanged;

			RankingItemList.Clear();
			ArenaItemList.Clear();
			GuildItemList.Clear();
			
		}
	}
}
