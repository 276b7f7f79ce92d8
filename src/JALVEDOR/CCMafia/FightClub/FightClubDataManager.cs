/*
 * Holds the client side of fight club data. It turns server racing messages into two shared data
 * objects published through DataCenter, one for the fight club screen and one for the battle HUD,
 * and calls NotifyChange after updating them. Requests go out in reply to REQUEST_RACING_INFO and
 * REQUEST_RACING_BATTLE notifications. The info response rebuilds the hero list, defense
 * deployment, enemy list and report list, and a successful battle response raises ENTER with the
 * stored opponent id. Deployment and selection notifications from the UI are forwarded to the HUD
 * data, and Create must run before Instance returns anything.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;


using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;

using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.GameContext;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.Network;

using JALVEDOR.UI;
using JALVEDOR.CCMafia.Audio;
using System.Linq;

namespace JALVEDOR.CCMafia.FightClub {

    /// <summary>
    /// This class is in charge of sharing data regarding the Fight Club
    /// </summary>
    public class FightClubDataManager {

        /// <summary>
        /// Marks that no battle request is pending; OpponentId returns to it after a successful
        /// battle response.
        /// </summary>
        private const int INVALID_ID = -1;
        private static FightClubDataManager instance;

        /// <summary>
        /// Set when a battle is requested and read when its response arrives; the response's own
        /// ObjUserId is used only for the enemy name lookup.
        /// </summary>
        private long OpponentId = INVALID_ID;

        /// <summary>
        /// True from sending an info request until its response is handled.
        /// </summary>
        public bool IsAwaitingData { get; private set; }

        private JALVEDOR.CCMafia.SharedData.FightClubBattleHudData fightClubBattleHudData;
        private DataContainer<JALVEDOR.CCMafia.SharedData.FightClubBattleHudData> fightClubBattleHudDataContainer;
        private DataContainer<JALVEDOR.CCMafia.SharedData.PlayerHeroData> playerHeroDataContainer;

        private JALVEDOR.CCMafia.SharedData.FightClubData fightClubData { get; set; }
        private DataContainer<JALVEDOR.CCMafia.SharedData.FightClubData> fightClubDataContainer;
        private DataContainer<PlayerData> playerDataContainer;

        public FightClubDataManager() {
            CCMafiaServerConnection gameServerClient = CCMafiaServerConnection.Instance;
            // All three message handlers are registered for the game connection state.
            gameServerClient.RegisterOnMessageReceivedDelegate<MSG_RESP_RACINGINFO>(
                this.OnMessageReceived_MSG_RESP_RACINGINFO,
                CCMafiaServerConnection.StateGame);

            gameServerClient.RegisterOnMessageReceivedDelegate<MSG_RESP_ADDRACINGNUM>(
                this.OnMessageReceived_MSG_RESP_ADDRACINGNUM,
                CCMafiaServerConnection.StateGame);

            gameServerClient.RegisterOnMessageReceivedDelegate<MSG_RESP_RACINGBATTLE>(
                this.OnMessageReceived_MSG_RESP_RACINGBATTLE,
                CCMafiaServerConnection.StateGame);

            NotificationCenter.Instance.AddListener<int, JALVEDOR.CCMafia.FightClub.FightClubConsts.DeploymentPosition>(FightClubContextNotification.DEPLOY_SUCCESS, this.OnHeroDeploy);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.CLEAR_DEPLOYMENT, this.OnClearDeployment);
            NotificationCenter.Instance.AddListener<int, bool>(FightClubContextNotification.SELECT_ITEM, this.OnSelectItem);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.REQUEST_RACING_INFO, this.OnRequestInfo);
            NotificationCenter.Instance.AddListener<long>(FightClubContextNotification.REQUEST_RACING_BATTLE, this.OnRequestRacingBattle);
            this.fightClubBattleHudData = new SharedData.FightClubBattleHudData();
            // Published under fixed names so other code can fetch the same instances through
            // DataCenter.
            this.fightClubBattleHudDataContainer = DataCenter.Instance.CreateData("JALVEDOR.SharedData.FightClubBattleHudData", this.fightClubBattleHudData);
            this.fightClubData = new JALVEDOR.CCMafia.SharedData.FightClubData();
            this.fightClubDataContainer = DataCenter.Instance.CreateData("JALVEDOR.SharedData.FightClubData", this.fightClubData);
            // These two containers are fetched rather than created; ParseFightClubData and
            // InitFightClubBattleHudHeroList read through them later.
            this.playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
            this.playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
            // Honor values and road paths are copied from game data once, at construction.
            this.InitRoadInformation();
        }

        /// <summary>
        /// Returns the unique instance for the FightClubDataManager
        /// </summary>
        public static FightClubDataManager Instance {
            get {
                // Returns null until Create has run; the getter never creates the instance.
                return FightClubDataManager.instance;
            }
        }

        /// <summary>
        /// This method instantiates the FightClubDataManager
        /// </summary>
        public static void Create() {
            if (FightClubDataManager.instance == null) {
                FightClubDataManager.instance = new FightClubDataManager();
            }
        }

        /// <summary>
        /// Clears all the shared data content
        /// </summary>
        public void Clear() {
            // Each reset is followed by NotifyChange so observers see the emptied data.
            this.fightClubBattleHudData.Clear();
            this.fightClubBattleHudDataContainer.NotifyChange();

            this.fightClubData.Clear();
            this.fightClubDataContainer.NotifyChange();
        }

        private void OnMessageReceived_MSG_RESP_RACINGINFO(IMessage pMessage) {
            SopDebugLog.Log("###############OnMessageReceived_MSG_RESP_RACINGINFO");
            MSG_RESP_RACINGINFO respRacinginfo = NetMsg.Cast<MSG_RESP_RACINGINFO>(pMessage);
            // Cleared before parsing, so the flag is already false while the data is being filled.
            this.IsAwaitingData = false;
            this.ParseFightClubData(respRacinginfo);
        }

        private void OnMessageReceived_MSG_RESP_RACINGBATTLE(IMessage pMessage) {
            SopDebugLog.Log("###############OnMessageReceived_MSG_RESP_RACINGBATTLE");
            MSG_RESP_RACINGBATTLE respRacingbattle = NetMsg.Cast<MSG_RESP_RACINGBATTLE>(pMessage);
            // The response is stored in the HUD data before the error check, so failed responses
            // are kept as well.
            this.fightClubBattleHudData.SetLastRacingBattle(respRacingbattle);
            // Codes 1 to 3 each map to a text shown as an overlay; any other nonzero code leaves
            // msg empty and shows nothing.
            if(respRacingbattle.ErrorCode != 0) {
                string msg = string.Empty;
                if(respRacingbattle.ErrorCode == 1) // user none
                {
                    msg = TextHelper.GetText(60318);
                }
                else if(respRacingbattle.ErrorCode == 2) // obj user none
                {
                    msg = TextHelper.GetText(60319);
                }
                else if(respRacingbattle.ErrorCode == 3) // max zero
                {
                    msg = TextHelper.GetText(34142);
                }
                
                if (!string.IsNullOrEmpty(msg)) {
                    OverScreenText.Push(msg, false, false);
                }
            }
            else {
                // The lookup uses the enemy list from the last info response; if the opponent is
                // missing, the HUD enemy name is not set and no HUD change is sent.
                RacingEnemyEntity enemyEntity = this.fightClubData.GetEnemyEntity(respRacingbattle.ObjUserId);
                if (enemyEntity != null) {
                    this.fightClubBattleHudData.SetEnemyName(enemyEntity.Name);
                    this.fightClubBattleHudDataContainer.NotifyChange();
                }
                // ENTER carries the id stored by OnRequestRacingBattle and this response's report
                // id; FightClubContextManager handles it.
                NotificationCenter.Instance.Notify(FightClubContextNotification.ENTER, this.OpponentId, respRacingbattle.ReportId);
                this.OpponentId = INVALID_ID;
            }
        }

        /// <summary>
        /// Only the index is used; the position argument is not passed on.
        /// </summary>
        private void OnHeroDeploy(int pIndexId, FightClubConsts.DeploymentPosition pPosition) {
            SopDebugLog.Log("###############OnHeroDeploy heroid:" + pIndexId);
            this.fightClubBattleHudData.DeployItemToBattle(pIndexId, true);
            this.fightClubBattleHudDataContainer.NotifyChange();
        }

        private void OnSelectItem(int pHeroId, bool pSelected) {
            this.fightClubBattleHudData.DeployItem(pHeroId, pSelected);
            this.fightClubBattleHudDataContainer.NotifyChange();
        }

        private void OnClearDeployment() {
            this.fightClubBattleHudData.ClearDeployment();
            this.fightClubBattleHudDataContainer.NotifyChange();
        }

        private void InitRoadInformation() {
            int loseHonor = GameData.Instance.ArenaRoadData.Losehonor;
            this.fightClubBattleHudData.SetLoseHonor(loseHonor);
            int winHonor = GameData.Instance.ArenaRoadData.Winhonor;
            this.fightClubBattleHudData.SetWinHonor(winHonor);
            // The road count comes from the HUD data, and each road index is looked up in
            // ArenaRoadData with the same index.
            for (int roadIdx = 0; roadIdx < this.fightClubBattleHudData.GetRoadTypeCount(); roadIdx++) {
                ArenaRoadData arenaRoadData = GameData.Instance.ArenaRoadData.GetRoad(roadIdx);
                for (int posIdx = 0; posIdx < arenaRoadData.Path.Length; posIdx++) {
                    this.fightClubBattleHudData.AddRoadPosition(roadIdx, arenaRoadData.Path[posIdx].X, arenaRoadData.Path[posIdx].Y);
                }
            }
        }

        private void OnMessageReceived_MSG_RESP_ADDRACINGNUM(IMessage pMsg) {
            SopDebugLog.Log("###############OnMessageReceived_MSG_RESP_ADDRACINGNUM");
            MSG_RESP_ADDRACINGNUM pMessage = NetMsg.Cast<MSG_RESP_ADDRACINGNUM>(pMsg);
            // Updates only the chances and refresh time, then notifies the fight club data
            // observers.
            this.fightClubData.SetBattleChances(pMessage.RacingNum);
            this.fightClubData.SetRacingRefreshTime(pMessage.RacingRefreshTime);
            this.fightClubDataContainer.NotifyChange();
        }

        private string GetFormatTimeString(int pTime) {
            return TextHelper.FormateTimeTrim(pTime, 5);
        }

        private string GetTextString(int pNumber) {
            return TextHelper.GetText(pNumber);
        }

        /// <summary>
        /// Parse and update the fight club data
        /// </summary>
        /// <param name="pMsg"></param>
        private void ParseFightClubData(MSG_RESP_RACINGINFO pMsg) {
            // Player's hero list
            this.InitFightClubBattleHudHeroList(pMsg);

            // InitFightClubBattleHudHeroList above starts with ClearData, so the defense marks set
            // further down must come after it or they would be wiped.
            this.fightClubData.SetRankingId(pMsg.RankId);
            this.fightClubData.SetRewardValue(pMsg.RewardValue);
            // Honor is taken from the player data container, not from the message.
            this.fightClubData.SetHonorPoint(this.playerDataContainer.Data.Honor);
            this.fightClubData.SetRacingRewardTime(pMsg.RacingRewardTime);
            this.fightClubData.SetBattleChances(pMsg.RacingNum);
            this.fightClubData.SetRacingRefreshTime(pMsg.RacingRefreshTime);

            // Deployment
            this.fightClubData.ClearFriendlyDefenseHeroes();
            // HeroLen bounds the loop; HeroData entries past it are ignored.
            for (int i = 0; i < pMsg.HeroLen; i++) {
                this.fightClubData.AddFriendlyDefenseHero(pMsg.HeroData[i]);
                // Each defense hero is flagged in the HUD by its hero id.
                this.fightClubBattleHudData.DeployItemToDefense(pMsg.HeroData[i].HeroId, true);
            }

            // Enemy Hero List
            this.fightClubData.ClearRacingEnemyList();
            for (int i = 0; i < pMsg.EnemyLen; i++) {
                RacingEnemyEntity racingEnenyEntity = new RacingEnemyEntity();
                racingEnenyEntity.UserId = pMsg.EnemyData[i].UserId;
                // An enemy whose head hero id is not in game data keeps its default icons.
                HeroData headHeroData = GameData.Instance.HeroData.GetHeroData((int)pMsg.EnemyData[i].HeadHeroid);
                // When the head hero id is not found in game data, the enemy keeps its default
                // icons.
                if (headHeroData != null) {
                    racingEnenyEntity.IconA = headHeroData.IconA;
                    racingEnenyEntity.IconS = headHeroData.IconS;
                }
                racingEnenyEntity.RankId = pMsg.EnemyData[i].RankId;
                racingEnenyEntity.BattlePower = pMsg.EnemyData[i].BattlePower;
                racingEnenyEntity.HeadHeroId = pMsg.EnemyData[i].HeadHeroid;
                racingEnenyEntity.HeroLen = pMsg.EnemyData[i].HeroLen;
                racingEnenyEntity.BuildingLevel = pMsg.EnemyData[i].BuildingLevel;
                racingEnenyEntity.HeroData = pMsg.EnemyData[i].HeroData;
                try {
                    // If decoding throws, the exception is swallowed and Name keeps its default.
                    racingEnenyEntity.Name = Encoding.UTF8.GetString(pMsg.EnemyData[i].Name, 0, Text.GetCStringSize(pMsg.EnemyData[i].Name));
                }
                catch (Exception) {
                }
                this.fightClubData.UpdateEnemyHeroData(racingEnenyEntity);
            }

            this.fightClubData.ClearRacingReportList();
            // Runs from the last report to the first, so with ReportLen 3 the reports reach
            // UpdateRacingReportData in the order 2, 1, 0.
            for (int i = pMsg.ReportLen - 1; i >= 0; i--) {
                RacingReportEntity racingReportEntity = new RacingReportEntity();
                racingReportEntity.ReportId = pMsg.ReportData[i].ReportId;
                racingReportEntity.Time = pMsg.ReportData[i].Time;
                try {
                	racingReportEntity.Name = Encoding.UTF8.GetString(pMsg.ReportData[i].Name, 0, Text.GetCStringSize(pMsg.ReportData[i].Name));
                }
                catch (Exception) {
                }
                racingReportEntity.RankChange = pMsg.ReportData[i].RankChange;
                string txtContent = string.Empty;

                //Type: 0----attack 1----restore
                string name = racingReportEntity.Name;
                // A time of 0 is formatted as 1; any other time is cast to int first.
                string strTime = this.GetFormatTimeString((racingReportEntity.Time==0)? 1:(int)racingReportEntity.Time);
                if (pMsg.ReportData[i].Type == 0) {
                    // A zero rank change picks a text with two arguments, time and name; a nonzero
                    // change adds the absolute change as a third argument.
                    if (pMsg.ReportData[i].RankChange == 0) {
						txtContent = string.Format(this.GetTextString(60307),  strTime, name);
                    }
                    else {
                        // Only the magnitude is passed, so rank changes of -4 and 4 produce the
                        // same number in the text.
                        txtContent = string.Format(this.GetTextString(60305), strTime, name, Mathf.Abs(pMsg.ReportData[i].RankChange));
                    }
                }
                else {
                    if (pMsg.ReportData[i].RankChange == 0) {
                        txtContent = string.Format(this.GetTextString(60306), strTime, name);
                    }
                    else {
                        txtContent = string.Format(this.GetTextString(60304), strTime, name, Mathf.Abs(pMsg.ReportData[i].RankChange));
                    }
                }

                racingReportEntity.txtContent = txtContent;
                this.fightClubData.UpdateRacingReportData(racingReportEntity);
            }

            // Both containers are notified once, after all updates.
            this.fightClubDataContainer.NotifyChange();
            this.fightClubBattleHudDataContainer.NotifyChange();
        }

        private void InitFightClubBattleHudHeroList(MSG_RESP_RACINGINFO pMsg) {
            // ClearData empties the HUD data first, so each call rebuilds the hero list from
            // scratch.
            this.fightClubBattleHudData.ClearData();
            this.fightClubBattleHudData.SetPlayerName(PlayerManager.Instance.PlayerName);
            this.fightClubBattleHudData.SetPlayerProgress(1);
            this.fightClubBattleHudData.SetHpEnemyProgress(1);

            Dictionary<int, HeroEntity> heroMap = this.playerHeroDataContainer.Data.GetHeroMap();
            HeroData heroData = null;
            Dictionary<int, HeroEntity> mark2HeroMap = new Dictionary<int, HeroEntity>();
            List<FightClubBattleHeroEntity> selectedHeroList = new List<FightClubBattleHeroEntity>();
            // Heroes are filtered, reduced to one per Mark and insertion-sorted into
            // selectedHeroList.
            foreach (HeroEntity heroEntity in heroMap.Values) {
                heroData = GameData.Instance.HeroData.GetHeroData(heroEntity.HeroID);
                // Heroes missing from game data are skipped.
                if (heroData == null) {
                    continue;
                }
                // Don't add if this hero is on the list of blacklisted hero
                if (heroData.UnFight == 1) {
                    continue;
                }
                // For a repeated Mark only the highest level survives, and on a tie the hero met
                // first stays; a replaced hero is removed from the HUD data by its server index
                // id.
                if (mark2HeroMap.ContainsKey(heroData.Mark)) {
                    HeroEntity heroEntityTemp = mark2HeroMap[heroData.Mark];
                    if (heroEntityTemp.Lvl >= heroEntity.Lvl) {
                        continue;
                    }
                    else {
                        this.fightClubBattleHudData.RemoveMarkHeroData(heroEntityTemp.ServerIndexId);
                    }
                }

                mark2HeroMap[heroData.Mark] = heroEntity;
                FightClubBattleHeroEntity fightClubBattleHero = new FightClubBattleHeroEntity();
                fightClubBattleHero.Id = heroEntity.ServerIndexId;
                fightClubBattleHero.Icon = heroData.IconS;
                fightClubBattleHero.Level = heroEntity.Lvl;
                fightClubBattleHero.TalentId = heroEntity.TalentId;
                fightClubBattleHero.HeroId = heroEntity.HeroID;
                fightClubBattleHero.Selected = false;
                fightClubBattleHero.Name = heroData.Name;
                fightClubBattleHero.Quality = heroData.Quality;
                // Keeps the list ordered by level, highest first, and at equal level by quality,
                // highest first. For example, into [level 5 quality 2, level 3 quality 1] a level
                // 5 quality 3 hero goes to index 0 and a level 4 hero goes to index 1.
                if (selectedHeroList.Count == 0) {
                    selectedHeroList.Add(fightClubBattleHero);
                }
                else {
                    bool added = false;
                    for (int i = 0; i < selectedHeroList.Count; i++) {
                        if ( fightClubBattleHero.Level > selectedHeroList[i].Level ) {
                            added = true;
                            selectedHeroList.Insert(i, fightClubBattleHero);
                            break;
                        }
                        else if ( fightClubBattleHero.Level == selectedHeroList[i].Level && ((int)fightClubBattleHero.Quality) >= ((int)selectedHeroList[i].Quality) ) {
                            added = true;
                            selectedHeroList.Insert(i, fightClubBattleHero);
                            break;
                        }
                    }
                    // A hero ranked below every entry goes to the end.
                    if(!added) {
                        selectedHeroList.Add(fightClubBattleHero);
                    }
                }
                this.fightClubBattleHudData.UpdateMarkHeroData(fightClubBattleHero);
            }

            // PositionIndex is the hero's place in the sorted list; an entry the HUD data no
            // longer returns, such as a hero replaced by one with the same Mark, is skipped but
            // still uses up its index.
            for(int i = 0; i < selectedHeroList.Count; ++i) {
                FightClubBattleHeroEntity fightClubBattleHero = this.fightClubBattleHudData.GetBattleHeroEntity(selectedHeroList[i].Id);
                if(fightClubBattleHero == null) {
                    continue;
                }
                fightClubBattleHero.PositionIndex = i;
                this.fightClubBattleHudData.UpdateMarkHeroData(fightClubBattleHero);
            }

            selectedHeroList.Clear();

            // deploy hero
            int defaultSelectedHeroId = -1;
            int serverId = -1;
            int positionIndex = -1;
            // For each hero the server reports as deployed, the matching kept player hero is found
            // by hero id and its Position is set to the reported Pos.
            for (int i = 0; i < pMsg.HeroLen; ++i) {
                serverId = -1;
                positionIndex = pMsg.HeroData[i].Pos;
                foreach (HeroEntity heroEntity in mark2HeroMap.Values) {
                    if (heroEntity.HeroID == pMsg.HeroData[i].HeroId) {
                        // serverId stays -1 when no kept hero has that hero id.
                        serverId = heroEntity.ServerIndexId;
                        break;
                    }
                }

                FightClubBattleHeroEntity fightClubBattleHero = this.fightClubBattleHudData.GetBattleHeroEntity(serverId);
                if(fightClubBattleHero != null) {
                    fightClubBattleHero.Position = positionIndex;
                    this.fightClubBattleHudDataContainer.Data.UpdateMarkHeroData(fightClubBattleHero);
                }
                if(defaultSelectedHeroId == -1 && serverId != -1) {
                    defaultSelectedHeroId = serverId;
                }
            }

            this.fightClubBattleHudDataContainer.NotifyChange();
        }

        private void OnRequestInfo() {
            MSG_REQUEST_RACINGINFO msg = MsgFactory.Create<MSG_REQUEST_RACINGINFO>();
            msg.UserId = AuthManager.Instance.UserID;
            CCMafiaServerConnection.Instance.SendMessage(msg);

            // Set after sending and cleared by the info response handler.
            this.IsAwaitingData = true;
        }

        private void OnRequestRacingBattle(long pOpponentID) {
            // Stored before sending so the response handler can pass it on with ENTER.
            this.OpponentId = pOpponentID;
            MSG_REQUEST_RACINGBATTLE msg = MsgFactory.Create<MSG_REQUEST_RACINGBATTLE>();
            msg.UserId = AuthManager.Instance.UserID;
            msg.ObjUserId = pOpponentID;
            CCMafiaServerConnection.Instance.SendMessage(msg);
            // The HUD deployment is cleared as soon as the request goes out, without waiting for
            // the response.
            ResetDepoy();
        }

        private void ResetDepoy() {
            this.fightClubBattleHudDataContainer.Data.ClearDeployment();
            this.fightClubBattleHudDataContainer.NotifyChange();
        }
    }
}
