/*
 * Runs the mission window, which has a list of dungeons drawn by MissionSelectItem entries and,
 * for the chosen dungeon, a lazily loaded set of battle items sharing one reward display.
 * SetupDialog subscribes MissionDataChangeHandler to the shared mission data and calls it once. On
 * every data change the handler recomputes the dungeon list, tries count, refresh countdown and
 * flame total, and Update ticks the countdown each frame. Clicking an unlocked dungeon reaches
 * SetToMissionBattleSelect through that entry's callback. The back button or the end of the show
 * animation returns to the dungeon list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.GameContext;

namespace JALVEDOR.CCMafia.UI
{
    public class MissionSection : Subsection
    {
        #region Constants
        private const string WINDOW_SCENE_NAME = "Mission";
        private const string BATTLE_SET_PREFAB_PATH = "Prefabs/UIPrefabs/SubSections/Mission/";
        private const string BASE_BATTLE_SET_PREFAB_NAME = "mission_battle_set_"; //Will be this name if prefab is named mission_battle_set_0 or mission_battle_set_1 etc.
        #endregion


        #region Public Attributes
        public SubsectionBackButton BackButton;
		public UIScrollView MissionScrollView;
		public UIScrollView MissionBattleScrollView;
		
		public GameObject MissionSelectRoot;
		public GameObject MissionBattleSelectRoot;
		
		public UILabel TriesCountLabel;
        public UILabel TriesInfoLabel;
        public UILabel FlameCountLabel;
		public UILabel CompletedBattlesLabel;
        #endregion


        #region Private Attributes
        /// <summary>
        /// Second-based time stamp of the next try refresh. Zero means no countdown is running, and
        /// Update checks that before doing any work.
        /// </summary>
        private int nextTryTimeStamp;
        int completedMissionsCount;

		public MissionSelectItem[] MissionSelectArray;
		
		public MissionRewardDisplay RewardDisplay;
		
		GameObject[] MissionBattleSetArray;
		
		public GameObject MissionBattleItemRoot;

		[SerializeField]
		private GameObject TryUIFX;

		DataContainer<MissionSharedData> missionDataContainer;
        #endregion


        #region Monobehaviours
        void Update()
        {
            if (nextTryTimeStamp > 0)
            {
                // For example, a stamp 90 seconds ahead shows the time string for 90. Once the
                // time runs out, the stamp is reset to 0 so later frames skip this block.
                int remainingTime = nextTryTimeStamp - Time.GetCurrentTimeStampSec();
                if (remainingTime > 0)
                {
                    TriesInfoLabel.text = UIUtil.GetTimeString(remainingTime);
                }
                else
                {
                    nextTryTimeStamp = 0;
                    TriesInfoLabel.text = string.Empty;
                }
            }
        }
        #endregion


        #region Public Methods
        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            BackButton.SetCallback(OnBack);
			
			// There is one slot per dungeon entry, and a slot stays null until that dungeon is
			// first opened.
			MissionBattleSetArray = new GameObject[MissionSelectArray.Length];
			
			missionDataContainer = DataCenter.Instance.GetData<MissionSharedData>(MissionSharedData.SHARED_DATA);
			missionDataContainer.OnDataChanged += MissionDataChangeHandler;
			// Calling the handler directly fills the labels now. It also sets
			// completedMissionsCount, which SetTitle reads, so this call must come before
			// SetTitle.
			MissionDataChangeHandler(missionDataContainer.Data);

            NGUITools.SetActive(BackButton.gameObject, false);
			NGUITools.SetActive(MissionSelectRoot, false);
			NGUITools.SetActive(MissionBattleSelectRoot, false);
			
			SetTitle();
			
            base.SetupDialog(parameters, onSetupDone);
        }
		
		void MissionDataChangeHandler(MissionSharedData pNewData){

			completedMissionsCount = pNewData.GetPassedMissions().Count;
			
			// Index i is both the dungeon ID and the index into MissionSelectArray, so the array
			// needs at least as many entries as there are dungeon IDs.
			for(int i = 0; i < GameData.Instance.DungenData.GetDungeonIds().Count; i++){

                int total = 0;
                int passed = 0;
                int unlocked = 0;
				
				EctypeData dungen = GameData.Instance.DungenData.GetDungeon(i);
				foreach(EctypeItemData missionBattle in dungen.GetDungeonBattles()){
                    if (missionBattle.ID <= 0) // skip last -1 dummy one
                        continue;

                    total++;
					// A battle counts as passed only if it is unlocked and has at least one star.
					// Locked battles add only to the total.
					if(UIUtil.isMissionBattleUnlocked(pNewData, missionBattle.ID)){
						unlocked++;
						if(pNewData.GetStarCount(missionBattle.ID) > 0){
							passed++;
						}
					}
				}
				
				// The dungeon is unlocked when any of its battles is unlocked. For example, 3 of
				// 10 passed with 4 unlocked shows 3/10 on an unlocked entry.
				MissionSelectArray[i].SetData(i, dungen.NameID, passed, total, unlocked > 0, SetToMissionBattleSelect);
			}
			
			TriesCountLabel.text = pNewData.MissionCount.ToString();
			nextTryTimeStamp = pNewData.NextRefreshUpdate;
			// Below DungenNum tries, the refresh countdown is shown and the effect hidden. At or
			// above it, the countdown stops and a fixed text with the effect is shown instead.
			if(pNewData.MissionCount < GameData.Instance.DungenData.DungenNum){
				TriesInfoLabel.text = UIUtil.GetTimeString(nextTryTimeStamp - Time.GetCurrentTimeStampSec());
				NGUITools.SetActive(TryUIFX, false);
			}else{
				nextTryTimeStamp = 0;
				TriesInfoLabel.text = TextHelper.GetText(60022);
				NGUITools.SetActive(TryUIFX, true);
			}
			
			int flameCount = 0;
			// Flames are the summed stars of passed missions with positive IDs, so stars of 3, 2
			// and 1 give 6.
			foreach(int missionID in pNewData.GetPassedMissions()){
				if(missionID > 0){
					flameCount += pNewData.GetStarCount(missionID);
				}
			}
			FlameCountLabel.text = flameCount.ToString();
		}

        public static void OpenWindow()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null);
        }
        #endregion


        #region Protected Methods
        protected override void ShowAnimationFinished()
        {
			SetToMissionSelect();
        }
		
		protected override void HideAnimationFinished()
        {
            NGUITools.SetActive(MissionSelectRoot, false);
			NGUITools.SetActive(MissionBattleSelectRoot, false);
        }
        protected override void SetTitle()
        {
            int totalMissions = GameData.Instance.DungenData.GetDungeonBattleIds().Count - 1; // -1 due to arbitrary defauly -1 entry
            mSectionWindow.SetTitle(TextHelper.GetText(34013) + " " + TextHelper.GetFormatedText(1829, this.completedMissionsCount, totalMissions));
        }
        #endregion

        
        #region Private Methods
		void SetToMissionSelect(){
            NGUITools.SetActive(MissionSelectRoot, true);
			NGUITools.SetActive(MissionBattleSelectRoot, false);
			NGUITools.SetActive(BackButton.gameObject, false);
			SetTitle();
		}
		
		/// <summary>
		/// pMissionID is the dungeon index that was handed to MissionSelectItem.SetData, not a
		/// battle ID.
		/// </summary>
		void SetToMissionBattleSelect(int pMissionID, string pName, string pCompletedString){

            MissionScrollView.ResetPosition();

            NGUITools.SetActive(MissionSelectRoot, false);
			NGUITools.SetActive(MissionBattleSelectRoot, true);

            MissionBattleScrollView.ResetPosition();

			// Sets that are already loaded are toggled so only the chosen one is active. If the
			// chosen set isn't loaded yet, it is created from the prefab whose name ends in its
			// index (mission_battle_set_2 for index 2) and parented under MissionBattleItemRoot.
			for(int i = 0; i < MissionBattleSetArray.Length && i < MissionSelectArray.Length; i++){
				if(MissionBattleSetArray[i] != null){
					NGUITools.SetActive(MissionBattleSetArray[i], i == pMissionID);
				}else if(i == pMissionID){
					MissionBattleSetArray[i] = NGUITools.AddChild(MissionBattleItemRoot, Resources.Load(BATTLE_SET_PREFAB_PATH + BASE_BATTLE_SET_PREFAB_NAME + i) as GameObject);
				}
			}

			NGUITools.SetActive(BackButton.gameObject, true);
			
			// Hides the reward panel and drops any battle selection left over from a previously
			// opened dungeon.
			RewardDisplay.Clear();

			mSectionWindow.SetTitle(pName);
			CompletedBattlesLabel.text = pCompletedString;
		}
		
		void OnBack(){
			SetToMissionSelect();
		}
		
		void OnDestroy(){
			// Pairs with the subscription made in SetupDialog.
			missionDataContainer.OnDataChanged -= MissionDataChangeHandler;
		}
        #endregion
    }
}
