/*
 * Runs the battle HUD for PVP battles, mission battles and battle reports opened from mail. Awake
 * registers notification handlers that move the HUD through phases. An opened handler shows the
 * pre-battle layout, binds the army and battle data containers and starts a countdown. A started
 * handler switches to the in-battle layout and restarts the countdown. A finished handler either
 * leaves straight away (while still preparing) or shows the results screen with casualty lists and
 * passes the figures to the shared results effect. Leaving goes through closeAction,
 * isExitingBattle stops the exit and next-opponent paths from running twice, and OnDestroy removes
 * every registration made in Awake.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.PVP;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.Network;
using JALVEDOR.NC;
using JALVEDOR.UI;
using UnityEngine;
using Object = UnityEngine.Object;
using Vector4 = UnityEngine.Vector4;
using JALVEDOR.NC.Manager;
using Timer = System.Timers.Timer;

namespace JALVEDOR.CCMafia.UI
{
    /// <summary>
    /// Every inspector reference must be assigned: Awake reads DeployScrollPanel at once, and the
    /// layout methods use their labels and roots without null checks.
    /// </summary>
    public class BattleMenu : MonoBehaviour
    {
        /// <summary>
        /// CheckIfPlayerCanAttack enables or disables this button depending on whether the player
        /// can pay for the next PVP opponent.
        /// </summary>
        public UIButton     ButtonBattleNext            = null;

        public GameObject   HUDRoot                     = null;
        public GameObject   BattleMainHUDRoot           = null;
        public UILabel      BattleButtonTitleLabel      = null;
        public UILabel      BattleTimeTitleLabel        = null;
        public UILabel      BattleTimeLabel             = null;
        public UILabel      EnemyNameLabel              = null;

        public GameObject   LootRoot                    = null;
        public UILabel      MoneyLootLabel              = null;
        public UILabel      BoozeLootLabel              = null;
        public UILabel      CredLootLabel               = null;

        public GameObject   DefeatPenaltyRoot           = null;
        public UILabel      DefeatPenaltyCredAmountLabel= null;

        public GameObject   NextEnemyRoot               = null;
        public UILabel      NextEnemyCostLabel          = null;

        public GameObject   BattleProgressRoot          = null;
        public UILabel      BattleProgressPercentLabel  = null;
        /// <summary>
        /// SetProgress keeps the first N of these active, where N is the WinFlags count from
        /// BattleData, and hides the rest.
        /// </summary>
        public GameObject[] BattleProgressFlames        = null;

        public UIScrollView DeployScrollPanel           = null;
        public UIGrid       DeployItemRoot              = null;
        public GameObject   DeployUnitPrefab            = null;
        /// <summary>
        /// OnBattleOpened, OnBattleStarted and SetViewingPlayer reset each slot by passing -1 to
        /// SetData.
        /// </summary>
        public DeployMagicItem[] MagicArray;

        public GameObject BattleFinishedHUDRoot         = null;

        public UIScrollView MyLossesScrollPanel         = null;
        public UIGrid       MyLossesItemRoot            = null;
        public UIScrollView EnemyLossesScrollPanel      = null;
        public UIGrid       EnemyLossesItemRoot         = null;
        public GameObject   CasualtyItemPrefab          = null;

        /// <summary>
        /// An absolute time in seconds, compared against Time.GetCurrentTimeStampSec in Update; 0
        /// means no countdown is running.
        /// </summary>
        private int timeLeftTimeStamp                   = 0;

        /// <summary>
        /// Bound in OnBattleOpened only, so it stays null when the menu shows a mail report;
        /// OnDestroy checks for that before unsubscribing.
        /// </summary>
        private DataContainer<PlayerAttackingArmySharedData> armyDataContainer;
        private DataContainer<BattleData> battleDataContainer;
        private DataContainer<PlayerData> playerDataContainer;

        private List<DeployUnitItem> deployUnitList     = new List<DeployUnitItem>();
        private List<CasualtyItem> myCasualtyList       = new List<CasualtyItem>();
        private List<CasualtyItem> enemyCasualtyList    = new List<CasualtyItem>();

        /// <summary>
        /// OnBattleOpened sets this to OnExitBattle and ReadEmailNotificationHandler sets it to
        /// OnExitReport; OnExitButtonPress invokes whichever was set last.
        /// </summary>
        private Action closeAction                      = null;

        /// <summary>
        /// Static, so one effect is shared by every BattleMenu; OnBattleResultsFXLoad replaces it
        /// and OnDestroy destroys it and clears it.
        /// </summary>
        private static BattleResutlsFX  battleResultsFX = null;
        /// <summary>
        /// Holds results when a battle finishes before the effect exists; Update plays them once
        /// both this and battleResultsFX are set.
        /// </summary>
        private ResultsData             waitingResults  = null;

        /// <summary>
        /// True from an opened notification until the matching started notification; a finish that
        /// arrives in this window exits without a results screen.
        /// </summary>
        private bool isPreparing                        = false;
        private bool isPVPBattle                        = false;
        /// <summary>
        /// Set by every exit path, so OnExitBattle and OnNextEnemyButtonPress do nothing after the
        /// HUD has begun to leave.
        /// </summary>
        private bool isExitingBattle                    = false;

        private void Awake()
        {
            // register for relevant server callbacks
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_GAMESERVER_LOGINRESP>(OnMessageReceived_MSG_GAMESERVER_LOGINRESP, CCMafiaServerConnection.StateGame);

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_OPENED", MissionOpenedNotificationHandler);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_STARTED", MissionStartedNotificationHandler);
            // The mission and PVP finish notifications share one handler, which then picks between
            // exiting and showing results from isPreparing; each listener here has a matching
            // removal in OnDestroy with the same name and delegate.
            NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
            NotificationCenter.Instance.AddListener<int, string, bool>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", PVPOpenedNotificationHandler);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_STARTED", PVPStartedNotificationHandler);
            NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_DESTROY_UI", OnDestroyUi);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
            NotificationCenter.Instance.AddListener<MSG_RESP_READEMAIL>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_READEMAIL", ReadEmailNotificationHandler);
            NotificationCenter.Instance.AddListener<BattleResutlsFX>("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", OnBattleResultsFXLoad);

            // Scales the deploy strip width by the screen aspect over 4:3 and moves the centre by
            // half the growth, so the left edge stays fixed; at 1024x768 the ratio is 1 and
            // nothing changes, while at 1920x1080 the ratio is about 1.333, so a width of 600
            // becomes 800 and x moves right by 100.
            Vector4 panelRegion = DeployScrollPanel.panel.baseClipRegion;
            float ratio         = (float)Screen.width / Screen.height * 0.75f;
            float fixedX        = panelRegion.x + panelRegion.z * (ratio - 1) / 2;
            float fixedZ        = panelRegion.z * ratio;
            DeployScrollPanel.panel.baseClipRegion = new Vector4(fixedX,panelRegion.y,fixedZ,panelRegion.w);
        }

        /// <summary>
        /// Stops the countdown in Update; the time label keeps the last text it was given.
        /// </summary>
        void OnGameDisconnect()
        {
            timeLeftTimeStamp = 0;
        }

        /// <summary>
        /// Registered for the game state only; a successful login here is treated as a reconnect
        /// and takes the player out of the battle.
        /// </summary>
        void OnMessageReceived_MSG_GAMESERVER_LOGINRESP(IMessage pMessage)
        {
            MSG_GAMESERVER_LOGINRESP msg = NetMsg.Cast<MSG_GAMESERVER_LOGINRESP>(pMessage);

            // only exit battle when player is successfully logged into server
            if (msg.LoginResult == 0)
            {
                // Sets the flag first so that a later exit button or next-opponent press cannot
                // pop the context a second time.
                isExitingBattle = true;
                GameContextManager.Instance.PopContext();
                NGUITools.Destroy(HUDRoot);

                // when player reconnects during battle, it may be the case that tutorial was not completed, so complete once reconnected
                CheckCompleteBattleTutorials(TutorialManager.GameTutorial.TROOPS);
                CheckCompleteBattleTutorials(TutorialManager.GameTutorial.MISSIONS);
            }
        }

        /// <summary>
        /// The effect object arrives through a notification after the BattleResultsFX scene has
        /// loaded; Update and SetFinishedBattle both wait for this field to be set.
        /// </summary>
        private void OnBattleResultsFXLoad(BattleResutlsFX pFX)
        {
            // we only ever need one battle results visual effect, so delete the old one
            if (battleResultsFX != null)
                battleResultsFX.Destroy();

            battleResultsFX = pFX;
        }

        /// <summary>
        /// Routes the device back button through the same finish request as the on-screen end
        /// button.
        /// </summary>
        private void OnGameMenuEscapeNotificationHandler()
        {
            OnEndBattleButtonPress();
        }

        /// <summary>
        /// Rebuilds the deploy strip from the shared army data: heroes take the first indices and
        /// soldiers follow, so the item order is all heroes, then all soldiers.
        /// </summary>
        private void ArmyDataChangeHandler(PlayerAttackingArmySharedData pData)
        {
            ICollection<PlayerAttackingArmySharedData.UnitInfo> soldierData = pData.GetSoldierData();
            ICollection<PlayerAttackingArmySharedData.HeroInfo> heroData    = pData.GetHeroData();

            //Set mini item
            int index                   = 0;
            // The scroll view is reset only when the strip gets shorter; for example, going from 5
            // items to 3 could otherwise leave the view scrolled past the end.
            bool needResetScrollView    = soldierData.Count + heroData.Count < deployUnitList.Count;
            // The list is trimmed to the new count before being refilled index by index, so
            // leftover items from a longer army are not shown.
            UIUtil.TrimList(deployUnitList, soldierData.Count + heroData.Count);
            foreach(var heroInfo in heroData)
            {
                SetDeployHero(heroInfo.Id, heroInfo.Level, heroInfo.ServerIndexId, heroInfo.isUsed, index);
                ++index;
            }
            foreach (var unitInfo in soldierData)
            {
                // Soldiers show the quantity reported for each ID and level pair, so the same
                // soldier at two levels gets two items.
                SetDeploySoldier(unitInfo.Id, unitInfo.Level, pData.GetSoldierQuantity(unitInfo.Id, unitInfo.Level), index);
                ++index;
            }

            //Select item
            bool isSelectedHero     = false;
            // The ID comes with a hero flag passed by ref; the Find below matches on both, so a
            // hero and a soldier with the same ID are not confused.
            int selectedID          = pData.GetSelectedID(ref isSelectedHero);
            DeployUnitItem cahced   = deployUnitList.Find((x) => x.GetID() == selectedID && x.GetIsHero() == isSelectedHero);
            if (cahced != null)
            {
                cahced.SetSelected();
            }

            //Update layout
            DeployItemRoot.Reposition();

            //Reset scroll view if necessary
            if(needResetScrollView)
                DeployScrollPanel.ResetPosition();
        }

        /// <summary>
        /// Copies the battle figures into the HUD: AvailableCrystal fills the booze label, and
        /// HonorForWinning and HonorForLosing fill the cred labels.
        /// </summary>
        private void BattleDataChangeHandler(BattleData pData)
        {
            SetLoot(
                pData.AvailableGold, 
                pData.AvailableCrystal, 
                pData.HonorForWinning);
            SetPenalty(pData.HonorForLosing);
            SetProgress(pData.DestructionPercent, pData.WinFlags);
        }

        /// <summary>
        /// OnBattleOpened must run before CheckIfPlayerCanAttack, because that check reads
        /// playerDataContainer, which OnBattleOpened binds.
        /// </summary>
        private void PVPOpenedNotificationHandler(int pBeforeStartTimestamp, string pEnemyName, bool pWasSpecificOpponentChoosen)
        {
            SetSpectatorForPVP();
            SetEnemyName(pEnemyName);
            OnBattleOpened(pBeforeStartTimestamp);
            CheckIfPlayerCanAttack();

            // These flags decide which finish notification the end button sends and how a finish
            // is handled before the battle starts.
            isPVPBattle = true;
            isPreparing = true;

            // only show the Next button when the attacker has not chosen a particular target
            NGUITools.SetActive(NextEnemyRoot, !pWasSpecificOpponentChoosen);
        }

        /// <summary>
        /// Switches to the in-battle layout, closes any open dialogs such as the next-opponent cost
        /// prompt, and loads the results effect scene in the background so it is usually ready by
        /// the time the battle finishes.
        /// </summary>
        private void PVPStartedNotificationHandler(int pActualStartTimestamp)
        {
            SetInBattleForPVP();

            isPreparing = false;
            OnBattleStarted(pActualStartTimestamp);

            JALVEDOR.UI.WindowManager.Instance.PopAllDialogs();
            Application.LoadLevelAdditiveAsync("BattleResultsFX");
        }

        /// <summary>
        /// Unlike PVP, the mission pre-battle layout hides the penalty and next-opponent sections
        /// and clears the enemy name, and it runs no affordability check.
        /// </summary>
        private void MissionOpenedNotificationHandler(int pBeforeStartTimestamp)
        {
            SetSpectatorForMission();
            OnBattleOpened(pBeforeStartTimestamp);

            isPVPBattle = false;
            isPreparing = true;
        }

        /// <summary>
        /// Shared by both battle types: it starts the pre-start countdown, binds the three data
        /// containers and sets the exit action.
        /// </summary>
        private void OnBattleOpened(int pBeforeStartTimestamp)
        {
            timeLeftTimeStamp = pBeforeStartTimestamp;

            armyDataContainer           = DataCenter.Instance.GetData<PlayerAttackingArmySharedData>("JALVEDOR.SharedData.PlayerAttackingArmySharedData");
            // Each container is subscribed to and then read once straight away, so the HUD shows
            // the current values without waiting for the first change; SetPenalty may then
            // override the penalty visibility that the spectator layout chose.
            armyDataContainer.OnDataChanged += ArmyDataChangeHandler;
            ArmyDataChangeHandler(armyDataContainer.Data);

            battleDataContainer         = DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData");
            playerDataContainer         = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
            battleDataContainer.OnDataChanged += BattleDataChangeHandler;
            BattleDataChangeHandler(battleDataContainer.Data);

            closeAction = OnExitBattle;

            for (int i = 0; i < MagicArray.Length; ++i )
                MagicArray[i].SetData(-1);
        }

        /// <summary>
        /// The missions tutorial step is marked complete as soon as the battle starts, not when it
        /// finishes.
        /// </summary>
        private void MissionStartedNotificationHandler(int pActualStartTimestamp)
        {
            SetInBattleForMission();

            isPreparing = false;
            OnBattleStarted(pActualStartTimestamp);

            Application.LoadLevelAdditiveAsync("BattleResultsFX");
            
            CheckCompleteBattleTutorials(TutorialManager.GameTutorial.MISSIONS);
        }

        /// <summary>
        /// The countdown now targets the actual start timestamp from the started notification
        /// instead of the pre-start one.
        /// </summary>
        private void OnBattleStarted(int pActualStartTimestamp)
        {
            timeLeftTimeStamp = pActualStartTimestamp;

            for (int i = 0; i < MagicArray.Length; ++i)
                MagicArray[i].SetData(-1);
        }

        /// <summary>
        /// Turns a mail reply into a BattleResultData and shows it through the same finished-battle
        /// path as a live battle, with OnExitReport as the close action.
        /// </summary>
        private void ReadEmailNotificationHandler(MSG_RESP_READEMAIL pMailData)
        {
            Application.LoadLevelAdditiveAsync("BattleResultsFX");
            closeAction = OnExitReport;
            BattleResultData data = new BattleResultData();

            // All the "loot" the battle provides is stored as robbed in the battle report
            DataContainer<BattleReportData> dcBattleReport = DataCenter.Instance.GetData<BattleReportData>("JALVEDOR.SharedData.BattleReportData");
            // The mail entry is looked up in the shared battle report data by the reply's AutoId
            // and cast to the mail info type.
            MSG_RESP_EMAILINFO_TEMP mail = (MSG_RESP_EMAILINFO_TEMP)dcBattleReport.Data.GetEmailInfoById(pMailData.AutoId);
            // Each robbed amount is negated, so robbed money of 500 is shown as an earning of
            // -500.
            data.EarnedMoney            = -mail.Money;
            data.EarnedCrystal          = -mail.Crystal;
            data.EarnedHonorPoints      = -mail.HonorPoint;
            data.EarnedShards           = -mail.HeroChip;
            data.EarnedHeroExperience   = 0;
            // The Defender flag makes SetFinishedBattle list the defender losses as the player's
            // own.
            data.FinishFlag             = BattleResultData.Finishing.Defender;
            data.StarsEarned            = mail.WinFlag;

            // Convert uint to sbyte, because we have a custom struct for unsigned 6-bit ints which exist in sbyte
            sbyte[] contents = new sbyte[pMailData.Content.Length];
            // Values above 127 wrap around to negatives in this cast; for example, 200 becomes
            // -56.
            for (int i = 0; i < contents.Length; ++i)
                contents[i] = (sbyte)pMailData.Content[i];

            data.ParseContents(contents);
            // isPreparing is false unless a battle was opened and not yet started, so a report
            // normally goes straight to the results screen.
            BattleFinishedNotificationHandler(data);
        }

        /// <summary>
        /// A finish during preparation leaves the battle through OnExitBattle, and no results
        /// screen is shown.
        /// </summary>
        private void BattleFinishedNotificationHandler(BattleResultData pData)
        {
            if (isPreparing)
            {
                // leaving battle before it even starts, just exit battle as if battle never started
                OnExitBattle();
            }
            else
            {
                SetFinishedBattle(pData);
            }
        }

        /// <summary>
        /// Does two separate jobs each frame: it ticks the countdown and plays any results that are
        /// waiting for the effect to load.
        /// </summary>
        private void Update()
        {
            if (timeLeftTimeStamp > 0)
            {
                // With a stamp of 1000 and a current time of 940, the label shows 60 seconds; once
                // the difference reaches 0 or less, the label shows 0 and the stamp is cleared, so
                // the countdown stops.
                int timeLeft = timeLeftTimeStamp - (int)Time.GetCurrentTimeStampSec();
                if (timeLeft > 0)
                {
                    BattleTimeLabel.text = UIUtil.GetTimeString(timeLeft);
                }
                else
                {
                    BattleTimeLabel.text = UIUtil.GetTimeString(0);
                    timeLeftTimeStamp = 0;
                }
            }
            
            // Results are played only once, because waitingResults is cleared right after Play.
            if(waitingResults != null && battleResultsFX != null)
            {
                battleResultsFX.SetData(waitingResults.flames, waitingResults.progress, waitingResults.money, waitingResults.booze, waitingResults.cred, waitingResults.shards, waitingResults.exp);
                battleResultsFX.Play();
                waitingResults = null;
            }
        }

        /// <summary>
        /// The deploy and casualty helpers fetch the item at a given index from their list through
        /// UIUtil.GetItem under the given grid root, then fill it.
        /// </summary>
        private void SetDeploySoldier(int pSoldierID, int pSoldierLevel, int pAmount, int index)
        {
            DeployUnitItem item = UIUtil.GetItem(deployUnitList, index, DeployItemRoot.gameObject, DeployUnitPrefab);
            item.SetSoldier(pSoldierID, pSoldierLevel, pAmount);
        }

        private void SetDeployHero(int pHeroID, int pLevel, int pServerIndexId, bool pIsUsed, int index)
        {
            DeployUnitItem item = UIUtil.GetItem(deployUnitList, index, DeployItemRoot.gameObject, DeployUnitPrefab);
            item.SetHero(pHeroID, pLevel, pServerIndexId, pIsUsed);
        }

        private void SetCasualtySoldier(List<CasualtyItem> pList, UIGrid pItemRoot, int pSoldierID, int pSoldierLevel, int pAmount, int index)
        {
            CasualtyItem item = UIUtil.GetItem(pList, index, pItemRoot.gameObject, CasualtyItemPrefab);
            item.SetSoldier(pSoldierID, pSoldierLevel, pAmount);
        }

        private void SetCasualtyHero(List<CasualtyItem> pList, UIGrid pItemRoot, int pHeroID, int pLevel, int index)
        {
            CasualtyItem item = UIUtil.GetItem(pList, index, pItemRoot.gameObject, CasualtyItemPrefab);
            item.SetHero(pHeroID, pLevel);
        }

        private void SetCasualtyMagic(List<CasualtyItem> pList, UIGrid pItemRoot, int pMagicID, int index)
        {
            CasualtyItem item = UIUtil.GetItem(pList, index, pItemRoot.gameObject, CasualtyItemPrefab);
            item.SetMagic(pMagicID);
        }

        /// <summary>
        /// Resets the HUD to the main view with every optional section hidden, stops the countdown,
        /// clears the magic slots and empties the deploy list.
        /// </summary>
        private void SetViewingPlayer()
        {
            NGUITools.SetActive(BattleMainHUDRoot,      true);
            NGUITools.SetActive(BattleFinishedHUDRoot,  false);
            NGUITools.SetActive(DefeatPenaltyRoot,      false);
            NGUITools.SetActive(NextEnemyRoot,          false);
            NGUITools.SetActive(BattleProgressRoot,     false);
            NGUITools.SetActive(LootRoot,               false);

            timeLeftTimeStamp = 0;
            BattleButtonTitleLabel.text                 = TextHelper.GetText(1848);
            BattleTimeTitleLabel.text                   = string.Empty;
            BattleTimeLabel.text                        = string.Empty;
            for (int i = 0; i < MagicArray.Length; ++i )
                MagicArray[i].SetData(-1);
            UIUtil.TrimList(deployUnitList, 0);
        }

        /// <summary>
        /// The PVP pre-battle layout shows the penalty, next-opponent and loot sections but hides
        /// progress; PVPOpenedNotificationHandler then changes next-opponent visibility to match
        /// the opponent choice.
        /// </summary>
        private void SetSpectatorForPVP()
        {
            NGUITools.SetActive(BattleMainHUDRoot,      true);
            NGUITools.SetActive(BattleFinishedHUDRoot,  false);

            BattleButtonTitleLabel.text                 = TextHelper.GetText(1504);
            BattleTimeTitleLabel.text                   = TextHelper.GetText(1501);

            NGUITools.SetActive(DefeatPenaltyRoot,      true);
            NGUITools.SetActive(NextEnemyRoot,          true);
            NGUITools.SetActive(BattleProgressRoot,     false);
            NGUITools.SetActive(LootRoot,               true);
        }

        private void SetSpectatorForMission()
        {
            NGUITools.SetActive(BattleMainHUDRoot,      true);
            NGUITools.SetActive(BattleFinishedHUDRoot,  false); 

            BattleButtonTitleLabel.text                 = TextHelper.GetText(1504);
            BattleTimeTitleLabel.text                   = TextHelper.GetText(1501);
            SetEnemyName(string.Empty);

            NGUITools.SetActive(DefeatPenaltyRoot,      false);
            NGUITools.SetActive(NextEnemyRoot,          false);
            NGUITools.SetActive(BattleProgressRoot,     false);
            NGUITools.SetActive(LootRoot,               true);
        }

        /// <summary>
        /// Once the battle has started, the progress section is shown and the next-opponent section
        /// is hidden, because a new opponent can only be chosen before the start.
        /// </summary>
        private void SetInBattleForPVP()
        {
            NGUITools.SetActive(BattleMainHUDRoot,      true);
            NGUITools.SetActive(BattleFinishedHUDRoot,  false);

            BattleButtonTitleLabel.text                 = TextHelper.GetText(1504);
            BattleTimeTitleLabel.text                   = TextHelper.GetText(1502);

            NGUITools.SetActive(DefeatPenaltyRoot,      true);
            NGUITools.SetActive(NextEnemyRoot,          false);
            NGUITools.SetActive(BattleProgressRoot,     true);
            NGUITools.SetActive(LootRoot,               true);
        }

        private void SetInBattleForMission()
        {
            NGUITools.SetActive(BattleMainHUDRoot,      true);
            NGUITools.SetActive(BattleFinishedHUDRoot,  false);

            BattleButtonTitleLabel.text                 = TextHelper.GetText(1504);
            BattleTimeTitleLabel.text                   = TextHelper.GetText(1502);
            SetEnemyName(string.Empty);

            NGUITools.SetActive(DefeatPenaltyRoot,      false);
            NGUITools.SetActive(NextEnemyRoot,          false);
            NGUITools.SetActive(BattleProgressRoot,     true);
            NGUITools.SetActive(LootRoot,               true); 
        }

        /// <summary>
        /// Shows the results screen and blocks finger gestures until OnExitButtonPress clears the
        /// block.
        /// </summary>
        private void SetFinishedBattle(BattleResultData pData)
        {
            NGUITools.SetActive(BattleMainHUDRoot,      false);
            NGUITools.SetActive(BattleFinishedHUDRoot,  true);
            FingerGesturesController.Instance.IgnoreGestures = true;

            int flameCount          = UIUtil.GetFlameCount(pData.StarsEarned);
            // The progress is the StarsEarned value modulo 128; for example, 195 gives 67.
            int progressPercent     = pData.StarsEarned % 128;

            // hand off to header battle results visual effect, to be played when it'd ready
            if (battleResultsFX != null)
            {
                battleResultsFX.SetData(flameCount, progressPercent, pData.EarnedMoney, pData.EarnedCrystal, pData.EarnedHonorPoints, pData.EarnedShards, pData.EarnedHeroExperience);
                battleResultsFX.Play();
            }
            else
            {
                // If the effect is not loaded yet, the figures are kept, and Update plays them on
                // the first frame after the effect arrives.
                waitingResults = new ResultsData();
                waitingResults.Set(flameCount, progressPercent, pData.EarnedMoney, pData.EarnedCrystal, pData.EarnedHonorPoints, pData.EarnedShards, pData.EarnedHeroExperience);
            }

            // switch "my" and "enemies" because in server data, my perspective is as the defender
            if (pData.FinishFlag == BattleResultData.Finishing.Defender)
            {
                SetDefendersCasualty(myCasualtyList, MyLossesItemRoot, pData);
                SetAttackersCasualty(enemyCasualtyList, EnemyLossesItemRoot, pData);
            }
            else
            {
                SetAttackersCasualty(myCasualtyList, MyLossesItemRoot, pData);
                SetDefendersCasualty(enemyCasualtyList, EnemyLossesItemRoot, pData);
            }
            // Both grids are repositioned and both scroll views reset after refilling, so each
            // list starts from the top.
            MyLossesItemRoot.Reposition();
            EnemyLossesItemRoot.Reposition();

            MyLossesScrollPanel.ResetPosition();
            EnemyLossesScrollPanel.ResetPosition();

            // A forced finish also opens an info popup over the results screen.
            if (pData.FinishFlag == BattleResultData.Finishing.Forced)
            {
                InfoPopup.OpenWindow(TextHelper.GetText(68), TextHelper.GetText(76));
            }
        }

        /// <summary>
        /// Fills a casualty list in the order soldiers, heroes, magic, with one running index; for
        /// example, 2 soldier types, 1 hero and 1 magic use indices 0-1, 2 and 3, and the list is
        /// trimmed to 4.
        /// </summary>
        private void SetAttackersCasualty(List<CasualtyItem> pList, UIGrid pRoot, BattleResultData pData)
        {
            int index = 0;
            UIUtil.TrimList(pList, pData.AttackerSoldierLost.Count + pData.AttackerHeroLost.Count + pData.AttackerMagicLost.Count);

            foreach (var soldierInfo in pData.AttackerSoldierLost)
            {
                SetCasualtySoldier(pList, pRoot, soldierInfo.Key, pData.GetAttackerSoldierLevel(soldierInfo.Key), soldierInfo.Value, index);
                ++index;
            }

            foreach (var heroInfo in pData.AttackerHeroLost)
            {
                SetCasualtyHero(pList, pRoot, heroInfo.Key, heroInfo.Value, index);
                ++index;
            }

            foreach (var magicInfo in pData.AttackerMagicLost)
            {
                SetCasualtyMagic(pList, pRoot, magicInfo, index);
                ++index;
            }
        }

        /// <summary>
        /// Defender losses include only soldiers and heroes, so the list is trimmed to their
        /// combined count and has no magic items.
        /// </summary>
        private void SetDefendersCasualty(List<CasualtyItem> pList, UIGrid pRoot, BattleResultData pData)
        {
            int index = 0;
            UIUtil.TrimList(pList, pData.DefenderSoldierLost.Count + pData.DefenderHeroLost.Count);

            foreach (var soldierInfo in pData.DefenderSoldierLost)
            {
                SetCasualtySoldier(pList, pRoot, soldierInfo.Key, pData.GetDefenderSoldierLevel(soldierInfo.Key), soldierInfo.Value, index);
                ++index;
            }

            foreach (var heroInfo in pData.DefenderHeroLost)
            {
                SetCasualtyHero(pList, pRoot, heroInfo.Key, heroInfo.Value, index);
                ++index;
            }
        }
        
        /// <summary>
        /// N0 formats with group separators of the current culture and no decimals, such as
        /// 1,234,567.
        /// </summary>
        private void SetLoot(int pMoney, int pBooze, int pCred)
        {
            MoneyLootLabel.text = pMoney.ToString("N0");
            BoozeLootLabel.text = pBooze.ToString("N0");
            CredLootLabel.text  = pCred .ToString("N0");
        }

        /// <summary>
        /// The penalty section is hidden when the value is 0 and shown otherwise, whatever the
        /// current layout had set.
        /// </summary>
        private void SetPenalty(int pPenalty)
        {
            DefeatPenaltyCredAmountLabel.text   = pPenalty.ToString("N0");
            bool show                           = pPenalty != 0;
            DefeatPenaltyRoot.SetActive(show);
        }

        private void SetEnemyName(string pName)
        {
            EnemyNameLabel.text                 = pName;
        }

        private void SetTimeLeft(int pTime)
        {
            BattleTimeLabel.text                = UIUtil.GetTimeString(pTime);
        }

        private void SetNextCost(int pCost)
        {
            NextEnemyCostLabel.text             = pCost.ToString("N0");
        }

        /// <summary>
        /// The fraction is floored after scaling, so 0.456 shows as 45 percent.
        /// </summary>
        private void SetProgress(float pProgressPercent, int pFlameCount)
        {
            BattleProgressPercentLabel.text     = TextHelper.AddPercentSign(Mathf.FloorToInt(pProgressPercent * 100));

            for (int i = 0; i < BattleProgressFlames.Length; i ++)
                NGUITools.SetActive(BattleProgressFlames[i], i < pFlameCount);
        }

        /// <summary>
        /// Only sends a finish request for the current battle type; the HUD changes when the
        /// matching finished notification comes back.
        /// </summary>
        public void OnEndBattleButtonPress()
        {
            if ( isPVPBattle )
            {
                NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_FINISH" );
            }
            else
            {
                NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_FINISH" );
            }
        }

        /// <summary>
        /// Decides whether the next opponent can be paid for in gold, or in gems covering the gold
        /// shortfall, and enables or disables the next button to match.
        /// </summary>
        private bool CheckIfPlayerCanAttack()
        {
            bool isEnoughResources = true;
            if ( playerDataContainer.Data.Gold < playerDataContainer.Data.PvpBattleCost ) 
            {
                // Integer division, so MaxGold must not be 0; for example, a cost of 10000 with
                // MaxGold 4000 gives 2.
                int exchangeRate = playerDataContainer.Data.PvpBattleCost / playerDataContainer.Data.MaxGold;
                int gemSum = 0;
                //See LootGoldPopup.OnGoldToGems for more details
                if ( exchangeRate > 1 )
                {
                    // With a cost of 10000 and a rate of 2, this gives (int)4.5 = 4, and then
                    // 4*2+1 = 9 gems; with a cost of 3000 and a rate of 0, the else branch gives
                    // (int)(2.25+1) = 3.
                    gemSum = (int)( (float)playerDataContainer.Data.PvpBattleCost / 2000 * 0.6f * 1.5 );
                    gemSum = gemSum * exchangeRate + 1; //This seems to make the numbers on this dialog agree with those on the purchase dialog
                }
                else
                    //see C2GS_BuyGoldLogic.cs(which will be called by server at the time of writing)
                    gemSum = (int)( ((float)playerDataContainer.Data.PvpBattleCost / 2000 * ( 1 - exchangeRate * 0.4f ) * 1.5) + 1); //number 0.4 is Database.GetDefaultGoldExchangeRate
                // Attacking is refused only when gold falls short and gems are below the computed
                // sum.
                if ( playerDataContainer.Data.Gems < gemSum )
                    isEnoughResources = false;
            }
            UIUtil.SetButtonEnabled(ButtonBattleNext, isEnoughResources);
            return isEnoughResources;
        }

        /// <summary>
        /// With enough gold it proceeds at once; otherwise it opens a gem prompt for the gold gap
        /// only when the check passes, and does nothing further when it fails.
        /// </summary>
        public void OnNextEnemyButtonPress()
        {
            if (!isExitingBattle)
            {
                if ( playerDataContainer.Data.Gold < playerDataContainer.Data.PvpBattleCost ) 
                {
                    if ( CheckIfPlayerCanAttack() )
                    {
                        // The gap is the missing gold; a cost of 10000 with 7000 gold gives 3000.
                        int gapCount       = playerDataContainer.Data.PvpBattleCost - playerDataContainer.Data.Gold;
                        CostPromptPopup.OpenPVPNextWithGemsWindow(gapCount, OnStillBattleWithPayGoldCallback);
                    }
                    return;
                }
                OnStillBattleWithPayGoldCallback(true);
            }
        }

        /// <summary>
        /// Called with true directly when gold suffices, or from the cost prompt with its outcome.
        /// </summary>
        private void OnStillBattleWithPayGoldCallback(bool hasEnoughResources)
        {
            if (hasEnoughResources)
            {
                // The battle input is told the battle is over before the loading screen opens; the
                // HUD is destroyed and the context replaced only inside the loading callback.
                isExitingBattle = true;
                PVPBattleContext battleContext = GameContextManager.Instance.GetCurrentContext<PVPBattleContext>();
                if (battleContext != null)
                    battleContext.BattleManager.InputController.OnBattleOver();
                
                LoadingSection.OpenWindow(() =>
                {
                    NGUITools.Destroy(HUDRoot);
                    // A new PVP context built with -1 replaces the current one instead of being
                    // pushed on top of it.
                    PVPBattleContext context = new PVPBattleContext(-1);
                    GameContextManager.Instance.ReplaceContext(context);
                });
            }
            else
            {
                OverScreenText.Push(TextHelper.GetText(1630), false, false);
            }
        }

        /// <summary>
        /// Clears the gesture block set by SetFinishedBattle before running the close action.
        /// </summary>
        public void OnExitButtonPress()
        {
            FingerGesturesController.Instance.IgnoreGestures = false;
            if (closeAction != null)
                closeAction();
        }

        /// <summary>
        /// Pops the battle context, destroys the HUD and completes the troops and missions tutorial
        /// steps if either is in progress.
        /// </summary>
        public void OnExitBattle()
        {
            if (!isExitingBattle)
            {
                isExitingBattle = true;
                GameContextManager.Instance.PopContext();
                NGUITools.Destroy(HUDRoot);

                CheckCompleteBattleTutorials(TutorialManager.GameTutorial.TROOPS);
                CheckCompleteBattleTutorials(TutorialManager.GameTutorial.MISSIONS);
            }
        }

        /// <summary>
        /// Destroys the HUD without touching the game context, because a report is viewed without a
        /// battle context being pushed.
        /// </summary>
        public void OnExitReport()
        {
            // once player is viewing a battle report from an email, we need to notify UI managers to close on their side
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_FINISHED_VIEWING_RESULTS");

            NGUITools.Destroy(HUDRoot);
        }

        /// <summary>
        /// Both checks must pass: some tutorial must be in progress, and it must be this step.
        /// </summary>
        private void CheckCompleteBattleTutorials(TutorialManager.GameTutorial pTutorialStep)
        {
            if (TutorialManager.Instance.IsTutorialInProgress() && TutorialManager.Instance.IsTutorialInProgress(pTutorialStep))
            {
                // mark off the tutorial for the battle that was just played
                NotificationCenter.Instance.Notify<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP", pTutorialStep);
            }
        }

        /// <summary>
        /// The null check lets this notification arrive after the HUD has already been destroyed by
        /// another exit path.
        /// </summary>
        private void OnDestroyUi()
        {
            if (HUDRoot != null)
            {
                NGUITools.Destroy(HUDRoot);
            }
        }

        /// <summary>
        /// Destroys the shared results effect here as well, so the next battle waits for a freshly
        /// loaded one.
        /// </summary>
        private void OnDestroy()
        {
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_GAMESERVER_LOGINRESP>(OnMessageReceived_MSG_GAMESERVER_LOGINRESP);

            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
            NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_OPENED", MissionOpenedNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_STARTED", MissionStartedNotificationHandler);            
            NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler); 
            NotificationCenter.Instance.RemoveListener<int, string, bool>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", PVPOpenedNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_STARTED", PVPStartedNotificationHandler);
            NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_DESTROY_UI", OnDestroyUi);
            NotificationCenter.Instance.RemoveListener<MSG_RESP_READEMAIL>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_READEMAIL", ReadEmailNotificationHandler);
            NotificationCenter.Instance.RemoveListener<BattleResutlsFX>("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", OnBattleResultsFXLoad);

            if (battleResultsFX != null)
            {
                battleResultsFX.Destroy();
                battleResultsFX = null;
            }

            // The containers are only bound when a battle was opened, so each is checked before
            // unsubscribing.
            if(armyDataContainer != null)
                armyDataContainer.OnDataChanged -= ArmyDataChangeHandler;
            if(battleDataContainer != null)
                battleDataContainer.OnDataChanged -= BattleDataChangeHandler;
        }

        // Contains the results of just-completed battle data containing enough to appropriately populate the battle results visual effect
        private class ResultsData
        {
            /// <summary>
            /// The fields mirror the argument order of BattleResutlsFX.SetData, which Update passes
            /// them to in the same order.
            /// </summary>
            public int flames;
            public int progress;
            public int money;
            public int booze;
            public int cred;
            public int shards;
            public int exp;

            /// <summary>
            /// Stores the values exactly as given; Update reads them once and then drops the
            /// object.
            /// </summary>
            public void Set(int pFlames, int pProgress, int pMoney, int pBooze, int pCred, int pShards, int pExp)
            {
                flames      = pFlames;
                progress    = pProgress;
                money       = pMoney;
                booze       = pBooze;
                cred        = pCred;
                shards      = pShards;
                exp         = pExp;
            }
        }
    }
}
