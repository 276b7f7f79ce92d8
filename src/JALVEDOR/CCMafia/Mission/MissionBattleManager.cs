/*
 * Runs a single-player mission battle on top of BattleManager, moving through the Initialized,
 * Preparing, Battling and Finished states. PrepareForMission sends the mission request. The
 * building, soldier and hero responses fill in the defender base, and the info response marks
 * loading as complete, then starts a coroutine that waits for loading and IsSceneLoaded before it
 * starts the battle and the preparation timer. Preparation ends when the timer elapses or the
 * player first touches the ground, which sends BEGINBATTLE. Unit, building and resource events
 * from the battle controller go to the server as they happen. A finish trigger leads, two frames
 * later, to FINISHBATTLE, whose response builds the result and updates mission progress.
 */
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.Core;
using JALVEDOR.Network;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.Timers;
using JALVEDOR.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.Mission
{
	public class MissionBattleManager : BattleManager
	{
		/// <summary>
		/// Sets the length of the preparation phase: the timer is built with it, and
		/// MISSION_BATTLE_HAS_OPENED announces battleBeginTimestamp + 30 as its end.
		/// </summary>
		public const int MISSION_PREPARATION_DURATION = 30;  // in seconds
		/// <summary>
		/// Counted from battleBeginTimestamp, which is taken when preparation starts, so this total
		/// includes the preparation phase: a battle opened at 1000 announces its end at 1240.
		/// </summary>
		public const int MISSION_BATTLE_TOTAL_DURATION = 4 * 60;  // in seconds
		
		protected enum InternalState
		{
			Initialized,
			Preparing,
			Battling,
			Finished,
		}

		/// <summary>
		/// Raised with the mission ID from the info response, before the honor reward is set.
		/// </summary>
		public event Action<int> MissionInitialized;

        public BattleGroundInputController InputController { get; protected set; }

        public PlayerAttackingArmyManager PlayerAttackingArmyManager { get; protected set; }	// Army to control/deploy

        public bool IsSceneLoaded { get; set; } // Is battle scene loaded?

        // override this function to provide another PlayerAttackingArmyManager
        protected virtual PlayerAttackingArmyManager GetAttackingArmyManager(BattleController pBattleController)
        {
            // This factory is called from the constructor, so an override runs before the body of
            // the derived constructor and must not rely on fields that body sets.
            return new PlayerAttackingArmyManager(pBattleController);
        }
		
		protected InternalState state;  // State of the mission manager
		protected int missonID;	// The current ongoing mission ID
		/// <summary>
		/// Set in WaitForBattleBaseSetup; both the opened and the started notifications compute
		/// their deadlines from it, in the seconds given by Time.GetCurrentTimeStampSec.
		/// </summary>
		protected int battleBeginTimestamp;   // Timestamp when the battle was opened
		protected Timer battlePreparationTimer;   // Timer to compute how long the preparation state must last
		
		public MissionBattleManager(GameObject pParent) : base(pParent)
		{
			IsSceneLoaded = false;

            InputController = new BattleGroundInputController(battleController.GroundGrid);
			InputController.GroundTouchedEvent += OnGroundTouched;
            
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_ECTYPEBUILDING>(OnMessageReceived_MSG_RESP_ECTYPEBUILDING, CCMafiaServerConnection.StateGame);
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_ECTYPESOLDIER>(OnMessageReceived_MSG_RESP_ECTYPESOLDIER, CCMafiaServerConnection.StateGame);
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_ECTYPEHERO>(OnMessageReceived_MSG_RESP_ECTYPEHERO, CCMafiaServerConnection.StateGame);
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_ECTYPEINFO>(OnMessageReceived_MSG_RESP_ECTYPEINFO, CCMafiaServerConnection.StateGame);
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_FINISHBATTLE>(OnMessageReceived_MSG_RESP_FINISHBATTLE, CCMafiaServerConnection.StateGame);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_FINISH", OnMissionBattleFinishRequest);
			
			// The virtual factory lets a subclass supply its own army manager, which is
			// initialized at once.
			this.PlayerAttackingArmyManager = GetAttackingArmyManager(this.battleController);
			this.PlayerAttackingArmyManager.Initialize();
			battleController.MobileUnitManager.AttackingSoldierKilled += AttackingSoldierKilledEventHandler;
			battleController.MobileUnitManager.DefendingSoldierKilled += DefendingSoldierKilledEventHandler;
			battleController.MobileUnitManager.AttackingHeroKilled += AttackingHeroKilledEventHandler;
			battleController.MobileUnitManager.DefendingHeroKilled += DefendingHeroKilledEventHandler;
			battleController.MobileUnitManager.HeroSpawned += LayHeroEventHandler;
			battleController.BuildingManager.BuildingDestroyed += BuildingDestroyedEventHandler;
			battleController.MobileUnitManager.AllAttackingArmyKilled += AllDeployedAttackingArmyKilled;
			battleController.BuildingManager.AllBuildingsDestroyed += AllBuildingsDestroyedEventHandler;
			battleController.BuildingManager.ResourcesWereStolen += ResourceStolenEventHandler;
			
			battlePreparationTimer = new Timer(MISSION_PREPARATION_DURATION);
			// The timer is stopped here and started only in WaitForBattleBaseSetup, so the
			// countdown begins once loading and the scene are both done.
			battlePreparationTimer.Stop();
			battlePreparationTimer.Elapsed += OnPreparationHasFinished;
			
			state = InternalState.Initialized;
		}
		/// <summary>
		/// Mirrors the constructor by detaching each server handler, the notification listener and
		/// the controller events subscribed there. It then disposes the input controller, timer and
		/// army manager created there, and calls base.Dispose last.
		/// </summary>
		public override void Dispose()
		{
			CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_ECTYPEBUILDING>(OnMessageReceived_MSG_RESP_ECTYPEBUILDING);
			CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_ECTYPESOLDIER>(OnMessageReceived_MSG_RESP_ECTYPESOLDIER);
			CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_ECTYPEHERO>(OnMessageReceived_MSG_RESP_ECTYPEHERO);
			CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_ECTYPEINFO>(OnMessageReceived_MSG_RESP_ECTYPEINFO);
			CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_FINISHBATTLE>(OnMessageReceived_MSG_RESP_FINISHBATTLE);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_FINISH", OnMissionBattleFinishRequest);

            InputController.GroundTouchedEvent -= OnGroundTouched;
			InputController.Dispose();
            
			battleController.MobileUnitManager.AttackingSoldierKilled -= AttackingSoldierKilledEventHandler;
			battleController.MobileUnitManager.DefendingSoldierKilled -= DefendingSoldierKilledEventHandler;
			battleController.MobileUnitManager.AttackingHeroKilled -= AttackingHeroKilledEventHandler;
			battleController.MobileUnitManager.DefendingHeroKilled -= DefendingHeroKilledEventHandler;
			battleController.MobileUnitManager.HeroSpawned -= LayHeroEventHandler;
			battleController.BuildingManager.BuildingDestroyed -= BuildingDestroyedEventHandler;
			battleController.MobileUnitManager.AllAttackingArmyKilled -= AllDeployedAttackingArmyKilled;
			battleController.BuildingManager.AllBuildingsDestroyed -= AllBuildingsDestroyedEventHandler;
			battleController.BuildingManager.ResourcesWereStolen -= ResourceStolenEventHandler;

            this.battleController.BuildingManager.ShowDefendArea(false);

			battlePreparationTimer.Elapsed -= OnPreparationHasFinished;
			battlePreparationTimer.Dispose();
			
			this.PlayerAttackingArmyManager.Dispose();
			
			base.Dispose();
		}

		protected void AllBuildingsDestroyedEventHandler()
		{
			OnMissionBattleFinishRequest();
		}
		
		protected void AllDeployedAttackingArmyKilled()
		{
			// AllAttackingArmyKilled concerns units already deployed, so the battle ends only when
			// HasAttackers also reports that none remain.
			if (!this.PlayerAttackingArmyManager.HasAttackers())
			{
				OnMissionBattleFinishRequest();
			}
		}
		
		public void UpdateGroundCollider(GroundCollider pGroundCollider)
		{
            InputController.UpdateGroundCollider(pGroundCollider);
		}
		
		protected void OnGroundTouched(Point2D pPoint)
		{
            // Touching a defended tile while attackers remain shows the defend area and a warning
            // text, then returns: nothing is deployed and preparation is not ended.
            if (battleController.GroundGrid.IsTileDefend(pPoint) && PlayerAttackingArmyManager.HasAttackers())
            {
                battleController.BuildingManager.ShowDefendArea(true);
                string str = UI.TextHelper.GetText(34058);
                OverScreenText.Push(str, true, false);
                return;
            }
            // The first valid touch during preparation ends it early, so the battle starts before
            // this touch is passed on for deployment.
            if (state == InternalState.Preparing)
            {
                OnPreparationHasFinished(battlePreparationTimer);
            }
            this.PlayerAttackingArmyManager.GroundGridTouchedEventHandler(pPoint);
		}
		
		public void PrepareForMission(int pMissionId)
		{
			MSG_REQUEST_ECTYPEINFO request = MsgFactory.Create<MSG_REQUEST_ECTYPEINFO>();
			// Stored for UpdateMissionProgress when the finish response arrives.
			missonID = pMissionId;
			request.EctypeId = pMissionId;

			CCMafiaServerConnection.Instance.SendMessage(request);
		}
		
		protected void OnPreparationHasFinished(Timer pTimer)
		{
			// Stopping the timer keeps it from firing after an early start by touch, and the
			// Battling state keeps later touches from calling this again.
			pTimer.Stop();
			this.state = InternalState.Battling;
			MSG_REQUEST_BEGINBATTLE request = MsgFactory.Create<MSG_REQUEST_BEGINBATTLE>();
			CCMafiaServerConnection.Instance.SendMessage(request);
            battleController.BuildingManager.ShowDefendArea(false);

			// when preparation is finished, the battle must also last only a certain amount of time
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_STARTED", battleBeginTimestamp + MISSION_BATTLE_TOTAL_DURATION);
		}

		protected void OnMissionInitialized(int pMissionId)
		{
			if (MissionInitialized != null)
			{
				MissionInitialized(pMissionId);
			}
			
			// Honor is shown only for non-negative IDs found among the dungeon battle IDs; other
			// IDs still raise MissionInitialized but leave the UI honor unset.
			if (pMissionId >= 0 && Data.GameData.Instance.DungenData.GetDungeonBattleIds().Contains(pMissionId))
			{
				Data.EctypeItemData ectypeItemData = Data.GameData.Instance.DungenData.GetDungeonBattle(pMissionId);
				int honorPointsEarnedIfWinning = (int) ectypeItemData.GetAttribute<int>(CCMafia.Data.EctypeItemData.EctypeItemAttribute.Honor);
				battleController.SetUIHonorForWinning(honorPointsEarnedIfWinning);
			}
		}
		
		protected void BuildingDestroyedEventHandler(BattleBuildingEntity pBuildingEntity)
		{
			MSG_REQUEST_DEFENDERBATTLELOSING request = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
			// Type 2 marks a building loss; both losing requests use 0 for soldiers and 1 for
			// heroes.
			request.Type = 2;
			request.BuildingIndexId = pBuildingEntity.IndexId;
			request.Id = System.Convert.ToInt32(pBuildingEntity.MaxHealth);
			CCMafiaServerConnection.Instance.SendMessage(request);
		}
		
		protected void DefendingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
		{
			MSG_REQUEST_DEFENDERBATTLELOSING request = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
			request.Type = 0;
			request.Id = pSoldierId;
			request.BuildingIndexId = pArmyCampBaseId;
			CCMafiaServerConnection.Instance.SendMessage(request);
		}
		
		protected virtual void AttackingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
		{
			// The army camp is told which soldier it lost before the server is told.
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", pArmyCampBaseId, pSoldierId);
			
			MSG_REQUEST_ATTACKERBATTLELOSING request = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();
			request.Type = 0;
			request.Id = pSoldierId;
			request.BuildingIndexId = pArmyCampBaseId;
			CCMafiaServerConnection.Instance.SendMessage(request);
		}
		
		protected void DefendingHeroKilledEventHandler(int pServerIndexId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
		{
			MSG_REQUEST_DEFENDERBATTLELOSING request = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
			// Hero losses are identified only by the server index ID, with no building index set.
			request.Type = 1;
			request.Id = pServerIndexId;
			CCMafiaServerConnection.Instance.SendMessage(request);
		}
		
		protected virtual void AttackingHeroKilledEventHandler(int pServerIndexId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
		{
            NotificationCenter.Instance.Notify<int>("HERO_KILLED", pServerIndexId);
            
            MSG_REQUEST_ATTACKERBATTLELOSING request = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();
			request.Type = 1;
			request.Id = pServerIndexId;
			CCMafiaServerConnection.Instance.SendMessage(request);
		}
		
		protected virtual void LayHeroEventHandler(int pServerIndexId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
		{
			MSG_REQUEST_BATTLELAYHERO request = MsgFactory.Create<MSG_REQUEST_BATTLELAYHERO>();
			request.HeroIndexId = pServerIndexId;
			CCMafiaServerConnection.Instance.SendMessage(request);
		}
		
		protected void ResourceStolenEventHandler(Dictionary<int, int> goldStolen, Dictionary<int, int> crystalStolen)
		{
			MSG_REQUEST_GETBATTLERESOURCE request = MsgFactory.Create<MSG_REQUEST_GETBATTLERESOURCE>();
			// Gold entries are written first and then crystal entries, into one Data array with a
			// shared running index. DataLen is the combined count: 2 gold and 3 crystal buildings
			// give entries 0–1 for gold, entries 2–4 for crystal and a DataLen of 5.
			int index = 0;
			foreach (KeyValuePair<int, int> pair in goldStolen)
			{
				request.Data[index].BuildingIndexId = pair.Key;
				request.Data[index].Value = pair.Value;
				index++;
			}
			foreach (KeyValuePair<int, int> pair in crystalStolen)
			{
				request.Data[index].BuildingIndexId = pair.Key;
				request.Data[index].Value = pair.Value;
				index++;
			}
			request.DataLen = index;
			
			CCMafiaServerConnection.Instance.SendMessage(request);
		}
		
		protected void OnMessageReceived_MSG_RESP_ECTYPEBUILDING(IMessage pMessage)
		{
			var message = NetMsg.Cast<MSG_RESP_ECTYPEBUILDING>(pMessage);
			for (int i = 0; i < message.DataLen; i++)
			{
				var castle = message.Data[i];
				// Each entry adds one building, with its level, storage and grid position as sent.
				battleController.BuildingManager.AddBuilding(castle.BuildingId, castle.Level, castle.IndexId, castle.Storage, castle.PosX, castle.PosY);
			}
		}
		
		protected void OnMessageReceived_MSG_RESP_ECTYPESOLDIER(IMessage pMessage)
		{
			var message = NetMsg.Cast<MSG_RESP_ECTYPESOLDIER>(pMessage);
			for (int i = 0; i < message.DataLen; i++)
			{
				var dataSoldier = message.Data[i];
				// Each entry carries a count, so Num 3 adds three identical defender soldiers to
				// that building.
				for (int j = 0; j < dataSoldier.Num; j++)
				{
					battleController.MobileUnitManager.AddDefenderSoldier(dataSoldier.SoldierId, dataSoldier.BuildingIndexId, dataSoldier.Level);
				}
			}
		}
		
		protected void OnMessageReceived_MSG_RESP_ECTYPEHERO(IMessage pMessage)
		{
			var message = NetMsg.Cast<MSG_RESP_ECTYPEHERO>(pMessage);
			for (int i = 0; i < message.DataLen; i++)
			{
				var dataHero = message.Data[i];
				// The server's SkillLevel is raised by one before use (0 becomes 1), and the last
				// argument is always passed as 1.
				battleController.MobileUnitManager.AddDefenderHero(dataHero.BuildingIndexId, dataHero.HeroId, dataHero.HeroIndexId, dataHero.Level, dataHero.SkillLevel + 1, 1);
			}
		}
		
		protected void OnMessageReceived_MSG_RESP_ECTYPEINFO(IMessage pMessage)
		{
			MSG_RESP_ECTYPEINFO message = NetMsg.Cast<MSG_RESP_ECTYPEINFO>(pMessage);
			
			OnMissionInitialized(message.EctypeId);
			
			// We tell the loading manager that the context must be done now.
			// The loading manager can then use this information to know when
			// it can start
			GameContext.LoadingManager.Instance.SetAllInfoReceived();
			
			// We need to wait until the battle view is initialized before starting the battle,
			// and to be safe we're also going to wait to make sure every background element is done.
			MonoBehaviourUtility.Instance.StartCoroutine(WaitForBattleBaseSetup());
		}
		
		/// <summary>
		/// Polls once per frame, first on the loading manager and then on IsSceneLoaded. This class
		/// only ever sets IsSceneLoaded to false, so outside code must set it to true; until both
		/// are true the state stays Initialized.
		/// </summary>
		private System.Collections.IEnumerator WaitForBattleBaseSetup()
		{
			while (!GameContext.LoadingManager.Instance.IsLoadingDone())
			{
				yield return null;
			}
			
			while (!this.IsSceneLoaded)
			{
				yield return null;
			}

			battleController.BuildingManager.StaticBatchBuildings();
            battleController.StartBattle();         // set up everything
			// Taken just as preparation starts, so the opened deadline (+30) and the battle
			// deadline (+240) share the same base.
			battleBeginTimestamp = Time.GetCurrentTimeStampSec();
			battlePreparationTimer.Start();
			state = InternalState.Preparing;
            // Shown during preparation; it is hidden again when preparation ends and in Dispose.
            battleController.BuildingManager.ShowDefendArea(true);
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_OPENED", battleBeginTimestamp + MISSION_PREPARATION_DURATION);
		    
		}
		
		private void OnMissionBattleFinishRequest()
		{
			// Input is stopped and the finish listener is removed before the delayed send, so that
			// notification no longer reaches this method.
			InputController.OnBattleOver();
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_FINISH", OnMissionBattleFinishRequest);
			MonoBehaviourUtility.Instance.StartCoroutine(DelayedFinishBattleMessageSender());
		}
		
		// This is just a little hack to make sure the player can continue to play for at least two
		// frames after the end of the battle. MessageUIManager is sending a message "JALVEDOR.NC.Manager.MessageUIManager.MESSAGE_COMFIRMED"
		// when the UI has been glided off screen, which happens right after the battle finish was called.
		// It is therefore necessary to let the player object receive the finish call and other
		// battle messages, at least for those two frames.
		private System.Collections.IEnumerator DelayedFinishBattleMessageSender()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			MSG_REQUEST_FINISHBATTLE requestMsg = MsgFactory.Create<MSG_REQUEST_FINISHBATTLE>();
			CCMafiaServerConnection.Instance.SendMessage(requestMsg);
		}
		
		protected void OnMessageReceived_MSG_RESP_FINISHBATTLE(IMessage pMessage)
		{
			state = InternalState.Finished;
			MSG_RESP_FINISHBATTLE battleOver = NetMsg.Cast<MSG_RESP_FINISHBATTLE>(pMessage);

			BattleResultData battleResult = new BattleResultData();
			// FinishFlag is cast straight to the enum, so the numbers the server sends must match
			// its values.
			battleResult.FinishFlag = (BattleResultData.Finishing) battleOver.FinishFlag;
			battleResult.DeadHeroCount = battleOver.LayHeroLen;
			battleResult.EarnedCrystal = battleOver.Crystal;
			battleResult.EarnedMoney = battleOver.Money;
			// WinFlag is used both as the stars earned and as the progress value passed to
			// MissionManager.
			battleResult.StarsEarned = battleOver.WinFlag;
			battleResult.EarnedShards = battleOver.HeroChip;
			battleResult.EarnedHeroExperience = battleOver.HeroExp;
			battleResult.EarnedHonorPoints = battleOver.AttackerWinPoint;
            battleResult.ParseContents(battleOver.Content);
			
			// The controller finishes the battle before progress is updated and the result
			// notification goes out.
			battleController.FinishBattle();
			
			MissionManager.Instance.UpdateMissionProgress(missonID, battleOver.WinFlag);
			NotificationCenter.Instance.Notify<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", battleResult);
		}
	}
}
