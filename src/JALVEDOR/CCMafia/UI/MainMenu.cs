/*
 * Drives the main in-game menu: its buttons open the section windows, toggle the battle options
 * panel, start PVP after fighter, protection and cost checks, and flip the soldier label. Awake
 * registers listeners for device keys, building selection, game reload, tutorial checks and
 * game-scene start, and OnDestroy removes those notification listeners; the escape listener lives
 * only between OnEnable and OnDisable. Tutorial progress is checked when the game scene and
 * tutorial data are reported, picking the first unfinished step and opening its info window or
 * building its tutorial UI. The first instance to wake becomes the static Instance.
 */
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.NC;
using JALVEDOR.GameContext;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.PVP;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.UI
{
	public class MainMenu : MonoBehaviour 
	{
#region public static field
      	/// <summary>
      	/// Set by the first MainMenu to run Awake; later instances leave it unchanged.
      	/// </summary>
      	static public MainMenu Instance { get; private set; }
#endregion
        
#region public field
		// root
		public GameObject MenuRoot = null;
		public GameObject BattleOptionsRoot = null;//the battle option plane

		// additional component
		public HudResourcesDisplay ResourcesMenu = null;
#endregion
        
#region private field
		// data
		private DataContainer<PlayerData> playerDataContainer;	
		
		// game scene
		private GameObject gameScene;
        // soldier show or not
        public UILabel HideSoldierLabel = null;
        /// <summary>
        /// Starts false in Awake and flips only in OnHideUnitButtonPress; it only selects the label
        /// text.
        /// </summary>
        private bool isShowSoldiers;
#endregion
		/// <summary>
		/// Objects switched on or off together when the tutorial reports completion; null entries
		/// are skipped.
		/// </summary>
		public GameObject[] ObjectControledInTutorial;
		/// <summary>
		/// True while the exit prompt is open, so repeated escape presses do not stack prompts;
		/// cleared by the popup-exit notification or when the exit is confirmed.
		/// </summary>
		private bool pPopUpEscButton;

#region Graphical Flow
		void Awake()
		{
			TutorialManager.Instance.TutorialCompletely += OnTutorialCompletely;
			
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", GameReloadHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler);
			
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_MENU", OnGameMenuMenuNotificationHandler);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT", PopUpExitNotificationHandlerCancel); 
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_CHECK_MAIN_GUIDE", OnCheckTutorialNotificationHandler);
			
			NotificationCenter.Instance.AddListener<GameObject>("JALVEDOR.NC.Context.GameScene.STARTED", OnGameSceneStarted);
			
			// The callback runs the tutorial check with whatever gameScene is stored when it
			// fires; OnGameSceneStarted stores the scene before sending the game-object
			// notification this listens to.
			JointNotification jointNoti = new JointNotification();
            jointNoti.ListenTo(new string[] { "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_GAME_CONTEXT_GAME_OBJECT_RECEIVED", "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_PLAYER_DATA_RECEIVED" });
            jointNoti.Callback += () => { this.CheckNewbieTutorialProgress(this.gameScene); };
			
            playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");

			if (Instance == null)
			{
				Instance = this;
			}

            // Soldier show when init the game scene
            isShowSoldiers = false;
            // Paints the label for the initial false state.
            UpdateHideSoldierLabel();
		}
		
		private void OnTutorialCompletely(bool pCompletely)
		{
			// pCompletely true activates each assigned object, false deactivates them.
			for (int i =0; i < this.ObjectControledInTutorial.Length; i++) 
			{
				if (this.ObjectControledInTutorial[i] != null)
				{
					NGUITools.SetActive(this.ObjectControledInTutorial[i], pCompletely);
				}
			}
		}

		private void GameReloadHandler()
		{
			// A fresh joint listener is set up for the reloaded game, then the game-object
			// notification is sent at once because the scene from OnGameSceneStarted is already
			// stored.
			JointNotification jointNoti = new JointNotification();
            jointNoti.ListenTo(new string[] { "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_GAME_CONTEXT_GAME_OBJECT_RECEIVED", "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_PLAYER_DATA_RECEIVED" });
            jointNoti.Callback += () => { this.CheckNewbieTutorialProgress(this.gameScene); };
			
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_GAME_CONTEXT_GAME_OBJECT_RECEIVED");
		}

		void OnEnable()
        {
			// Escape is handled only while this menu is enabled; OnDisable removes the listener
			// again.
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
		}
		
		void OnDisable()
		{
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);

            // Disabling the menu also closes the battle options, so they start hidden when it
            // returns.
            NGUITools.SetActive(this.BattleOptionsRoot, false);
		}

        private void OnGameMenuMenuNotificationHandler()
		{
            // Ignored while the menu object is inactive. Otherwise the menu key toggles ranking:
            // open it when no RankingSection exists, else pop the top dialog.
            if(!gameObject.activeSelf) { return; }
            if(RankingSection.Instance == null)
            {
                RankingSection.OpenWindow(RankingDataType.Ranking, -1);
            }
            else
            {
                JALVEDOR.UI.WindowManager.Instance.PopDialog();
            }
		}
		
		private void PopUpExitNotificationHandlerCancel()
		{
			this.pPopUpEscButton = false;
		}
		private void OnCallbackEscapeButton()
		{
			pPopUpEscButton = false;
			
			// After Application.Quit the current process is also killed, ending the app
			// immediately.
			Application.Quit();

			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}

		private void OnGameMenuEscapeNotificationHandler()
		{
				SopDebugLog.Log("esca button " + this.gameObject.activeSelf.ToString());
				// Ignored while the menu object is inactive.
				if(!gameObject.activeSelf) { return; }
				
				if(this.pPopUpEscButton == false)
				{
					pPopUpEscButton = true;
					
					// OnCallbackEscapeButton is passed as the prompt's callback; the flag set just
					// above keeps a second press from opening another prompt.
					UI.PromptPopup.OpenWindow(UI.TextHelper.GetText(68), UI.TextHelper.GetText(7), UI.TextHelper.GetText(1), this.OnCallbackEscapeButton);
				}
		}
		
		private void OnCheckTutorialNotificationHandler()
		{
			this.CheckNewbieTutorialProgress(this.gameScene);
		}

		private void OnGameSceneStarted(GameObject pGameScene)
		{
			// The scene must be stored before notifying, because the joint callback reads
			// gameScene when it runs.
			this.gameScene = pGameScene;
			
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_GAME_CONTEXT_GAME_OBJECT_RECEIVED");
		}
		
		private void BuildingSelectHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			// Selecting a building closes the battle options; opening them in OnBattleButtonPress
			// deselects buildings, so the two do not stay open together.
			NGUITools.SetActive(BattleOptionsRoot, false);		
		}

        		
		#region Tutorial
		private void CheckNewbieTutorialProgress(GameObject pPlayerBase = null)
		{
			// Does nothing until TutorialManager reports its data is set.
			if (!TutorialManager.Instance.isDataSet) { return; }
			
			// Steps are checked in fixed order TROOPS, HIRE, HIRE2, MISSIONS, BASE, and only the
			// first unfinished one starts per call; e.g. with TROOPS and HIRE done, HIRE2 starts.
			// With all five done nothing happens.
			if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.TROOPS))
			{
				this.StartTutorial(TutorialManager.GameTutorial.TROOPS);
			}
			else if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.HIRE))
			{
				this.StartTutorial(TutorialManager.GameTutorial.HIRE);
			}
			else if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.HIRE2))
			{
				// HIRE2 skips the info window and builds its tutorial UI right away, and is the
				// only step given the passed player base object.
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_START_STEP", TutorialManager.GameTutorial.HIRE2);
				
				TutorialUICollector.Create(TutorialManager.GameTutorial.HIRE2, this.MenuRoot, pPlayerBase);
			}
			else if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.MISSIONS))
			{
				this.StartTutorial(TutorialManager.GameTutorial.MISSIONS);
			}
			else if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.BASE))
			{
				this.StartTutorial(TutorialManager.GameTutorial.BASE);
			}
		}
	
		private void StartTutorial(TutorialManager.GameTutorial pStep)
		{
			// Announces the step first, then opens the info window, whose finish callback
			// continues in OnTutorialInfoWindowFinish.
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_START_STEP", pStep);
			
			TutorialInfoWindow.OpenWindow(pStep, OnTutorialInfoWindowFinish);
		}

		private void OnTutorialInfoWindowFinish(TutorialManager.GameTutorial pStep)
		{
			// TROOPS loads into a mission battle context with argument 0, HIRE and MISSIONS build
			// their tutorial UI on MenuRoot, and BASE is marked complete at once. Any other step
			// has no branch and does nothing here.
			if (pStep == TutorialManager.GameTutorial.TROOPS)
			{
			LoadingSection.OpenWindow(delegate()
				{
                // The context is pushed from the loading window's callback, not right away.
                MissionBattleGameContext context = new MissionBattleGameContext(0);
                GameContextManager.Instance.PushContext(context);
				});
			}
			else if (pStep == TutorialManager.GameTutorial.HIRE)
			{
				TutorialUICollector.Create(TutorialManager.GameTutorial.HIRE, this.MenuRoot);
			}
			else if (pStep == TutorialManager.GameTutorial.MISSIONS)
			{
				TutorialUICollector.Create(TutorialManager.GameTutorial.MISSIONS, this.MenuRoot);
			}
			else if (pStep == TutorialManager.GameTutorial.BASE)
			{
				//complete the base guide
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP", pStep);
			}
		}
		#endregion
