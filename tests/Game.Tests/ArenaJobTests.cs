using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.FightClub;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.UI;
using Server;
using Xunit;
using Object = UnityEngine.Object;
using Result = JALVEDOR.CCMafia.FightClub.FightClubBattleResult;

namespace Game.Tests
{
	/// <summary>The arena's jobs in the booted game: the lobby, a challenge and its fight, the
	/// defence line-up, each reached through the arena building's menu.</summary>
	public class ArenaJobTests : BootedGame
	{
		static FightClubData Arena
		{
			get { return DataCenter.Instance.GetData<FightClubData>("JALVEDOR.SharedData.FightClubData").Data; }
		}

		static BattleData Battle
		{
			get { return DataCenter.Instance.GetData<BattleData>(BattleData.BATTLE_DATA_ID).Data; }
		}

		static int nextLevel = 4;

		/// <summary>A hero of type pHeroId above the player's other heroes (so the arena lists it for
		/// its Mark), given on the server and reloaded by the hero manager.</summary>
		static int OwnHero(int pHeroId)
		{
			int index = OnServer(u =>
			{
				HeroState hero = Boot.Servers.State.AddHero(u, pHeroId);
				hero.Exp = (uint)Boot.Servers.State.HeroLevelsData.GetHeroLevelsData(nextLevel++).Exp;
				return hero.IndexId;
			});
			HeroManager.Instance.RequestHeroInfo();
			PlayerHeroData heroes = DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.HERO_INFO_LIST).Data;
			Frames.UntilLive(() => heroes.GetHeroInfoByID(index) != null);
			return index;
		}

		/// <summary>A new ranked user below the player whose defence holds a level-1 hero of type
		/// pHeroId in the centre lane, as its client saves it (FightClubBattleManager.cs:316-327).</summary>
		static long Rival(int pHeroId)
		{
			lock (Boot.Servers.State)
			{
				UserState rival = Boot.Servers.State.GenerateUser();
				HeroState hero = Boot.Servers.State.AddHero(rival, pHeroId);
				MSG_RacingHeroInfo info = new MSG_RacingHeroInfo();
				info.HeroId = (short)hero.IndexId;
				info.Level = 1;
				info.SkillLevel = 1;
				info.TalentId = (byte)hero.TalentId;
				info.Pos = (byte)FightClubConsts.DeploymentPosition.Center;
				rival.ArenaDefense.Add(info);
				rival.ArenaRank = Boot.Servers.State.Users.Values.Max(u => u.ArenaRank) + 1;
				return rival.UserId;
			}
		}

		/// <summary>The arena's row in the shop's offence list, then its buy button (ShopItem.cs:192).</summary>
		static void BuyArena()
		{
			ShopCategory(ShopSection.ShopCatagoryType.Offence).ItemRoot.GetComponentsInChildren<ShopItem>().Single(i => i.NameLabel.text == TextHelper.GetText(10011)).OnBuyButton();
		}

		/// <summary>The arena (building 11), built once from the shop (2000 gold and 300 s in Building.xml,
		/// which the town hall allows once); the shop asks a player with no role for one first
		/// (ShopItem.cs:195), given in the role window (RoleSection.cs:89).</summary>
		static PlayerBuildingEntity ArenaBuilding()
		{
			PlayerBuildingEntity arena = (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.Arena);
			if (arena != null)
			{
				return arena;
			}
			SetMoney(u => u.Gold += 2000);
			if (!PlayerManager.Instance.IsPlayerRoleValid)
			{
				BuyArena();
				RoleSection role = Window<RoleSection>();
				role.nameInput.value = "Champ1";
				role.OnConfirmName();
				Frames.UntilLive(() => Object.FindObjectOfType<RoleSection>() == null);
			}
			arena = Place(BuyArena);
			Boot.Servers.AdvanceClock(300);
			Frames.UntilLive(() => arena.Level == 0);
			return arena;
		}

		/// <summary>The arena's enter button (TargetFollowingMenuButtonFactory.cs:201), once the server's
		/// answer is in.</summary>
		static FightClubSection OpenLobby()
		{
			PlayerBuildingEntity arena = ArenaBuilding();
			uint rank = 0;
			DataContainer<FightClubData>.DataChangedDelegate answered = pData => rank = pData.RankingId;
			DataCenter.Instance.GetData<FightClubData>("JALVEDOR.SharedData.FightClubData").OnDataChanged += answered;
			FightClubSection section = Enter<FightClubSection>(arena, "button_menu_enter");
			Frames.UntilLive(() => rank != 0);
			DataCenter.Instance.GetData<FightClubData>("JALVEDOR.SharedData.FightClubData").OnDataChanged -= answered;
			return section;
		}

