/*
 * Runs the client side of a player-versus-player raid. It asks the server for an opponent, builds
 * the opponent's base from the reply messages, times a preparation phase, and reports every loss,
 * hero deployment and theft back to the server until a finish reply arrives. Base-data replies are
 * used only when their UserId matches ObjUserId, which the battle-player reply to
 * PrepareForPVPBattle sets. The hero-info and soldier-level replies fill lookup maps that the
 * building-info and soldier-info replies read, so they must arrive first for defenders to get
 * their heroes and levels. The role-info reply sets the loot and honor figures and starts a
 * coroutine that opens the battle once loading and the scene are done.
 */
namespace JALVEDOR.CCMafia.PVP
{
    using JALVEDOR.CCMafia.Authentication;
    using JALVEDOR.CCMafia.Battle;
    using JALVEDOR.CCMafia.Buildings;
    using JALVEDOR.CCMafia.Data;
    using JALVEDOR.CCMafia.Hero;
    using JALVEDOR.CCMafia.Network;
    using JALVEDOR.CCMafia.SharedData;
    using JALVEDOR.CCMafia.UI;
    using JALVEDOR.DC;
    using JALVEDOR.GameContext;
    using JALVEDOR.Network;
    using JALVEDOR.NC;
    using JALVEDOR.NC.Manager;
    using JALVEDOR.Timers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// The constructor subscribes to server messages, notifications and battle events, and Dispose
    /// removes every one of them, so any new handler must be added in both places.
    /// </summary>
    public class PVPBattleManager : BattleManager
    {
        /// <summary>
        /// Moves from Initialized to Preparing when the base is set up, to Battling when
        /// preparation ends, and to Finished on the server's finish reply. Only Preparing is
        /// tested, so that a ground touch can cut preparation short.
        /// </summary>
        private InternalState state;
        /// <summary>
        /// Timestamp in seconds taken when preparation opens. The preparation end and the battle
        /// end announced to the UI are both offsets from it.
        /// </summary>
        private int battleBeginTimestamp;
        /// <summary>
        /// Fires once PVP_PREPARATION_DURATION has passed. It is created stopped and started only
        /// when the battle opens.
        /// </summary>
        private Timer battlePreparationTimer;

        /// <summary>
        /// The opponent's user id from the battle-player reply. Every base-data reply with a
        /// different UserId is ignored.
        /// </summary>
        private long ObjUserId;

        /// <summary>
        /// Maps each soldier id to its level as the server sends it. The soldier-info handler adds
        /// one to each value.
        /// </summary>
        private Dictionary<int, int> soldierLevelMap;

        /// <summary>
        /// Opponent heroes keyed by their IndexId. A hero base's Storage value is looked up here to
        /// find the hero it holds.
        /// </summary>
        private Dictionary<int, MSG_RESP_HEROINFO_TEMP> heroIndexMap;

        /// <summary>
        /// Raised with the opponent's id when the role-info reply for that opponent arrives.
        /// </summary>
        public event Action<long> PVPInitialized;
       
        /// <summary>
        /// Passing this to PrepareForPVPBattle leaves the choice of opponent to the server. Honor
        /// for winning is computed only in that case.
        /// </summary>
        public const int RANDOM_OPPONENT_ID = -1;
        
        /// <summary>
        /// A ranking with this value counts as unknown, and the honor at risk for losing is then
        /// zero.
        /// </summary>
        public const int INVALID_RANKING = 0;

        /// <summary>
        /// True when the player named a specific opponent. It selects the honor factors and is
        /// passed to the UI when the battle opens.
        /// </summary>
        private bool wasSpecificOpponentChoosen;

        /// <summary>
        /// Set from the racing-info reply. It picks the arena reward used as the base for honor
        /// lost.
        /// </summary>
        private int arenaRanking;

        public BattleGroundInputController InputController { get; private set; }

        public PlayerAttackingArmyManager AttackingArmyManager { get; private set; }

        public PVPBattleManager(GameObject pParent)
            : base(pParent)
        {
            // Outside code sets this to true once the battle scene is ready.
            // WaitForBattleBaseSetup does not start the battle until then.
            IsSceneLoaded = false;

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);

