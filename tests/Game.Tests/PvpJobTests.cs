/*
 * Drives PVP battles in the booted game from the base and checks the client against the server's
 * state. Attack starts a battle through a given entry point, waits for the PVP_BATTLE_HAS_OPENED
 * notification and gives back the gold the server took. Deploy attacks a generated defender and
 * lands one soldier through Tap, which sets NGUI's last raycast hit and presses the ground
 * collider. Server state is only touched under the lock on Boot.Servers.State. Every test ends in
 * Leave, which ends the battle and returns to the base for the next test.
 */
using System;
using System.Linq;
using System.Reflection;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.PVP;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using Server;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The PVP battle jobs, from the base: attacking, deploying, the fight, the result.</summary>
	public class PvpJobTests : BootedGame
	{
		/// <summary>
		/// The server's record of the signed-in player, looked up by the client's UserID. Callers
		/// read it while holding the lock on Boot.Servers.State.
		/// </summary>
		static UserState Me
		{
			get { return Boot.Servers.State.Users[AuthManager.Instance.UserID]; }
		}

		/// <summary>Runs pAttack and waits until the battle has opened; gives the opponent's name and
		/// the gold the attack cost, which it hands back on the server (the other tests build with
		/// the starter gold; the finish brings the client's gold up to it).</summary>
		static string Attack(Action pAttack, out int pCost)
		{
			HaveFighters();
			string name = null;
			int gold;
			// The gold is read before the attack so the cost is the difference. For example, 5000
			// before and 4800 after gives pCost 200, and 5000 is written back.
			lock (Boot.Servers.State)
			{
				gold = Me.Gold;
			}
			// The listener is added before the attack starts so the opened notification cannot
			// come first. Its second argument is the opponent's name.
			NotificationCenter.Instance.AddSingleListener<int, string, bool>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", (pStart, pName, pChosen) => name = pName);
			pAttack();
			Frames.UntilLive(() => name != null);
			lock (Boot.Servers.State)
			{
				pCost = gold - Me.Gold;
				Me.Gold = gold;
			}
			return name;
		}

		static string Attack(Action pAttack)
		{
			int cost;
			return Attack(pAttack, out cost);
		}

		/// <summary>Ends the battle from its HUD and, once the result shows, exits back to the base.</summary>
		internal static void Leave()
		{
			BattleMenu menu = Object.FindObjectOfType<BattleMenu>();
			menu.OnEndBattleButtonPress();
			// menu == null covers a battle whose HUD is already gone. Otherwise the wait lasts
			// until the finished panel shows, and only then is exit pressed.
			Frames.UntilLive(() => menu == null || menu.BattleFinishedHUDRoot.activeSelf);
			if (menu != null)
			{
				menu.OnExitButtonPress();
			}
			UntilBaseShown();
		}

		static BattleData Battle
		{
			// Looked up in DataCenter on every access rather than kept by the test.
			get { return DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData").Data; }
		}

		[Fact]
		public void ARandomOpponentsBaseOpensWithItsNameAndLoot()
		{
			string name = Attack(() => MainMenu.Instance.OnBattleFightPlayerButtonPress());
			try
			{
				UserState defender;
				lock (Boot.Servers.State)
				{
					defender = Me.Battle.Defender;
					Assert.True(Me.Battle.RandomOpponent);
					// Only the defender's buildings with level 0 or more are expected among the
					// battle's buildings.
					Assert.Equal(defender.Buildings.Count(b => b.Level >= 0), Battle.BuildingData.Count);
				}
				BattleMenu menu = Object.FindObjectOfType<BattleMenu>();
				Assert.Equal(defender.Name, name);
				Assert.Equal(defender.Name, menu.EnemyNameLabel.text);
				// The loot label shows AvailableGold in N0 format, so 12345 reads as 12,345 under
				// an English culture.
				Assert.Equal(Battle.AvailableGold.ToString("N0"), menu.MoneyLootLabel.text);
				// A random opponent leaves the next-enemy button shown, while a chosen one hides
				// it, as the next test checks.
				Assert.True(menu.NextEnemyRoot.activeSelf);
			}
			finally
			{
				Leave();
			}
		}

		[Fact]
		public void AChosenPlayerIsAttackedWithoutTheNextButton()
		{
			UserState chosen;
			lock (Boot.Servers.State)
			{
				// GenerateUser makes a new server player to attack by id.
				chosen = Boot.Servers.State.GenerateUser();
			}

			// An attack by id goes through the player-view notification instead of the main menu's
			// fight button.
			string name = Attack(() => NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE", chosen.UserId));
			try
			{
				lock (Boot.Servers.State)
				{
					Assert.Same(chosen, Me.Battle.Defender);
					Assert.False(Me.Battle.RandomOpponent);
				}
				Assert.Equal(chosen.Name, name);
				Assert.False(Object.FindObjectOfType<BattleMenu>().NextEnemyRoot.activeSelf);
			}
			finally
			{
				Leave();
			}
		}

		[Fact]
		public void NextSwapsTheOpponentForAnotherAtTheAttacksCost()
		{
			Attack(() => MainMenu.Instance.OnBattleFightPlayerButtonPress());
			long first;
			lock (Boot.Servers.State)
			{
				first = Me.Battle.ReportId;
			}
			try
			{
				int cost;
				// Next opens a new battle, so Attack waits for a second opened notification and
				// measures the gold taken for this one.
				Attack(() => Object.FindObjectOfType<BattleMenu>().OnNextEnemyButtonPress(), out cost);

				lock (Boot.Servers.State)
				{
					Assert.NotEqual(first, Me.Battle.ReportId);
				}
				Assert.Equal(DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.PvpBattleCost, cost);
				// The swap must replace the battle in place rather than stack a second menu.
				Assert.Single(Object.FindObjectsOfType<BattleMenu>());
				Assert.NotNull(GameContextManager.Instance.GetCurrentContext<PVPBattleContext>());
			}
			finally
			{
				Leave();
			}
		}

		/// <summary>A tap on the battle's ground where the pointer last hit (BattleGroundInputController.OnTouchEvent).</summary>
		internal static void Tap()
		{
			// The tap lands where NGUI's last raycast hit (BattleGroundInputController.cs:106): tile
			// (35, 35), clear of the starter base's row and its defended ring.
			object hit = new UnityEngine.RaycastHit();
			// RaycastHit.point has no public setter, so its backing field is set by reflection.
			// The struct is boxed in hit so SetValue changes that copy, which is then unboxed into
			// UICamera.lastHit.
			typeof(UnityEngine.RaycastHit).GetField("<point>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hit, new UnityEngine.Vector3(-3.25f, 0f, -3.25f));
			UICamera.lastHit = (UnityEngine.RaycastHit)hit;
			UnityEngine.GameObject ground = Object.FindObjectOfType<GroundCollider>().gameObject;
			// A press followed by a release on the ground collider's object makes the tap the
			// ground input handles.
			ground.SendMessage("OnPress", true);
			ground.SendMessage("OnPress", false);
		}

		[Fact]
		public void ASelectedSoldierIsDeployedWhereTheGroundIsTappedAndTheFightBegins()
		{
			Attack(() => MainMenu.Instance.OnBattleFightPlayerButtonPress());
			try
			{
				BattleMenu menu = Object.FindObjectOfType<BattleMenu>();
				// The first item that is not a hero is a soldier stack. Its value is the count
				// left to deploy, which drops by one for each landing.
				DeployUnitItem item = menu.DeployItemRoot.GetComponentsInChildren<DeployUnitItem>().First(i => !i.GetIsHero());
				int count = item.GetValue();
				bool started = false;
				NotificationCenter.Instance.AddSingleListener<int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_STARTED", pEnd => started = true);

				item.Select();
				Tap();
				Frames.UntilLive(() => started && Battle.SoldierData.Count > 0);

				Assert.Equal(count - 1, item.GetValue());
				Assert.True(Battle.SoldierData.Values.Single().AttackUnit);
				// Waits, under the lock, until the server marks its battle as begun.
				Frames.UntilLive(() => { lock (Boot.Servers.State) { return Me.Battle.Begun; } });
			}
			finally
			{
				Leave();
			}
		}

		/// <summary>Attacks a new player (with the starter base, and what pBuild adds to it) and
		/// deploys a soldier on the ground.</summary>
		static UserState Deploy(Action<UserState> pBuild)
		{
			UserState defender;
			lock (Boot.Servers.State)
			{
				defender = Boot.Servers.State.GenerateUser();
				// pBuild changes the defender while the lock is held, before the attack reads it.
				pBuild(defender);
			}
			Attack(() => NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE", defender.UserId));
			Object.FindObjectOfType<BattleMenu>().DeployItemRoot.GetComponentsInChildren<DeployUnitItem>().First(i => !i.GetIsHero()).Select();
			Tap();
			// Waits until the landed soldier shows up as an attacking unit in the battle data.
			Frames.UntilLive(() => Battle.SoldierData.Values.Any(s => s.AttackUnit));
			return defender;
		}

		[Fact]
		public void ASoldierDestroysTheWholeBaseTakesItsLootAndTheBattleEndsWithThreeFlames()
		{
			UserState defender = Deploy(u => { });
			try
			{
				PlayerData player = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data;
				int gold = player.Gold;
				int before;
				lock (Boot.Servers.State)
				{
					before = Me.Gold;
				}
				BattleMenu menu = Object.FindObjectOfType<BattleMenu>();

				// The thug (Soldier.xml Move_Speed 200, 2 units a second: AbstractBattleMobileUnit.MOVING_SPEED_MULTIPLIER)
				// reaches the nearest building and hits it within 30 s of the battle's 210 (PVPConsts).
				Frames.Until(() => Battle.BuildingData.Values.Any(b => b.Health < b.MaxHealth), 30 * 30);
				Frames.Until(() => Battle.DestructionPercent > 0, 30000);

				// DestructionPercent is a fraction shown as a whole percent, and the cast
				// truncates: 0.456 becomes 45 before AddPercentSign.
				Assert.Equal(TextHelper.AddPercentSign((int)(Battle.DestructionPercent * 100)), menu.BattleProgressPercentLabel.text);

				Frames.Until(() => Battle.DestructionPercent >= 1, 60000);
				Frames.UntilLive(() => menu.BattleFinishedHUDRoot.activeSelf && Object.FindObjectOfType<BattleResutlsFX>() != null);
				// Two more frames pass before the result labels are read.
				Frames.Run(2);

				Assert.True(player.Gold > gold);
				BattleResutlsFX results = Object.FindObjectOfType<BattleResutlsFX>();
				Assert.Equal("victory", results.TitleAndBacking.TitleSprite.spriteName);
				lock (Boot.Servers.State)
				{
					Assert.Null(Me.Battle);
					// The server clears the player's battle when it finishes. The loot shown is
					// the server's gold gain in N0 format, and the client's gold must equal the
					// server's.
					Assert.Equal((Me.Gold - before).ToString("N0"), results.LootDisplay.MoneyLabel.text);
					Assert.Equal(Me.Gold, player.Gold);
				}
			}
			finally
			{
				Leave();
			}
		}

		[Fact]
		public void ATowerShootsTheSoldierDeadAndTheLossIsReportedAndListed()
		{
			HaveFighters();
			// Sums soldier id 1 over every building whose BuildingId is 3, read under the lock. A
			// building without that soldier adds 0.
			Func<int> thugs = () => { lock (Boot.Servers.State) { return Me.Buildings.Where(b => b.BuildingId == 3).Sum(b => b.Soldiers.TryGetValue(1, out int n) ? n : 0); } };
			int before = thugs();
			// An archer tower in reach of the place the soldier lands.
			Deploy(u => u.Buildings.Add(new BuildingState { IndexId = u.NextIndexId(), BuildingId = (int)BuildingDataBag.BuildingType.ArcherTower, PosX = 42, PosY = 35 }));
			try
			{
				int killed = 0;
				// The second argument is the killed soldier's id, so 0 means none has died yet.
				NotificationCenter.Instance.AddSingleListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", (pCamp, pSoldier) => killed = pSoldier);

				Frames.Until(() => killed != 0, 30000);
				BattleMenu menu = Object.FindObjectOfType<BattleMenu>();
				menu.OnEndBattleButtonPress();
				Frames.UntilLive(() => menu.BattleFinishedHUDRoot.activeSelf);

				Assert.Equal(1, killed);
				// The dead thug is taken out of the attacker's own count on the server.
				Assert.Equal(before - 1, thugs());
				CasualtyItem lost = menu.MyLossesItemRoot.GetComponentsInChildren<CasualtyItem>().Single();
				// The losses list has a single row: the thug icon and text 1849 formatted with a
				// count of 1.
				Assert.Equal(("thug_s", TextHelper.GetFormatedText(1849, new object[] { 1 })), (lost.Icon.spriteName, lost.ValueLabel.text));
			}
			finally
			{
				Leave();
			}
		}

		[Fact]
		public void TheHudTurnsFromThePreparationToTheBattleCountdownWithTheProgress()
		{
			Attack(() => MainMenu.Instance.OnBattleFightPlayerButtonPress());
			try
			{
				BattleMenu menu = Object.FindObjectOfType<BattleMenu>();
				Frames.Run(1);
				// Before any deploy, the title shows text 1501 and the progress bar is hidden. A
				// deploy switches the title to 1502 and shows the bar at 0%.
				Assert.Equal((TextHelper.GetText(1501), false), (menu.BattleTimeTitleLabel.text, menu.BattleProgressRoot.activeSelf));
				Assert.NotEqual("", menu.BattleTimeLabel.text);

				menu.DeployItemRoot.GetComponentsInChildren<DeployUnitItem>().First(i => !i.GetIsHero()).Select();
				Tap();
				Frames.UntilLive(() => menu.BattleProgressRoot.activeSelf);

				Assert.Equal(TextHelper.GetText(1502), menu.BattleTimeTitleLabel.text);
				Assert.Equal(TextHelper.AddPercentSign(0), menu.BattleProgressPercentLabel.text);
				Assert.False(menu.NextEnemyRoot.activeSelf);
			}
			finally
			{
				Leave();
			}
		}
	}
}