		/// <summary>The arena's defence button (TargetFollowingMenuButtonFactory.cs:211-215): its menu holds
		/// info, defence, then enter (Building.xml Button_Type 1,3,9; TargetFollowingMenu.cs:133-141); until
		/// the defence line-up is loaded.</summary>
		static FightClubDefenseHud OpenDefence()
		{
			bool loaded = false;
			NotificationCenter.Instance.AddSingleListener(FightClubContextNotification.LOADED, () => loaded = true);
			MenuButtons(ArenaBuilding())[1].ButtonClicked();
			Frames.UntilLive(() => loaded);
			return Object.FindObjectOfType<FightClubDefenseHud>();
		}

		/// <summary>Selects the rival's tile and challenges it (FightClubItem.cs:28, FightClubSection.cs:320),
		/// until the arena is loaded.</summary>
		static FightClubBattleHud Challenge(FightClubSection pSection, long pRival)
		{
			pSection.gridPanel.GetComponentsInChildren<FightClubItem>().Single(i => i.Data.UserId == pRival).gameObject.SendMessage("OnClick", null);
			bool loaded = false;
			NotificationCenter.Instance.AddSingleListener(FightClubContextNotification.LOADED, () => loaded = true);
			pSection.OnChallenge();
			Frames.UntilLive(() => loaded);
			return Object.FindObjectOfType<FightClubBattleHud>();
		}

