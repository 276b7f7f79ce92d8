/*
 * Runs a fight club battle on top of BattleManager. It gives the player's roster to a
 * FightClubBattleController, then waits for the scene and, if still pending, the server data. Once
 * both are ready it spawns each side's starting heroes from FightClubData. PlayerTeam is derived
 * from opponentId and decides whether a hero is matched against the player's own roster or built
 * straight from the server message. Listeners set up in the constructor route battle end,
 * deployment saving and disconnects to handlers that send requests or finish the battle.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.CCMafia.FightClub
{
	public class FightClubBattleManager : BattleManager
	{
		/// <summary>
		/// Text ids shown through OverScreenText after a save attempt; the second is used when no
		/// hero is deployed.
		/// </summary>
		private const int DEPLOYMENT_SAVED_TEXT_ID = 60309;
		private const int DEPLOYMENT_REJECTED_SINCE_NO_HEROES_TEXT_ID = 60310;
		
		public FightClubBattleManager(GameObject pParent, long pOpponentId, uint pReportId) : base(pParent)
		{
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
			
			opponentId = pOpponentId;
			battleReportId = pReportId;
			
			// The controller must exist before AddPlayerHeroes below feeds it the roster;
			// overrideGrid is the grid Init builds from the grid definition asset.
			fightClubBattleController = new FightClubBattleController(pParent, PlayerTeam, overrideGrid);
			battleController = this.fightClubBattleController;
			
			fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
			fightClubDataContainer = DataCenter.Instance.GetData<FightClubData>("JALVEDOR.SharedData.FightClubData");
			// Every FightClubData change is re-sent as SERVER_DATA_RECEIVED, one of the
			// notifications the joint notification below can wait on.
			fightClubDataContainer.OnDataChanged += OnFightClubDataGetChanged;
			
			AddPlayerHeroes();
			
			NotificationCenter.Instance.AddListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.END_BATTLE", OnRequestBattleEnd);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.FightClubContext.SAVE_DEPLOYMENT", OnSaveDefenseSetup);
			
			// Always waits on ENVIRONMENT_LOADED, and on SERVER_DATA_RECEIVED only while
			// FightClubDataManager reports data still pending, before calling
			// OnServerAndSceneReady.
			JointNotification jnTemp = new JointNotification();
			
			if (FightClubDataManager.Instance.IsAwaitingData)
			{
				jnTemp.ListenTo("JALVEDOR.NC.Context.FightClubContext.SERVER_DATA_RECEIVED");
			}
			
			jnTemp.ListenTo<GameObject>("JALVEDOR.NC.Context.FightClubContext.ENVIRONMENT_LOADED");
			jnTemp.Callback += OnServerAndSceneReady;
		}
		
		/// <summary>
		/// Any opponent id other than NO_OPPONENT (-1) makes the player the Attacker; NO_OPPONENT
		/// makes the player the Defender.
		/// </summary>
		public FightClubConsts.Team PlayerTeam
		{
			get { return opponentId != FightClubConsts.NO_OPPONENT ? FightClubConsts.Team.Attacker : FightClubConsts.Team.Defender; }
		}

		/// <summary>
		/// A lost game connection ends the battle through the controller.
		/// </summary>
		private void OnGameDisconnect()
		{
			this.battleController.FinishBattle();
		}

		/// <summary>
		/// Detaches the three notification listeners and the data-change handler added in the
		/// constructor, then runs base cleanup.
		/// </summary>
		public override void Dispose()
		{
			NotificationCenter.Instance.RemoveListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.END_BATTLE", OnRequestBattleEnd);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.FightClubContext.SAVE_DEPLOYMENT", OnSaveDefenseSetup);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
			fightClubDataContainer.OnDataChanged -= OnFightClubDataGetChanged;
			
			base.Dispose();
		}
		
		protected override void Init(GameObject pParent)
		{
			GridDefinition gridDefinition = Resources.Load<GridDefinition>(FightClubConsts.GRID_DEFINITION_PATH);
			this.overrideGrid = gridDefinition.GetGridByDefinition();
		}
		
		/// <summary>
		/// Every roster hero is handed to the controller, whether or not it is deployed.
		/// </summary>
		private void AddPlayerHeroes()
		{
			DataContainer<PlayerHeroData> heroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
			Dictionary<int, HeroEntity> playerHeroes = heroDataContainer.Data.GetHeroMap();
			
			foreach (HeroEntity playerHero in playerHeroes.Values)
			{
				PlayerAttackingArmySharedData.HeroInfo heroInfo = ConvertToHeroInfo(playerHero);
				this.fightClubBattleController.AddPlayerHero(heroInfo);
			}
		}
		
		private void OnServerAndSceneReady()
		{
			AddInitialHeroes();
		}
		
		/// <summary>
		/// Clears the HUD defense map first so a repeated call does not duplicate entries. The
		/// player's saved defense is spawned only when the player defends. The enemy whose UserId
		/// equals opponentId is spawned on the Defender side and also recorded for the HUD.
		/// </summary>
		private void AddInitialHeroes()
		{
			fightClubBattleHudDataContainer.Data.ClearDefenseHeroMap();
			
			if (PlayerTeam == FightClubConsts.Team.Defender)
			{
				List<MSG_RacingHeroInfo> defenseHeroes = fightClubDataContainer.Data.GetFriendlyDefenseHeroList();
				AddInitialHeroesForTeam(defenseHeroes, PlayerTeam);
			}
			
			List<RacingEnemyEntity> enemies = fightClubDataContainer.Data.GetRacingEnemyList();
			for (int index = 0; index < enemies.Count; index++)
			{
				if (enemies[index].UserId == opponentId)
				{
					AddInitialHeroesForTeam(enemies[index].HeroData, (int)enemies[index].HeroLen, FightClubConsts.Team.Defender);
				}
			}

			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.ALL_HEROES_IN_LOADING_QUEUE");
		}
		
		private void AddInitialHeroesForTeam(MSG_RacingHeroInfo[] pHeroes, int pArrayLength, FightClubConsts.Team pTeam)
		{
			// pArrayLength counts the valid entries and must not exceed the array length; with
			// HeroLen 4, only HeroData[0] to HeroData[3] are used.
			for (int index = 0; index < pArrayLength; index++)
			{
				AddInitialHeroForTeam(pHeroes[index], pTeam);
				AddDefenseHeroToBattleResult(pHeroes[index]);
			}
		}
		
		/// <summary>
		/// Icon and name come from static hero data, so a hero id unknown there is left out of the
		/// HUD map even though the caller has already tried to spawn it.
		/// </summary>
		private void AddDefenseHeroToBattleResult(MSG_RacingHeroInfo pData)
		{
			HeroData heroData = GameData.Instance.HeroData.GetHeroData((int)pData.HeroId);
			if (heroData == null)
			{
				return;
			}

			FightClubBattleHeroEntity entity = new FightClubBattleHeroEntity();
			entity.HeroId = pData.HeroId;
			entity.TalentId = pData.TalentId;
			entity.Level = pData.Level;
			entity.Position = pData.Pos;
			entity.Id = -1;
			entity.Icon = heroData.IconS;
			entity.Name = heroData.Name;

			fightClubBattleHudDataContainer.Data.AddHeroEntityToDefenseMap(entity);
		}
		
		private void AddInitialHeroesForTeam(List<MSG_RacingHeroInfo> pHeroes, FightClubConsts.Team pTeam)
		{
			for (int index = 0; index < pHeroes.Count; index++)
			{
				AddInitialHeroForTeam(pHeroes[index], pTeam);
			}
		}
		
		/// <summary>
		/// A hero that cannot be converted, such as a friendly hero with no matching roster entry,
		/// is not spawned. Lane and depth are both decoded from the same Pos byte.
		/// </summary>
		private void AddInitialHeroForTeam(MSG_RacingHeroInfo pHeroMessageInfo, FightClubConsts.Team pTeam)
		{
			PlayerAttackingArmySharedData.HeroInfo heroData = ConvertToHeroInfo(pHeroMessageInfo, pTeam);
			
			if (heroData != null)
			{
				FightClubConsts.DeploymentPosition pos = DeploymentPositionFromByte(pHeroMessageInfo.Pos);
				FightClubConsts.SubPosition subPos = SubPositionFromByte(pHeroMessageInfo.Pos);
				
				this.fightClubBattleController.SpawnInitialHero(heroData, pTeam, pos, subPos);
			}
		}
		
		/// <summary>
		/// Heroes on the player's own team are resolved to the real roster entity; any other team
		/// is built directly from the message.
		/// </summary>
		private PlayerAttackingArmySharedData.HeroInfo ConvertToHeroInfo(MSG_RacingHeroInfo pRacingHeroInfo, FightClubConsts.Team pTeam)
		{
			PlayerAttackingArmySharedData.HeroInfo ret = null;
			
			bool isPlayer = pTeam == PlayerTeam;
			if (isPlayer)
			{
				ret = ConvertToFriendlyHeroInfo(pRacingHeroInfo);
			}
			else
			{
				ret = ConvertToEnemyHeroInfo(pRacingHeroInfo);
			}
			
			return ret;
		}
		
		private PlayerAttackingArmySharedData.HeroInfo ConvertToFriendlyHeroInfo(MSG_RacingHeroInfo pRacingHeroInfo)
		{
			HeroEntity foundHero = FindMatchingHero(pRacingHeroInfo);
			PlayerAttackingArmySharedData.HeroInfo heroInfo = null;
	
			if (foundHero != null)
			{
				heroInfo = ConvertToHeroInfo(foundHero);
			}
			
			return heroInfo;
		}
		
		private PlayerAttackingArmySharedData.HeroInfo ConvertToEnemyHeroInfo(MSG_RacingHeroInfo pRacingHeroInfo)
		{
			// The message carries no server index id, so HeroId fills both the index id and hero
			// id arguments.
			return new PlayerAttackingArmySharedData.HeroInfo((int)pRacingHeroInfo.HeroId, (int)pRacingHeroInfo.HeroId, (int)pRacingHeroInfo.Level, (int)pRacingHeroInfo.SkillLevel, (int)pRacingHeroInfo.TalentId);
		}
		
		private PlayerAttackingArmySharedData.HeroInfo ConvertToHeroInfo(HeroEntity pHero)
		{
			return new PlayerAttackingArmySharedData.HeroInfo(pHero.ServerIndexId, pHero.HeroID, pHero.Lvl, pHero.CalculateSkillLevel(), pHero.TalentId);
		}
		
		/// <summary>
		/// Returns the first roster hero, in dictionary enumeration order, whose hero id, level,
		/// computed skill level and talent all equal the message's, or null if none matches.
		/// Identical heroes cannot be told apart.
		/// </summary>
		private HeroEntity FindMatchingHero(MSG_RacingHeroInfo pRacingHeroInfo)
		{
			HeroEntity foundHero = null;
			DataContainer<PlayerHeroData> heroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
			Dictionary<int, HeroEntity> playerHeroes = heroDataContainer.Data.GetHeroMap();
			
			foreach (HeroEntity playerHero in playerHeroes.Values)
			{
				bool isSameHero = playerHero.HeroID == pRacingHeroInfo.HeroId; 
			 	bool isSameLevel = playerHero.Lvl == pRacingHeroInfo.Level;
				int heroSkillLevel = playerHero.CalculateSkillLevel();
				bool isSameSkillLevel = heroSkillLevel == (int)pRacingHeroInfo.SkillLevel;
				bool isSameTalent = playerHero.TalentId == (int)pRacingHeroInfo.TalentId;
				
				bool isMatchingHero = isSameHero && isSameLevel && isSameSkillLevel && isSameTalent;
				if (isMatchingHero)
				{
					foundHero = playerHero;
					break;
				}
			}
			
			return foundHero;
		}

		private void OnFightClubDataGetChanged(FightClubData pData)
		{
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.SERVER_DATA_RECEIVED");
		}
		
		private void OnRequestBattleEnd(FightClubBattleResult result)
		{
			// Only losses are sent to the server; any other result just exits the arena.
			if (result == FightClubBattleResult.Lost)
			{
				MSG_REQUEST_RACINGBATTLEEND msg = MsgFactory.Create<MSG_REQUEST_RACINGBATTLEEND>();
				msg.UserId = AuthManager.Instance.UserID;
				msg.ObjUserId = opponentId;
				msg.WinFlag = (result == FightClubBattleResult.Won) ? 1 : 0;
				msg.ReportId = battleReportId;
				CCMafiaServerConnection.Instance.SendMessage(msg);
			}
			else
			{
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.EXIT");
			}
		}
		
		/// <summary>
		/// Sends at most HERO_LIMIT_PER_SIDE heroes, in the controller's list order: with 8
		/// deployed, DataLen is 6 and the last 2 are dropped. With none deployed, nothing is sent
		/// and only the rejection text is shown.
		/// </summary>
		private void OnSaveDefenseSetup()
		{	
			List <DeployedHero> deployedHeroes = this.fightClubBattleController.GetDeployPlayerHeroes();
			
			if (deployedHeroes.Count > 0)
			{	
				MSG_REQUEST_UPDATERACINGHERO msg = MsgFactory.Create<MSG_REQUEST_UPDATERACINGHERO>();
				msg.UserId = AuthManager.Instance.UserID;
				msg.DataLen = Math.Min(deployedHeroes.Count, FightClubConsts.HERO_LIMIT_PER_SIDE);
				
				for (int index = 0; index < msg.DataLen; index++)
				{
					MSG_RacingHeroInfo converted = ConvertToFriendlyRacingHeroInfo(deployedHeroes[index].hero, deployedHeroes[index].lane, deployedHeroes[index].depth);
					msg.Data[index].HeroId = converted.HeroId;
					msg.Data[index].Level = converted.Level;
					msg.Data[index].Pos = converted.Pos;
					msg.Data[index].SkillLevel = converted.SkillLevel;
					msg.Data[index].TalentId = converted.TalentId;
				}
				
				CCMafiaServerConnection.Instance.SendMessage(msg);
				
				string text = TextHelper.GetText(DEPLOYMENT_SAVED_TEXT_ID);
				OverScreenText.Push(text, false, true);
			}
			else
			{
				string text = TextHelper.GetText(DEPLOYMENT_REJECTED_SINCE_NO_HEROES_TEXT_ID);
				OverScreenText.Push(text, false, false);
			}
		}
		
		/// <summary>
		/// The narrowing casts keep only the low bits of each value, so a level of 300 would be
		/// sent as 44. HeroId carries the unit's server index id.
		/// </summary>
		private static MSG_RacingHeroInfo ConvertToFriendlyRacingHeroInfo(FightClubMobileUnit pHero, FightClubConsts.DeploymentPosition pPosition, FightClubConsts.SubPosition pDepth)
		{
			return new MSG_RacingHeroInfo
			{ 
				HeroId = (short)pHero.HeroServerIndexId,
				Level = (byte)pHero.Level,
				Pos = SpawnPositionToByte(pPosition, pDepth),
				SkillLevel = (byte)pHero.SkillLevel,
				TalentId = (byte)pHero.TalentId
			};
		}
		
		/// <summary>
		/// Only the lane is encoded, as its enum value (Top 0, Center 1, Bottom 2); pDepth does not
		/// change the byte.
		/// </summary>
		public static byte SpawnPositionToByte(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth)
		{
			byte ret = (byte)((int)pLane);
			return ret;
		}
		
		/// <summary>
		/// Reverses SpawnPositionToByte by a plain cast, so byte 2 gives Bottom.
		/// </summary>
		public static FightClubConsts.DeploymentPosition DeploymentPositionFromByte(byte pEncodedPosition)
		{
			FightClubConsts.DeploymentPosition ret = (FightClubConsts.DeploymentPosition)pEncodedPosition;
			return ret;
		}
		
		/// <summary>
		/// The byte carries no depth, so each call picks one at random. Random.Range with int
		/// bounds excludes the maximum, giving 0 to SUB_POSITION_COUNT - 1 (Front, Middle or Back).
		/// </summary>
		public static FightClubConsts.SubPosition SubPositionFromByte(byte pEncodedPosition)
		{
			FightClubConsts.SubPosition ret = (FightClubConsts.SubPosition)UnityEngine.Random.Range(0, FightClubConsts.SUB_POSITION_COUNT);
			return ret;
		}

		/// <summary>
		/// opponentId decides PlayerTeam and which enemy's heroes are spawned; battleReportId is
		/// sent back with the battle-end request.
		/// </summary>
		private readonly long opponentId;
		private FightClubBattleController fightClubBattleController;
		private Grid overrideGrid;
		
		private DataContainer<FightClubData> fightClubDataContainer;
		private DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer;
		private uint battleReportId;
		
		public short HeroId;
		public byte TalentId;
		public byte Level;
		public byte Pos;
		public byte SkillLevel;
	}
}