#endregion

#region Menu Buttons
		public void OnAchievementsButtonPress()
		{
			AchievementSection.OpenWindow();
		}

		public void OnBattleButtonPress()
		{
			// Open or close the battle option windows.
			if ( this.BattleOptionsRoot.activeSelf )
			{
				NGUITools.SetActive(BattleOptionsRoot, false);	
			}
			else
			{
				NGUITools.SetActive(BattleOptionsRoot, true);
				
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_DESELECT");
			}
		}
		
		public void OnBattleMissionButtonPress()
		{
            // Without fighters the need-fighters prompt opens instead of the mission window.
            if(!UIUtil.DoesPlayerHaveFighters()){
                PromptPopup.OpenNeedFightersWindow();
            } else {
				MissionSection.OpenWindow();
            }
		}

		public void OnBattleFightPlayerButtonPress()
		{
			// Check the conditions for a PVP battle
			// Not enough Money?
			int tCost = Mathf.Max(0, playerDataContainer.Data.PvpBattleCost - playerDataContainer.Data.Gold);
			int tMinutes = -1; 
			// Checks run in order: fighters, then an active protection (end time at or after now),
			// then the gold shortfall; the battle starts only when all three pass.
			if(!JALVEDOR.UI.UIUtil.DoesPlayerHaveFighters()) {
				UI.PromptPopup.OpenNeedFightersWindow();
			} else if(playerDataContainer.Data.ProtectTimeStamp >= Time.GetCurrentTimeStampSec()) {
				UI.PromptPopup.OpenLosingProtectionWindow(tCost, tMinutes);
			} else if(tCost > 0) {
				UI.CostPromptPopup.OpenPVPwithGoldWindow(tCost, tMinutes);
			} else {
				this.StartPVPBattle();
			}
		}
		
		private void StartPVPBattle()
		{
			// Closes every dialog before the loading window opens; its callback pushes a PVP
			// battle context with argument -1.
			WindowManager.Instance.PopAllDialogs();
			
			LoadingSection.OpenWindow(delegate()
			{
				PVPBattleContext context = new PVPBattleContext(-1);
				GameContextManager.Instance.PushContext(context);
			});
		}

		public void OnChatButtonPress()
		{
			// Chat and ranking both need a valid player role; otherwise the role window opens.
			if (PlayerManager.Instance.IsPlayerRoleValid)
			{
				ChatSection.OpenWindow();
			}
            else
            {
                RoleSection.OpenWindow();
            }
		}
        
		public void OnSettingButtonPress()
		{
			SettingSection.OpenWindow();
		}        	

		public void OnRankingButtonPress()
		{
			if (PlayerManager.Instance.IsPlayerRoleValid)
			{
			    RankingSection.OpenWindow(RankingDataType.Ranking, -1);
			}
            else
            {
                RoleSection.OpenWindow();
            }
		}

        public void OnShopButtonPress()
        {
            ShopSection.OpenWindow();
        }
       	
		public void OnReportsButtonPress()
		{
			ReportsSection.OpenWindow();
		}

		public void OnGiftBoxButtonPress()
		{
			GiftBoxSection.OpenWindow();
		}

        public void OnReputationButtonPress()
        {
            UI.InfoPopup.OpenReputationWindow();
        }

        public void OnHonorButtonPress()
        {
            UI.InfoPopup.OpenStreetCredWindow();
        }

        public void OnBuilderButtonPress()
        {
            UI.CostPromptPopup.OpenAddBuildersWindow();
        }
        
        public void OnGemsButtonPress()
        {
			// Changed to open the shop section and move the New slider to the Stash tab.
            UI.ShopSection.OpenWindowToCatagory(ShopSection.ShopCatagoryType.Stash);
        }
        
        public void OnShieldButtonPress()
        {
            UI.ShopSection.OpenWindowToCatagory(ShopSection.ShopCatagoryType.Shield);
        }

        public void OnHideUnitButtonPress()
        {
            // The notification is sent before the flag flips; the flag itself only drives the
            // label text.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_HIDE_SOLDIER");
            isShowSoldiers = !isShowSoldiers;
            UpdateHideSoldierLabel();
        }

        private void UpdateHideSoldierLabel()
        {
            if(this.HideSoldierLabel != null)
            {
                // Defaults to text 1868 and switches to 1869 while isShowSoldiers is true.
                this.HideSoldierLabel.text = TextHelper.GetText(1868);
                if(isShowSoldiers)
                {
                    this.HideSoldierLabel.text = TextHelper.GetText(1869);
                }
            }
        }

        #endregion

		void OnDestroy()
		{
			// Removes the listeners added in Awake; the escape listener is removed by OnDisable.
			TutorialManager.Instance.TutorialCompletely -= this.OnTutorialCompletely;
			
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", GameReloadHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler);

            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_MENU", OnGameMenuMenuNotificationHandler);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT", PopUpExitNotificationHandlerCancel);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_CHECK_MAIN_GUIDE", OnCheckTutorialNotificationHandler);
			NotificationCenter.Instance.RemoveListener<GameObject>("JALVEDOR.NC.Context.GameScene.STARTED", OnGameSceneStarted);
			
		}
	}
}