		/// <summary>The HUD tile of the hero pHero, then a spawn spot of the team in the
		/// centre lane (FightClubDeployItem.cs:28, SpawnLocation.cs:38), until the hero stands there.</summary>
		static void Deploy(UnityEngine.GameObject pHud, int pHero, FightClubConsts.Team pTeam, bool pUntilStanding = true)
		{
			int units = Battle.HeroData.Count;
			System.Reflection.FieldInfo data = typeof(FightClubDeployItem).GetField("Data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			pHud.GetComponentsInChildren<FightClubDeployItem>().Single(i => ((FightClubBattleHeroEntity)data.GetValue(i)).Id == pHero).gameObject.SendMessage("OnClick", null);
			Object.FindObjectsOfType<SpawnLocation>().First(l => l.GetTeam() == pTeam && l.GetLane() == FightClubConsts.DeploymentPosition.Center).gameObject.SendMessage("OnClick", null);
			if (pUntilStanding)
			{
				Frames.UntilLive(() => Battle.HeroData.Count == units + 1);
			}
		}

		/// <summary>The HUD's start button (FightClubBattleHud.cs:401), until the fight's result and its
		/// popup are in.</summary>
		static Result? Fight(FightClubBattleHud pHud, out JALVEDOR.CCMafia.UI.FightClubBattleResult pPopup)
		{
			Result? result = null;
			NotificationCenter.Instance.AddSingleListener<Result>(FightClubContextNotification.END_BATTLE, pResult => result = pResult);
			pHud.ButtonStartGetClick();
			Frames.Until(() => result != null, 180 * 30);
			JALVEDOR.CCMafia.UI.FightClubBattleResult popup = null;
			Frames.Until(() => (popup = Object.FindObjectOfType<JALVEDOR.CCMafia.UI.FightClubBattleResult>()) != null);
			pPopup = popup;
			return result;
		}

		/// <summary>The line the floating text shows (OverScreenText.cs:20).</summary>
		static bool Shown(int pTextId)
		{
			return Object.FindObjectsOfType<UILabel>().Any(l => l.text.Split('\n').Contains(TextHelper.GetText(pTextId)));
		}

		/// <summary>The result popup's exit (FightClubBattleResult.cs:181), back to the base, where the
		/// lobby asks the server again.</summary>
		static void LeaveResult(JALVEDOR.CCMafia.UI.FightClubBattleResult pPopup)
		{
			pPopup.ButtonExitGetClick();
			UntilBaseShown();
			Frames.UntilLive(() => !FightClubDataManager.Instance.IsAwaitingData);
		}

		[Fact]
		public void TheLobbyListsTheRankedOpponentsAndTheFightsLeft()
		{
			long rival = Rival(441);

			FightClubSection section = OpenLobby();

			FightClubItem tile = section.gridPanel.GetComponentsInChildren<FightClubItem>().Single(i => i.Data.UserId == rival);
			Assert.Equal((OnServer(u => Boot.Servers.State.Users[rival].Name), OnServer(u => Boot.Servers.State.Users[rival].ArenaRank.ToString())), (tile.labelName.text, tile.labelLevel.text));
			Assert.Equal((OnServer(u => u.ArenaRank.ToString()), OnServer(u => u.RacingNum.ToString())), (section.labelRankingId.text, section.labelBattleChances.text));
			Assert.NotEqual("", section.labelRacingRefreshTime.text);
			// The server holds the arena built from the shop.
			Assert.Equal(0, OnServer(u => u.Buildings.Single(b => b.BuildingId == (int)BuildingDataBag.BuildingType.Arena).Level));

			WindowManager.Instance.PopDialog();
			Frames.Until(() => section == null);
		}

		[Fact]
		public void AReportLineOpensItsResultAndLeadsBackToTheLobby()
		{
			OnServer(u =>
			{
				MSG_RacingReportInfo report = new MSG_RacingReportInfo();
				report.Init();
				report.ReportId = Boot.Servers.State.NextReportId();
				report.Time = (uint)(Boot.Servers.State.Clock - 60);
				report.Type = 1;
				report.RankChange = -2;
				BaseMessages.Text("Raider", report.Name);
				u.ArenaReports.Add(report);
				return report.ReportId;
			});
			FightClubSection section = OpenLobby();

			FightClubReport line = section.ReportItemList[0];
			// A defence that cost two ranks (FightClubDataManager.cs:284).
			Assert.Equal(string.Format(TextHelper.GetText(60304), TextHelper.FormateTimeTrim(60, 5), "Raider", 2), line.labelContext.text);
			line.ButtonGetClick();
			JALVEDOR.CCMafia.UI.FightClubBattleResult popup = null;
			Frames.Until(() => (popup = Object.FindObjectOfType<JALVEDOR.CCMafia.UI.FightClubBattleResult>()) != null);
			Assert.Equal(("failure", Arena.RankingId.ToString()), (popup.spriteWinFlag.spriteName, popup.labelRank.text));

			popup.ButtonExitGetClick();
			Frames.UntilLive(() => (section = Object.FindObjectOfType<FightClubSection>()) != null && popup == null);
			Assert.NotNull(GameContextManager.Instance.GetCurrentContext<GameSceneContext>());
			WindowManager.Instance.PopDialog();
			Frames.Until(() => section == null);
		}

		[Fact]
		public void AChallengeWonTakesTheOpponentsRank()
		{
			int hero = OwnHero(441);
			long rival = Rival(442);
			FightClubSection section = OpenLobby();
			int fights = Arena.BattleChances;

			FightClubBattleHud hud = Challenge(section, rival);

			Assert.NotNull(GameContextManager.Instance.GetCurrentContext<FightClubContext>());
			Assert.Equal(OnServer(u => Boot.Servers.State.Users[rival].Name), hud.labelEnemyName.text);
			Assert.Equal(fights - 1, Arena.BattleChances);
			Deploy(hud.gameObject, hero, FightClubConsts.Team.Attacker);
			JALVEDOR.CCMafia.UI.FightClubBattleResult popup;
			Result? result = Fight(hud, out popup);

			Assert.Equal(Result.Won, result);
			Assert.Equal(("victory", "1", Boot.Servers.State.ArenaRoadData.Winhonor.ToString()), (popup.spriteWinFlag.spriteName, popup.labelUp.text, popup.labelChanged.text));
			LeaveResult(popup);
			Assert.Equal(OnServer(u => (uint)u.ArenaRank), Arena.RankingId);
			Assert.True(OnServer(u => u.ArenaRank < Boot.Servers.State.Users[rival].ArenaRank));
		}

		[Fact]
		public void AHeroDeployedJustBeforeTheStartFightsInTheBattle()
		{
			int hero = OwnHero(441);
			long rival = Rival(442);
			FightClubBattleHud hud = Challenge(OpenLobby(), rival);
			// The start is pressed before the deployed hero has come in.
			Deploy(hud.gameObject, hero, FightClubConsts.Team.Attacker, false);
			JALVEDOR.CCMafia.UI.FightClubBattleResult popup;
			Result? result = Fight(hud, out popup);

			Assert.Equal(Result.Won, result);
			LeaveResult(popup);
			// The rival leaves the lobby's five places to the other tests' rivals.
			OnServer(u => { Boot.Servers.State.Users[rival].ArenaDefense.Clear(); return 0; });
		}

		[Fact]
		public void LeavingTheFightIsALossThatGivesTheRankBack()
		{
			int hero = OwnHero(441);
			long rival = Rival(442);
			FightClubSection section = OpenLobby();
			uint rank = Arena.RankingId;
			FightClubBattleHud hud = Challenge(section, rival);
			Deploy(hud.gameObject, hero, FightClubConsts.Team.Attacker);
			hud.ButtonStartGetClick();
			Frames.Run(30);

			// The exit button during the fight (FightClubBattleHud.cs:395).
			hud.ButtonEndingBattleGetClick();
			JALVEDOR.CCMafia.UI.FightClubBattleResult popup = null;
			Frames.Until(() => (popup = Object.FindObjectOfType<JALVEDOR.CCMafia.UI.FightClubBattleResult>()) != null);

			Assert.Equal(("failure", Boot.Servers.State.ArenaRoadData.Losehonor.ToString()), (popup.spriteWinFlag.spriteName, popup.labelChanged.text));
			LeaveResult(popup);
			Assert.Equal((rank, (int)rank), (Arena.RankingId, OnServer(u => u.ArenaRank)));
		}

		[Fact]
		public void ASavedDefenceIsKeptByTheServerAndStandsAgainOnReturn()
		{
			int hero = OwnHero(442);
			FightClubDefenseHud hud = OpenDefence();
			int units = Battle.HeroData.Count;
			Deploy(hud.gameObject, hero, FightClubConsts.Team.Defender);

			hud.ButtonOKGetClick();
			Frames.UntilLive(() => OnServer(u => u.ArenaDefense.Count) == units + 1);

			Assert.True(Shown(60309));
			Assert.Contains(442, OnServer(u => u.ArenaDefense.Select(h => u.Hero(h.HeroId).HeroId).ToList()));
			hud.ButtonExitGetClick();
			UntilBaseShown();

			hud = OpenDefence();
			Frames.UntilLive(() => Battle.HeroData.Count == units + 1);
			hud.ButtonExitGetClick();
			UntilBaseShown();
		}

		[Fact]
		public void WithNoFightsLeftAChallengeIsRefusedOnTheSpot()
		{
			long rival = Rival(441);
			(int, long) fights = OnServer(u => { (int, long) left = (u.RacingNum, u.RacingDay); u.RacingDay = Boot.Servers.State.Day; u.RacingNum = 0; return left; });
			FightClubSection section = OpenLobby();
			section.gridPanel.GetComponentsInChildren<FightClubItem>().Single(i => i.Data.UserId == rival).gameObject.SendMessage("OnClick", null);

			section.OnChallenge();
			Frames.Run(2);

			Assert.True(Shown(60321));
			Assert.Equal("0", section.labelBattleChances.text);
			Assert.NotEqual(rival, OnServer(u => u.ArenaOpponent));
			OnServer(u => (u.RacingNum, u.RacingDay) = fights);
			WindowManager.Instance.PopDialog();
			Frames.Until(() => section == null);
		}

		[Fact]
		public void AChallengeWithNoHeroAsksForOneAndCountsNothing()
		{
			long rival = Rival(441);
			// The player's heroes are put aside, on the server and in the client's list.
			List<HeroState> heroes = OnServer(u => { List<HeroState> all = u.Heroes.ToList(); u.Heroes.Clear(); return all; });
			Dictionary<int, HeroEntity> entities = new Dictionary<int, HeroEntity>(Heroes.GetHeroMap());
			Heroes.GetHeroMap().Clear();
			FightClubSection section = OpenLobby();
			(int, int, int, int, long) before = OnServer(u => (u.ArenaRank, u.Honor, u.RacingNum, u.ArenaReports.Count, u.ArenaOpponent));
			section.gridPanel.GetComponentsInChildren<FightClubItem>().Single(i => i.Data.UserId == rival).gameObject.SendMessage("OnClick", null);

			section.OnChallenge();
			PromptPopup prompt = null;
			Frames.UntilLive(() => (prompt = Object.FindObjectOfType<PromptPopup>()) != null);

			Assert.Equal("You need a hero to fight in the arena.", prompt.ContentsLabel.text);
			Assert.Equal(before, OnServer(u => (u.ArenaRank, u.Honor, u.RacingNum, u.ArenaReports.Count, u.ArenaOpponent)));
			// The heroes come back, and the rival leaves the lobby's five places (MAX_RACINGENEMYNUM) to the other tests' rivals.
			OnServer(u => { u.Heroes.AddRange(heroes); Boot.Servers.State.Users[rival].ArenaDefense.Clear(); return 0; });
			foreach (KeyValuePair<int, HeroEntity> entity in entities)
			{
				Heroes.AddHeroEntity(entity.Key, entity.Value);
			}
			CloseAll();
		}

		[Fact]
		public void ADroppedConnectionFreezesTheFightAndTheReconnectLeadsBackToTheBase()
		{
			int hero = OwnHero(441);
			long rival = Rival(442);
			FightClubBattleHud hud = Challenge(OpenLobby(), rival);
			Deploy(hud.gameObject, hero, FightClubConsts.Team.Attacker);
			hud.ButtonStartGetClick();
			Frames.Run(30);
			GameConnectPop popup = DropConnection();
			Frames.Run(30);
			string before = hud.labelTime.text + string.Join(";", Battle.HeroData.Values.Select(h => h.Transform.position));
			Frames.Run(60);

			Assert.Equal(before, hud.labelTime.text + string.Join(";", Battle.HeroData.Values.Select(h => h.Transform.position)));

			// The reconnect notice's OK logs in again; the login answer (505) leaves the arena.
			popup.OnButtonOK();
			UntilBaseShown();
			Frames.UntilLive(BaseLoaded);
			Assert.True(hud == null);
			Assert.False(popup.gameObject.activeSelf);
		}
	}
}
