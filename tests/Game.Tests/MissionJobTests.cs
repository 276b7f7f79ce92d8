using System;
using System.Linq;
using System.Reflection;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Mission;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Battle;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using Server;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The mission battles, the tutorial battle and the defence reports, started by the
	/// call their button or handler makes.</summary>
	public class MissionJobTests : BootedGame
	{
		public MissionJobTests()
		{
			BackAtBase();
		}

		static MissionSharedData Missions
		{
			get { return DataCenter.Instance.GetData<MissionSharedData>(MissionSharedData.SHARED_DATA).Data; }
		}

		/// <summary>Leaves a battle that is still in preparation: the end button finishes it and the
		/// game returns to the base (BattleMenu.cs:318-322).</summary>
		internal static void LeaveBattle()
		{
			Object.FindObjectOfType<BattleMenu>().OnEndBattleButtonPress();
			BackAtBase();
		}

		/// <summary>Waits for the base and closes the windows left open, such as the tutorial window
		/// its return opens (GameSceneContext.cs:62, MainMenu.cs:195-222).</summary>
		static void BackAtBase()
		{
			UntilBaseShown();
			Frames.Run(10);
			WindowManager.Instance.PopAllDialogs();
			Frames.Run(10);
		}

		/// <summary>Opens the mission window from the base, its first area, and there the mission
		/// pMission (Dungen.xml).</summary>
		internal static MissionRewardDisplay PickMission(int pMission = 1)
		{
			HaveFighters();
			MainMenu.Instance.OnBattleMissionButtonPress();
			MissionSection section = null;
			Frames.Until(() => (section = Object.FindObjectOfType<MissionSection>()) != null && section.MissionSelectRoot.activeSelf);
			section.MissionSelectArray[0].gameObject.SendMessage("OnClick", null); // NGUI's click on the area
			Object.FindObjectsOfType<MissionSelectBattleItem>().Single(i => i.MissionBattleID == pMission).Select();
			return section.RewardDisplay;
		}

		/// <summary>Attacks the first mission and runs its preparation's 30 s until the battle starts
		/// (MissionBattleManager.cs:26).</summary>
		static void AttackUntilStarted()
		{
			Attack(PickMission());
			bool started = false;
			NotificationCenter.Instance.AddSingleListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_STARTED", pEnd => started = true);
			Frames.Until(() => started, 31 * 30);
		}

		/// <summary>Waits until the music manager plays pMusic.</summary>
		static void UntilMusic(Music pMusic)
		{
			UnityEngine.AudioSource music = UnityEngine.GameObject.Find("_MusicAudioSource").GetComponent<UnityEngine.AudioSource>();
			Frames.UntilLive(() => music.clip.name == pMusic.ToString() && music.isPlaying);
		}

		/// <summary>Presses the attack button until the mission's battle has opened.</summary>
		internal static void Attack(MissionRewardDisplay pDisplay)
		{
			bool opened = false;
			NotificationCenter.Instance.AddSingleListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_OPENED", pEnd => opened = true);
			pDisplay.OnAttackButtonPress();
			Frames.UntilLive(() => opened);
		}

		[Fact]
		public void AMissionBattleOpensFromTheMissionWindowAndTakesAnAttempt()
		{
			int attempts = Missions.MissionCount;
			MissionRewardDisplay display = PickMission();
			Assert.Equal("500", display.MoneyLabel.text);

			Attack(display);

			Assert.Equal(1, GameContextManager.Instance.GetCurrentContext<MissionBattleGameContext>().MissionId);
			// The honor a win brings (Dungen.xml) among the loot.
			Assert.Equal("5", Object.FindObjectOfType<BattleMenu>().CredLootLabel.text);
			Assert.Equal(attempts - 1, Missions.MissionCount);
			Assert.Equal(1, OnServer(u => u.Battle.MissionId));
			LeaveBattle();
			Assert.Null(OnServer(u => u.Battle));
		}

		[Fact]
		public void AMissionLeftAloneEndsAtItsTimeLimitAndTheGameReturnsToTheBase()
		{
			AttackUntilStarted();

			// Its four minutes, the preparation included (MissionBattleManager.cs:31), pass on the
			// server's clock.
			Boot.Servers.AdvanceClock(MissionBattleManager.MISSION_BATTLE_TOTAL_DURATION);
			// The results' title, once in place, plays the loss music (BattleResultsFX.cs:50-53,88).
			UntilMusic(Music.BattleLoss);
			Object.FindObjectOfType<BattleMenu>().OnExitButtonPress();
			BackAtBase();

			Assert.Null(GameContextManager.Instance.GetCurrentContext<MissionBattleGameContext>());
			Assert.Null(OnServer(u => u.Battle));
		}

		[Fact]
		public void TheDebugMenusDestroyControlWinsTheMissionWithAllItsStarsWhichOpenTheNext()
		{
			AttackUntilStarted();
			BattleResultData result = null;
			NotificationCenter.Instance.AddSingleListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", pResult => result = pResult);

			// The battle settings window's destroy button (DebugBattleSettings.cs).
			NotificationCenter.Instance.Notify(BattleSettingsNotification.KILL_DEFENDING_BUILDINGS);
			Frames.UntilLive(() => result != null);

			Assert.Equal(3, UIUtil.GetFlameCount(result.StarsEarned));
			Assert.Equal(3, Missions.GetStarCount(1));
			Assert.Equal(3, OnServer(u => u.MissionStars[1]));
			BattleMenu menu = Object.FindObjectOfType<BattleMenu>();
			Assert.True(menu.BattleFinishedHUDRoot.activeSelf);
			Assert.Equal("victory", Object.FindObjectOfType<BattleResutlsFX>().TitleAndBacking.TitleSprite.spriteName);
			UntilMusic(Music.BattleWin);
			menu.OnExitButtonPress();
			BackAtBase();
			// The mission window counts the stars won.
			Assert.Equal("3", PickMission().GetComponentInParent<MissionSection>().FlameCountLabel.text);
			WindowManager.Instance.PopAllDialogs();
			Frames.Run(10);
			// Mission 2 opens once mission 1 has a star (Dungen.xml LimitID).
			Attack(PickMission(2));
			Assert.Equal(2, GameContextManager.Instance.GetCurrentContext<MissionBattleGameContext>().MissionId);
			Assert.Equal(2, OnServer(u => u.Battle.MissionId));
			LeaveBattle();
		}

		[Fact]
		public void AnInvincibleBaseStandsTheDestroyControl()
		{
			Attack(PickMission());
			BattleSettingsData settings = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS).Data;
			BattleData battle = DataCenter.Instance.GetData<BattleData>(BattleData.BATTLE_DATA_ID).Data;
			// The battle settings window's switch (DebugBattleSettings.cs).
			settings.IsDefendingBuildingInvincible = true;

			NotificationCenter.Instance.Notify(BattleSettingsNotification.KILL_DEFENDING_BUILDINGS);
			Frames.Run(10);

			settings.IsDefendingBuildingInvincible = false;
			Assert.Equal(4, battle.BuildingData.Count);
			Assert.All(battle.BuildingData.Values, b => Assert.Equal(b.MaxHealth, b.Health));
			LeaveBattle();
		}

		[Fact]
		public void TheTroopsTutorialFightsWithTheGuideArmyAndCompletesItsStep()
		{
			int attempts = OnServer(u => u.MissionCount);
			bool opened = false;
			NotificationCenter.Instance.AddSingleListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_OPENED", pEnd => opened = true);
			// The troops step starts while it is not completed (MainMenu.cs:197-199).
			typeof(MainMenu).GetMethod("StartTutorial", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MainMenu.Instance, new object[] { TutorialManager.GameTutorial.TROOPS });
			TutorialInfoWindow window = Window<TutorialInfoWindow>();

			window.OnConfirmButton();
			Frames.UntilLive(() => opened);

			Assert.IsType<TutorialBattleManager>(GameContextManager.Instance.GetCurrentContext<MissionBattleGameContext>().BattleManager);
			// NewGuide.xml: ten thugs (soldier 1) and the hero 441.
			PlayerAttackingArmySharedData army = DataCenter.Instance.GetData<PlayerAttackingArmySharedData>(PlayerAttackingArmySharedData.SHARED_DATA).Data;
			Assert.Equal((10, 441), (army.GetSoldierQuantity(1, 1), army.GetHeroData().Single().Id));
			Assert.Equal((GameState.TUTORIAL_MISSION, attempts), OnServer(u => (u.Battle.MissionId, u.MissionCount)));
			LeaveBattle();
			Frames.UntilLive(() => OnServer(u => u.Guide & 1) != 0);
			Assert.True(TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.TROOPS));
		}

		/// <summary>
		/// A defence report filed pAge seconds ago, as the server files one (Battles.Report).
		/// </summary>
		static Mail FileReport(UserState pUser, long pAge)
		{
			Mail mail = new Mail { Content = "1,2;;;;" };
			mail.Info.Init();
			mail.Info.AutoId = (int)Boot.Servers.State.NextReportId();
			mail.Info.SrcUserId = 77;
			mail.Info.WinFlag = 60;
			mail.Info.DateTime = (uint)(Boot.Servers.State.Clock - pAge);
			pUser.Mails.Add(mail);
			return mail;
		}

		[Fact]
		public void TheReportsWindowListsTheDefenceReportsAndShowsOnesResult()
		{
			// Two attacks while the player was away, as the server files them (Battles.Report).
			OnServer(u =>
			{
				u.Mails.Clear();
				for (int i = 0; i < 2; i++)
				{
					FileReport(u, 7200).Info.Money = 300;
				}
				return u.Mails.Count;
			});
			MainMenu.Instance.OnReportsButtonPress();
			ReportsSection reports = null;
			Frames.UntilLive(() => (reports = Object.FindObjectOfType<ReportsSection>()) != null && reports.pUIGrid.transform.childCount == 2);
			BattleReportItem item = reports.pUIGrid.GetComponentsInChildren<BattleReportItem>()[0];
			Assert.Equal("-300", item.labelMoney.text);
			// Filed two hours ago.
			Assert.Equal(TextHelper.GetFormatedText(1513, "2h"), item.labelTime.text);

			item.ButtonShowBattleResultGetClick();
			BattleMenu menu = null;
			Frames.UntilLive(() => (menu = Object.FindObjectOfType<BattleMenu>()) != null && menu.MyLossesItemRoot.transform.childCount > 0);

			// The defender's lost soldiers are the player's losses; one report is left unread.
			Assert.Equal(TextHelper.GetFormatedText(1849, 2), menu.MyLossesItemRoot.GetComponentInChildren<CasualtyItem>().ValueLabel.text);
			UILabel badge = (UILabel)typeof(NewReportsScript).GetField("CountLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<NewReportsScript>());
			Frames.UntilLive(() => badge.text == "1");
			menu.OnExitButtonPress();
			Frames.Run(2);
			Assert.True(reports.animatedRoot.activeSelf);
			Assert.Equal(2, reports.pUIGrid.transform.childCount);
			Assert.Null(Object.FindObjectOfType<BattleMenu>());
			WindowManager.Instance.PopAllDialogs();
			OnServer(u => { u.Mails.Clear(); return 0; });
		}

		[Fact]
		public void AReportFiledAnHourAgoShowsItsHour()
		{
			int id = OnServer(u =>
			{
				u.Mails.Clear();
				return FileReport(u, 3600).Info.AutoId;
			});
			MainMenu.Instance.OnReportsButtonPress();
			BattleReportItem item = null;
			Frames.UntilLive(() => (item = Object.FindObjectsOfType<BattleReportItem>().FirstOrDefault(i => i.GetEmailID() == id)) != null);

			// The reports window gives a report's age in one unit (ReportsSection.cs:71).
			Assert.Equal(TextHelper.GetFormatedText(1513, "1h"), item.labelTime.text);
			WindowManager.Instance.PopAllDialogs();
			OnServer(u => { u.Mails.Clear(); return 0; });
		}

		[Fact]
		public void WithNoAttemptLeftTheAttackButtonSellsTheAttemptsForGems()
		{
			OnServer(u => u.MissionCount = 1);
			Attack(PickMission());
			LeaveBattle();
			int gems = UIUtil.getPlayerGems();
			Assert.Equal(0, Missions.MissionCount);

			PickMission().OnAttackButtonPress();
			CostPromptPopup prompt = Window<CostPromptPopup>();
			prompt.OnConfirmButton();
			Frames.UntilLive(() => Missions.MissionCount > 0 && UIUtil.getPlayerGems() != gems);

			// Dungen.xml: five attempts for 10 gems.
			Assert.Equal((5, gems - 10), (Missions.MissionCount, UIUtil.getPlayerGems()));
			Assert.Equal((5, gems - 10), OnServer(u => (u.MissionCount, u.Gems)));
			Assert.Equal("5", Object.FindObjectOfType<MissionSection>().TriesCountLabel.text);
			WindowManager.Instance.PopAllDialogs();
			Frames.Run(10);
		}

		[Fact]
		public void UsedAttemptsComeBackWhenTheRefillTimeHasPassed()
		{
			OnServer(u => u.MissionRefreshEnd = 0);
			Attack(PickMission());
			LeaveBattle();
			int attempts = Missions.MissionCount;
			MissionSection section = PickMission().GetComponentInParent<MissionSection>();
			Assert.Equal(attempts.ToString(), section.TriesCountLabel.text);
			// Dungen.xml: the attempts refill an hour after the first is used.
			Assert.Contains(section.TriesInfoLabel.text, new[] { 3600, 3599, 3598 }.Select(UIUtil.GetTimeString));

			Boot.Servers.AdvanceClock(3600);
			Frames.UntilLive(() => Missions.MissionCount == 5);

			Assert.Equal(("5", TextHelper.GetText(60022)), (section.TriesCountLabel.text, section.TriesInfoLabel.text));
			WindowManager.Instance.PopAllDialogs();
			Frames.Run(10);
		}

		[Fact]
		public void TheVictoryTableauStandsTwoUnitsAndLaysTheFallenOnes()
		{
			UnityEngine.GameObject scene = new UnityEngine.GameObject("VictoryScene");
			UnityEngine.Transform[] places = Enumerable.Range(0, 3).Select(i => new UnityEngine.GameObject("Place" + i).transform).ToArray();
			for (int i = 0; i < places.Length; i++)
			{
				places[i].position = new UnityEngine.Vector3(i, 0, 1);
			}
			VictoryScene tableau = scene.AddComponent<VictoryScene>();
			tableau.standingLocations = places.Take(2).ToArray();
			tableau.deadLocations = places.Skip(2).ToArray();

			Func<string, MeshAnimator[]> playing = pClip => Object.FindObjectsOfType<MeshAnimator>().Where(a => a.IsPlaying && a.CurrentAnimation.Name == pClip && a.transform.position.z == 1).ToArray();
			Frames.Until(() => playing("Die").Length == 1);

			Assert.Equal(new[] { 0f, 1f }, playing("Idle").Select(a => a.transform.position.x).OrderBy(x => x));
			Assert.Equal(2f, playing("Die").Single().transform.position.x);
			foreach (UnityEngine.GameObject unit in playing("Idle").Concat(playing("Die")).Select(a => a.gameObject).Concat(places.Select(p => p.gameObject)).Append(scene))
			{
				Object.Destroy(unit);
			}
			Frames.Run(1);
		}

	}
}