            // Every reply handler is registered for the game connection state, and each one casts
            // the message to its own type.
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BATTLEPLAYER>(OnMessageReceived_MSG_RESP_BATTLEPLAYER, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_RACINGINFO>(OnMessageReceived_MSG_RESP_RACINGINFO, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_HEROINFO>(OnMessageReceived_MSG_RESP_HEROINFO, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(OnMessageReceived_MSG_RESP_SOLDIERINFO, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_FINISHBATTLE>(OnMessageReceived_MSG_RESP_FINISHBATTLE, CCMafiaServerConnection.StateGame);

            // Any code can end the battle by posting this notification. OnPVPBattleFinishRequest
            // removes the listener after the first post.
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_FINISH", OnPVPBattleFinishRequest);

            // Ground touches go through OnGroundTouched before the attacking army manager sees
            // them.
            InputController = new BattleGroundInputController(battleController.GroundGrid);
            InputController.GroundTouchedEvent += OnGroundTouched;

            AttackingArmyManager = new PlayerAttackingArmyManager(battleController);
            AttackingArmyManager.Initialize();

            // Each kill, hero spawn and theft below is forwarded to the server by its matching
            // handler.
            battleController.MobileUnitManager.AttackingSoldierKilled += AttackingSoldierKilledEventHandler;
            battleController.MobileUnitManager.DefendingSoldierKilled += DefendingSoldierKilledEventHandler;
            battleController.MobileUnitManager.AttackingHeroKilled += AttackingHeroKilledEventHandler;
            battleController.MobileUnitManager.DefendingHeroKilled += DefendingHeroKilledEventHandler;
            battleController.MobileUnitManager.HeroSpawned += LayHeroEventHandler;
            battleController.MobileUnitManager.AllAttackingArmyKilled += AllDeployedAttackingArmyKilled;

            battleController.BuildingManager.BuildingDestroyed += BuildingDestroyedEventHandler;
            battleController.BuildingManager.AllBuildingsDestroyed += AllBuildingsDestroyedEventHandler;
            battleController.BuildingManager.ResourcesWereStolen += ResourceStolenEventHandler;

            // Created stopped so the countdown begins only in WaitForBattleBaseSetup. Its elapsed
            // handler is the same method a ground touch calls to end preparation early.
            battlePreparationTimer = new Timer(PVPConsts.PVP_PREPARATION_DURATION);
            battlePreparationTimer.Stop();
            battlePreparationTimer.Elapsed += this.OnPreparationHasFinished;

            soldierLevelMap = new Dictionary<int, int>();

            heroIndexMap = new Dictionary<int, MSG_RESP_HEROINFO_TEMP>();

            state = InternalState.Initialized;

            wasSpecificOpponentChoosen = false;

            // Asks for the local player's arena ranking. The reply is handled by
            // OnMessageReceived_MSG_RESP_RACINGINFO and feeds the honor at risk for losing.
            QueryForArenaRanking();

            arenaRanking = INVALID_RANKING;
        }

        /// <summary>
        /// Ends the battle locally when the connection drops. No finish request is sent from here.
        /// </summary>
        private void OnGameDisconnect()
        {
            // Handle game disconnection.
            battleController.FinishBattle();
        }

        public bool IsSceneLoaded { get; set; }

        /// <summary>
        /// Handlers are unregistered before the maps they read are set to null. After this call the
        /// manager cannot be reused.
        /// </summary>
        public override void Dispose()
        {
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);

            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BATTLEPLAYER>(OnMessageReceived_MSG_RESP_BATTLEPLAYER);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_RACINGINFO>(OnMessageReceived_MSG_RESP_RACINGINFO);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_HEROINFO>(OnMessageReceived_MSG_RESP_HEROINFO);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(OnMessageReceived_MSG_RESP_SOLDIERINFO);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_FINISHBATTLE>(OnMessageReceived_MSG_RESP_FINISHBATTLE);

            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_FINISH", OnPVPBattleFinishRequest);

            InputController.GroundTouchedEvent -= OnGroundTouched;
            InputController.Dispose();

            battleController.MobileUnitManager.AttackingSoldierKilled -= AttackingSoldierKilledEventHandler;
            battleController.MobileUnitManager.DefendingSoldierKilled -= DefendingSoldierKilledEventHandler;
            battleController.MobileUnitManager.AttackingHeroKilled -= AttackingHeroKilledEventHandler;
            battleController.MobileUnitManager.DefendingHeroKilled -= DefendingHeroKilledEventHandler;
            battleController.MobileUnitManager.HeroSpawned -= LayHeroEventHandler;
            battleController.MobileUnitManager.AllAttackingArmyKilled -= AllDeployedAttackingArmyKilled;

            battleController.BuildingManager.BuildingDestroyed -= BuildingDestroyedEventHandler;
            battleController.BuildingManager.AllBuildingsDestroyed -= AllBuildingsDestroyedEventHandler;
            battleController.BuildingManager.ResourcesWereStolen -= ResourceStolenEventHandler;
            // Hides the defend area in case the battle is left while it is still shown.
            battleController.BuildingManager.ShowDefendArea(false);

            battlePreparationTimer.Elapsed -= this.OnPreparationHasFinished;
            battlePreparationTimer.Dispose();

            soldierLevelMap.Clear();
            soldierLevelMap = null;

            heroIndexMap.Clear();
            heroIndexMap = null;

            AttackingArmyManager.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Sends a racing-info request for the local player. Until the reply arrives, arenaRanking
        /// stays INVALID_RANKING.
        /// </summary>
        private void QueryForArenaRanking()
        {
            MSG_REQUEST_RACINGINFO msg = MsgFactory.Create<MSG_REQUEST_RACINGINFO>();

            msg.UserId = AuthManager.Instance.UserID;

            CCMafiaServerConnection.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Passes a new ground collider to the input controller, which turns touches into grid
        /// points.
        /// </summary>
        public void UpdateGroundCollider(GroundCollider pGroundCollider)
        {
            InputController.UpdateGroundCollider(pGroundCollider);
        }

        /// <summary>
        /// A touch on a defend tile is refused with an on-screen message while
        /// AttackingArmyManager.HasAttackers() reports true. Any other touch ends preparation at
        /// once if it is still running, then goes to the army manager. For example, a touch on an
        /// open tile ten seconds into preparation runs OnPreparationHasFinished first and is then
        /// handled by the army manager.
        /// </summary>
        private void OnGroundTouched(Point2D pPoint)
        {
            if (battleController.GroundGrid.IsTileDefend(pPoint))
            {
                if (AttackingArmyManager.HasAttackers())
                {
                    // Shows the defend area so the player can see which tiles were refused.
                    battleController.BuildingManager.ShowDefendArea(true);
                    OverScreenText.Push(TextHelper.GetText(34058), true, false);
                    return;
                }
            }

            // The first accepted touch starts the fight early. OnPreparationHasFinished stops the
            // timer so it cannot fire a second time.
            if (state == InternalState.Preparing)
            {
                OnPreparationHasFinished(battlePreparationTimer);
            }

            AttackingArmyManager.GroundGridTouchedEventHandler(pPoint);
        }

        /// <summary>
        /// pObjUserId is either a specific user or RANDOM_OPPONENT_ID. The reply goes to
        /// OnMessageReceived_MSG_RESP_BATTLEPLAYER, and the opponent's base data follows as further
        /// replies.
        /// </summary>
        public void PrepareForPVPBattle(long pObjUserId)
        {
            MSG_REQUEST_BATTLEPLAYER msg = MsgFactory.Create<MSG_REQUEST_BATTLEPLAYER>();

            msg.UserId = AuthManager.Instance.UserID;
            msg.ObjUserId = pObjUserId;
            
            CCMafiaServerConnection.Instance.SendMessage(msg);

            // Read later by both honor calculations and sent to the UI when the battle opens.
            wasSpecificOpponentChoosen = (pObjUserId != RANDOM_OPPONENT_ID);
        }

        /// <summary>
        /// Called either by the timer or by the first accepted ground touch. Stopping the timer
        /// here covers the early-touch case.
        /// </summary>
        private void OnPreparationHasFinished(Timer pTimer)
        {
            pTimer.Stop();

            state = InternalState.Battling;

            MSG_REQUEST_BEGINBATTLE msg = MsgFactory.Create<MSG_REQUEST_BEGINBATTLE>();
            CCMafiaServerConnection.Instance.SendMessage(msg);

            battleController.BuildingManager.ShowDefendArea(false);

            // Despite its name, this value is the battle's end time: the preparation start plus
            // the total duration. For example, preparation opened at 1000 gives 1240, so the
            // announced end stays the same when preparation is cut short.
            int beginTimestamp = battleBeginTimestamp + PVPConsts.PVP_BATTLE_TOTAL_DURATION;

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_STARTED", beginTimestamp);
        }

        private void OnPVPInitialized(long pObjUserId)
        {
            if (PVPInitialized != null)
            {
                PVPInitialized(pObjUserId);
            }
        }

        /// <summary>
        /// Disables input and drops the finish listener so that a later notification cannot send a
        /// second request. The request is then sent from a coroutine.
        /// </summary>
        private void OnPVPBattleFinishRequest()
        {
            InputController.OnBattleOver();

            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_FINISH", OnPVPBattleFinishRequest);

            JALVEDOR.Util.MonoBehaviourUtility.Instance.StartCoroutine(DelayedFinishBattleMessageSender());
        }

        /// <summary>
        /// The server's reply to this request arrives in OnMessageReceived_MSG_RESP_FINISHBATTLE,
        /// which builds the result.
        /// </summary>
        private IEnumerator DelayedFinishBattleMessageSender()
        {
            yield return new WaitForEndOfFrame(); // waiting for hero's final attack.
            yield return new WaitForEndOfFrame(); // waiting for building to deal final damage.
            MSG_REQUEST_FINISHBATTLE requestMsg = MsgFactory.Create<MSG_REQUEST_FINISHBATTLE>();
            CCMafiaServerConnection.Instance.SendMessage(requestMsg);
        }

        private void AllBuildingsDestroyedEventHandler()
        {
            OnPVPBattleFinishRequest();
        }

        /// <summary>
        /// Ends the battle only when AttackingArmyManager.HasAttackers() also reports false.
        /// </summary>
        private void AllDeployedAttackingArmyKilled()
        {
            if (!AttackingArmyManager.HasAttackers())
            {
                OnPVPBattleFinishRequest();
            }
        }

        /// <summary>
        /// Reports a destroyed defender building by its IndexId. The Id field carries the
        /// building's MaxHealth converted to an int, not an id.
        /// </summary>
        private void BuildingDestroyedEventHandler(BattleBuildingEntity pBuildingEntity)
        {
            MSG_REQUEST_DEFENDERBATTLELOSING msg = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();

            msg.Type = (int)MSG_DEFENDERBATTLELOSING_TYPE.BUILDING;
            msg.BuildingIndexId = pBuildingEntity.IndexId;
            msg.Id = System.Convert.ToInt32(pBuildingEntity.MaxHealth);


            CCMafiaServerConnection.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Reports a dead defending soldier by its type id and the army camp it came from. The
        /// level argument is not sent.
        /// </summary>
        private void DefendingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
        {
            MSG_REQUEST_DEFENDERBATTLELOSING msg = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();

            msg.Type = (int)MSG_DEFENDERBATTLELOSING_TYPE.SOLDIER;
            msg.Id = pSoldierId;
            msg.BuildingIndexId = pArmyCampBaseId;

            CCMafiaServerConnection.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Tells local listeners the camp and soldier id through ARMY_CAMP_KILLED_SOLDIER, then
        /// reports the loss to the server.
        /// </summary>
        private void AttackingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
        {
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", pArmyCampBaseId, pSoldierId);
            
            MSG_REQUEST_ATTACKERBATTLELOSING msg = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();

            msg.Type = (int)MSG_ATTACKERBATTLELOSING_TYPE.SOLDIER;
            msg.Id = pSoldierId;
            msg.BuildingIndexId = pArmyCampBaseId;

            CCMafiaServerConnection.Instance.SendMessage(msg);
        }

        /// <summary>
        /// A defending hero's death is reported by its unique id only.
        /// </summary>
        private void DefendingHeroKilledEventHandler(int pUniqueId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
        {
            MSG_REQUEST_DEFENDERBATTLELOSING msg = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();

            msg.Type = (int)MSG_DEFENDERBATTLELOSING_TYPE.HERO;
            msg.Id = pUniqueId;

            CCMafiaServerConnection.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Local listeners receive the unique id through HERO_KILLED before the loss is reported to
        /// the server.
        /// </summary>
        private void AttackingHeroKilledEventHandler(int pUniqueId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
        {
            NotificationCenter.Instance.Notify("HERO_KILLED", pUniqueId);

            MSG_REQUEST_ATTACKERBATTLELOSING msg = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();

            msg.Type = (int)MSG_ATTACKERBATTLELOSING_TYPE.HERO;
            msg.Id = pUniqueId;

            CCMafiaServerConnection.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Reports each spawned hero to the server by its unique id.
        /// </summary>
        private void LayHeroEventHandler(int pUniqueId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
        {
            MSG_REQUEST_BATTLELAYHERO msg = MsgFactory.Create<MSG_REQUEST_BATTLELAYHERO>();
            msg.HeroIndexId = pUniqueId;
            CCMafiaServerConnection.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Packs the gold entries first and the crystal entries after them into one Data array with
        /// consecutive indices. For example, two gold entries and one crystal entry fill indices 0,
        /// 1 and 2, and DataLen becomes 3. If both dictionaries are empty, the message is still
        /// sent with DataLen 0.
        /// </summary>
        private void ResourceStolenEventHandler(Dictionary<int, int> goldStolem, Dictionary<int, int> crystalStolen)
        {
            MSG_REQUEST_GETBATTLERESOURCE msg = MsgFactory.Create<MSG_REQUEST_GETBATTLERESOURCE>();
            int i = 0;
            foreach (KeyValuePair<int, int> entry in goldStolem)
            {
                msg.Data[i].BuildingIndexId = entry.Key;
                msg.Data[i].Value = entry.Value;
                i++;
            }

            foreach (KeyValuePair<int, int> entry in crystalStolen)
            {
                msg.Data[i].BuildingIndexId = entry.Key;
                msg.Data[i].Value = entry.Value;
                i++;
            }

            msg.DataLen = i;

            CCMafiaServerConnection.Instance.SendMessage(msg);
        }

        private void OnMessageReceived_MSG_RESP_BATTLEPLAYER(IMessage pMessage)
        {
            MSG_RESP_BATTLEPLAYER msg = NetMsg.Cast<MSG_RESP_BATTLEPLAYER>(pMessage);

            // Error code 0 stores the opponent id so that later replies can be matched to it. On
            // an error, ObjUserId keeps its previous value.
            if (msg.ErrorCode == 0)
            {
                ObjUserId = msg.ObjUserId;
            }
            else
            {
                // Codes 1, 2 and 3 map to text ids 1511, 1510 and 1514 in section 68. Any other
                // code posts text id 0.
                int section = 68;

                int textId = 0;

                if (msg.ErrorCode == 1)
                    textId = 1511;
                else if (msg.ErrorCode == 2)
                    textId = 1510;
                else if (msg.ErrorCode == 3)
                    textId = 1514;

                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_ATTACK_FAIL", section, textId);
            }
        }

        /// <summary>
        /// The map is cleared on every reply, even one for another user. Hero types unknown locally
        /// are logged and skipped, and when an IndexId repeats, the first entry is kept.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_HEROINFO(IMessage pMessage)
        {
            MSG_RESP_HEROINFO msg = NetMsg.Cast<MSG_RESP_HEROINFO>(pMessage);

            heroIndexMap.Clear();

            if (msg.UserId == ObjUserId)
            {
                for (int i = 0; i < msg.DataLen; i++)
                {
                    MSG_RESP_HEROINFO_TEMP t = msg.Data[i];

                    bool validHero = HeroManager.Instance.DoesHeroTypeExist(t.HeroId);

                    if (validHero)
                    {
                        if (!heroIndexMap.ContainsKey((int)t.IndexId))
                        {
                            heroIndexMap.Add((int)t.IndexId, t);
                        }
                    }
                    else
                    {
                        Debug.LogError("The hero type does not exist. HeroId " + t.HeroId);
                    }
                }
            }
        }

        /// <summary>
        /// Adds every opponent building. For each hero base, it looks up the base's Storage value
        /// in heroIndexMap, so a hero is placed only if the hero-info reply came first. At the end
        /// it shows the defend area, which OnPreparationHasFinished hides again.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_BUILDINFO(IMessage pMessage)
        {
            MSG_RESP_BUILDINFO msg = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);

            if (msg.UserId == ObjUserId)
            {
                for (int i = 0; i < msg.DataLen; i++)
                {
                    MSG_RESP_BUILDINFO_TEMP t = msg.Data[i];

                    battleController.BuildingManager.AddBuilding((int)t.BuildingId,
                                                                (int)t.LevelId,
                                                                (int)t.IndexId,
                                                                (int)t.Storage,
                                                                t.PosX,
                                                                t.PosY);

                    if (BuildingDataBag.GetBuildingType(t.BuildingId) == BuildingDataBag.BuildingType.HeroBase)
                    {
                        int heroStorageBaseId = t.Storage;

                        if (heroIndexMap.ContainsKey(heroStorageBaseId))
                        {
                            MSG_RESP_HEROINFO_TEMP hero = heroIndexMap[heroStorageBaseId];

                            // If no hero data is found, quality stays Green for the skill-level
                            // lookup.
                            HeroData heroTypeInfo = GameData.Instance.HeroData.GetHeroData((int)hero.HeroId);

                            int heroLevel = HeroManager.Instance.GetHeroLevel(hero.HeroId, (int)hero.Exp);

                            int skillLevel = 1;

                            HeroQuality heroQuality = HeroQuality.Green;
                            if (heroTypeInfo != null)
                            {
                                heroQuality = heroTypeInfo.Quality;
                            }

                            skillLevel = HeroSkillLevelsDataBag.GetSkillLevel((int)hero.SkillExp, heroQuality);

                            // The building's IndexId is passed as the hero's base, and the hero's
                            // own IndexId as its unique id. The killed and spawned handlers later
                            // report that unique id.
                            battleController.MobileUnitManager.AddDefenderHero(t.IndexId, hero.HeroId, hero.IndexId, heroLevel, skillLevel, hero.TalentId);
                        }
                    }
                }

                battleController.BuildingManager.ShowDefendArea(true);
            }
        }

        /// <summary>
        /// Follows the same rules as the hero map: the map is cleared on every reply, and the first
        /// level for each soldier id is kept.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_SOLDIERLEVEL(IMessage pMessage)
        {
            MSG_RESP_SOLDIERLEVEL msg = NetMsg.Cast<MSG_RESP_SOLDIERLEVEL>(pMessage);

            soldierLevelMap.Clear();

            if (msg.UserId == ObjUserId)
            {
                for (int i = 0; i < msg.DataLen; i++)
                {
                    MSG_RESP_SOLDIERLEVEL_TEMP t = msg.Data[i];

                    int soldierId = t.SoldierId;

                    if (!soldierLevelMap.ContainsKey(soldierId))
                    {
                        soldierLevelMap.Add(soldierId, (int)t.Level);
                    }
                }
            }
        }

        /// <summary>
        /// Places t.Num defenders of each type in the camp named by msg.BuildingIndexId. The level
        /// is the stored level plus one, or 1 when none was received; for example, a stored 2 gives
        /// level 3. This needs the soldier-level reply to arrive first.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_SOLDIERINFO(IMessage pMessage)
        {
            MSG_RESP_SOLDIERINFO msg = NetMsg.Cast<MSG_RESP_SOLDIERINFO>(pMessage);

            if (msg.UserId == ObjUserId)
            {
                for (int i = 0; i < msg.DataLen; i++)
                {
                    MSG_RESP_SOLDIERINFO_TEMP t = msg.Data[i];

                    int soldierLevel = 1;

                    if (soldierLevelMap.ContainsKey((int)t.Id))
                    {
                        soldierLevel = soldierLevelMap[(int)t.Id] + 1;
                    }

                    // When Num is zero or negative, no soldier of that type is added.
                    for (int j = 0; j < t.Num; j++)
                    {
                        battleController.MobileUnitManager.AddDefenderSoldier(t.Id, msg.BuildingIndexId, soldierLevel);
                    }
                }
            }
        }

        private void OnMessageReceived_MSG_RESP_RACINGINFO(IMessage pMessage)
        {
            MSG_RESP_RACINGINFO msg = NetMsg.Cast<MSG_RESP_RACINGINFO>(pMessage);

            // A RankId of 0 equals INVALID_RANKING, so no base honor is looked up for it.
            arenaRanking = (int)msg.RankId;
        }

        /// <summary>
        /// The last reply for the opponent. It raises PVPInitialized, sets the loot scale and both
        /// honor figures, tells LoadingManager all data is in, and starts the coroutine that opens
        /// the battle.
        /// </summary>
        private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMessage)
        {
            MSG_DBSERVER_ROLEINFO msg = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);

            if (msg.UserId == ObjUserId)
            {
                OnPVPInitialized(ObjUserId);

                // BattleResPer is scaled by 1/10000, so 2500 becomes 0.25.
                float resourceLootScale = (float)msg.BattleResPer * 0.0001f;
                battleController.BuildingManager.SetResourceLootScale(resourceLootScale);


                int honorPointsForWinning = GetPotentialHonorForWinning(msg);
                battleController.SetUIHonorForWinning(honorPointsForWinning);

                int honorPointsForLosing  = GetPotentialHonorForLosing(msg);
                battleController.SetUIHonorForLosing(honorPointsForLosing);

                // Only the byte count given by Text.GetCStringSize is decoded as UTF-8, which
                // drops the terminator and whatever follows it.
                string objUserName = Encoding.UTF8.GetString(msg.Name, 0, Text.GetCStringSize(msg.Name));

                LoadingManager.Instance.SetAllInfoReceived();

                JALVEDOR.Util.MonoBehaviourUtility.Instance.StartCoroutine(WaitForBattleBaseSetup(objUserName));
            }
        }

        /// <summary>
        /// Only a random opponent earns honor here; a chosen opponent gives 0. The result is the
        /// opponent's BattlePower over the player's own Might, times 5, truncated and capped at 20.
        /// For example, 3000 against 1000 gives 15, while 6000 against 1000 gives 30, which is
        /// capped to 20.
        /// </summary>
        private int GetPotentialHonorForWinning(MSG_DBSERVER_ROLEINFO pOpponent)
        {
            int result = 0;
            if (wasSpecificOpponentChoosen == false) // random oponent
            {
                DataContainer<PlayerData> playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");

                int myBattlePower = (int)playerDataContainer.Data.Might;

                float battlePowerRatio = (float)(pOpponent.BattlePower) / myBattlePower;

                int potentialHonor = (int)(battlePowerRatio * 5);

                int potentialHonorForWinning = System.Math.Min(20, potentialHonor);

                result = potentialHonorForWinning;
            }

            return result;
        }

        /// <summary>
        /// If the player's own power is strictly higher, the factor is 0.1 for a chosen opponent
        /// and 0.2 for a random one. Otherwise, including equal power, it is 0.05 for a chosen
        /// opponent and 0.1 for a random one. The factor times the arena reward for the current
        /// ranking is returned negated; for example, a base of 200, a random opponent and higher
        /// own power give -40. The result is 0 when the ranking is unknown or no reward data
        /// exists.
        /// </summary>
        private int GetPotentialHonorForLosing(MSG_DBSERVER_ROLEINFO pOpponent)
        {
            DataContainer<PlayerData> playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");

            int myBattlePower = (int)playerDataContainer.Data.Might;

            float lostHonorFactor = 0;

            bool myPowerIsHigher = (myBattlePower > pOpponent.BattlePower);

            if (myPowerIsHigher && wasSpecificOpponentChoosen)
            {
                lostHonorFactor = 0.1f;
            }
            else if (myPowerIsHigher && !wasSpecificOpponentChoosen)
            {
                lostHonorFactor = 0.2f;
            }
            else if (!myPowerIsHigher && wasSpecificOpponentChoosen)
            {
                lostHonorFactor = 0.05f;
            }
            else
            {
                lostHonorFactor = 0.1f; //same as case 1
            } 

            RacingRewardData raceRewardData = GameData.Instance.RacingRewardData.GetRacingRewardDataByType((int)RacingRewardData.RACING_TYPE.ARENA_BATTLE_JOININ_WIN);

            int baseHonorPoints = 0;

            if (arenaRanking != INVALID_RANKING && raceRewardData != null)
            {
                baseHonorPoints = raceRewardData.GetRacingAwardValue(arenaRanking);
            }

            // The cast truncates toward zero, so 0.05 times 150, which is 7.5, gives -7.
            int potentialLostHonor = -(int)(lostHonorFactor * baseHonorPoints);

            return potentialLostHonor;
        }

        /// <summary>
        /// Polls each frame until loading is done and IsSceneLoaded is true. It then batches the
        /// buildings, starts the battle and the preparation timer, and removes the player's
        /// protection on the client. Last, it announces when preparation ends, the opponent's name
        /// and whether the opponent was chosen.
        /// </summary>
        private IEnumerator WaitForBattleBaseSetup(string pObjUserName)
        {
            while (!LoadingManager.Instance.IsLoadingDone())
            {
                yield return null;
            }

            while (!IsSceneLoaded)
            {
                yield return null;
            }

            battleController.BuildingManager.StaticBatchBuildings();

            battleController.StartBattle();

            battleBeginTimestamp = JALVEDOR.Time.GetCurrentTimeStampSec();
            battlePreparationTimer.Start();

            // Set after the timer starts. From here until the timer fires, a ground touch ends
            // preparation early.
            state = InternalState.Preparing;

            PlayerManager.Instance.RemoveProtectionClientSide();

            // The end of preparation; for example, opened at 1000 gives 1030.
            int beginTimestamp = battleBeginTimestamp + PVPConsts.PVP_PREPARATION_DURATION;

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", beginTimestamp, pObjUserName, wasSpecificOpponentChoosen);
        }

        /// <summary>
        /// Builds the result from the reply's fields as sent. DeadHeroCount is taken from
        /// LayHeroLen and StarsEarned from WinFlag, and BattleResultData parses the remaining
        /// contents.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_FINISHBATTLE(IMessage pMessage)
        {
            state = InternalState.Finished;

            MSG_RESP_FINISHBATTLE msg = NetMsg.Cast<MSG_RESP_FINISHBATTLE>(pMessage);

            BattleResultData battleResultData = new BattleResultData();

            battleResultData.FinishFlag = (BattleResultData.Finishing)msg.FinishFlag;
            battleResultData.DeadHeroCount = msg.LayHeroLen;
            battleResultData.EarnedCrystal = msg.Crystal;
            battleResultData.EarnedMoney = msg.Money;
            battleResultData.StarsEarned = msg.WinFlag;
            battleResultData.EarnedShards = msg.HeroChip;
            battleResultData.EarnedHeroExperience = msg.HeroExp;
            battleResultData.EarnedHonorPoints = msg.AttackerWinPoint;
            battleResultData.ParseContents(msg.Content);

            battleController.FinishBattle();

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", battleResultData);
        }

        /// <summary>
        /// The states that the state field moves through in order. They are never reset to
        /// Initialized.
        /// </summary>
        private enum InternalState
        {
            Initialized,
            Preparing,
            Battling,
            Finished
        }
    }
}
