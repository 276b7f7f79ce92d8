/*
 * Drives the game's jobs in the booted game as its buttons and handlers do, mostly by sending the
 * same notifications. It then checks each outcome twice: in the client's managers and player data,
 * and in the server state read through OnServer. Each test listens for the notice that marks its
 * job done and waits with Frames.UntilLive. Timed work is made to finish by moving the server
 * clock with Boot.Servers.AdvanceClock, so the checks do not depend on real time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using Server;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game's jobs in the booted game, started by the call its button or handler
	/// makes, through the client's own managers and the server stand-in.</summary>
	public class GameJobTests : BootedGame
	{
		[Fact]
		public void ABuildingIsUnderConstructionUntilItsTimeHasPassedAndCostsItsPrice()
		{
			// Gold is read first because the price is checked as a difference from it.
			int gold = Player.Gold;
			bool placing = false;
			BuildingManagerNotification.BuildingInfo? started = null;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.GhostBuildingInfo>(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, pInfo => placing = true);
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_CREATE_BUILDING, pInfo => started = pInfo);
			// The shop item's button (ShopItem.cs:204), then the placed ghost's build button (TargetFollowingBuildButtons.cs:63).
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING, (int)BuildingDataBag.BuildingType.ArcherTower);
			// OnConfirm is found through FindObjectOfType, so the ghost and its buttons must exist
			// before the next line.
			Frames.Until(() => placing);
			UnityEngine.Object.FindObjectOfType<JALVEDOR.CCMafia.UI.TargetFollowingBuildButtons>().OnConfirm();
			// Waits for both the create request and a gold change, so the tower exists and its
			// price is taken before the asserts.
			Frames.UntilLive(() => started != null && Player.Gold != gold);

			PlayerBuildingEntity tower = (PlayerBuildingEntity)Buildings.GetRegisteredBuildingEntity(started.Value.indexId);
			// The archer tower's first level costs 1000 gold and takes 60 s (Building.xml).
			Assert.Equal((-1, true, gold - 1000), (tower.Level, tower.RemainingUpgradeTime > 0, Player.Gold));
			Assert.Equal((-1, gold - 1000), OnServer(u => (u.Building(tower.IndexId).Level, u.Gold)));
			// At 59 of the 60 seconds the server still has the building at -1; the next second
			// completes it.
			Boot.Servers.AdvanceClock(59);
			Assert.Equal(-1, OnServer(u => u.Building(tower.IndexId).Level));
			Boot.Servers.AdvanceClock(1);
			Frames.UntilLive(() => tower.Level == 0);
			Assert.Equal(0, tower.RemainingUpgradeTime);
			// Completion sets the level to 0 and clears the work end time to 0.
			Assert.Equal((0, 0L), OnServer(u => (u.Building(tower.IndexId).Level, u.Building(tower.IndexId).WorkEnd)));
		}

		[Fact]
		public void TrainedSoldiersJoinTheArmyCampWhenTheirTimeHasPassed()
		{
			int camp = Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.Barrack).IndexId;
			ArmyCampSharedData army = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(camp)).Data;
			// Sums the quantity of soldier 1 over all completed groups; the camp may already hold
			// some, hence the count taken before.
			Func<int> trained = () => army.GetCompletedSoldiers().Where(s => s.SoldierId == 1).Sum(s => s.Quantity);
			int before = trained();
			int mana = Player.Mana;
			TrainThugs(2);
			CloseAll();
			// Two thugs at 25 mana each take 50.
			Frames.UntilLive(() => Player.Mana == mana - 50);

			// Soldier 1 trains in 20 s for 25 mana (Soldier.xml).
			Assert.Equal((1, 2, mana - 50), (army.GetCreatingSoldiers()[0].SoldierId, army.GetCreatingSoldiers()[0].Quantity, Player.Mana));
			Assert.Equal((2, mana - 50), OnServer(u => (u.Building(camp).Training.Single().Num, u.Mana)));
			// 40 seconds covers two thugs at 20 seconds each.
			Boot.Servers.AdvanceClock(40);
			Frames.UntilLive(() => trained() == before + 2);
			Assert.Empty(army.GetCreatingSoldiers());
			// Soldiers is keyed by soldier id, so [1] is the thug count; the training list is
			// empty afterwards.
			Assert.Equal((before + 2, 0), OnServer(u => (u.Building(camp).Soldiers[1], u.Building(camp).Training.Count)));
		}

		[Fact]
		public void CollectingAMineMovesWhatItMadeIntoTheVault()
		{
			PlayerResourceFactoryBuildingEntity mine = (PlayerResourceFactoryBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.GoldMine);
			// Starting the mine's storage at the current clock means an hour's advance yields
			// exactly one hour's output.
			OnServer(u => u.Building(mine.IndexId).StorageTime = Boot.Servers.State.Clock);
			int gold = Player.Gold;
			bool collected = false;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.FactoryBuildingInfo>(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTED, pInfo => collected = true);
			Boot.Servers.AdvanceClock(3600);
			// The mine's ready-to-collect marker (PlayerResourceFactoryBuildingEntity.cs:50).
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTION_REQUEST, mine.IndexId);
			Frames.UntilLive(() => collected && Player.Gold != gold);

			// The gold mine makes 200 an hour (Building.xml).
			Assert.Equal(gold + 200, Player.Gold);
			// Collection empties the mine's storage on the server and adds its output to the
			// server's gold.
			Assert.Equal((0, gold + 200), OnServer(u => (u.Building(mine.IndexId).Storage, u.Gold)));
		}

		[Fact]
		public void AWorldChatLineReachesThePlayersPoll()
		{
			ChatLogSharedData world = DataCenter.Instance.GetData<ChatLogSharedData>(ChatLogSharedData.SHARED_DATA_WORLD).Data;
			// The world chat tab's send (WorldChatTab.cs:139), then the chat poller's tick (ChatPolling.cs:16).
			NotificationCenter.Instance.Notify<string>(ChatManagerNotification.CHAT_SEND_WORLD, "hello");
			NotificationCenter.Instance.Notify(ChatManagerNotification.CHAT_POLL);
			Frames.UntilLive(() => world.ChatLog.Length > 0);

			Assert.Equal((AuthManager.Instance.UserID, "hello"), (world.ChatLog.GetItem(0).UserId, world.ChatLog.GetItem(0).Message));
			Assert.Equal("hello", GameServers.CString(OnServer(u => Boot.Servers.State.WorldChat.Last().Content)));
		}

		[Fact]
		public void ACompletedTutorialStepIsKeptByTheServer()
		{
			// The battle menu completes the troops step after its mission (BattleMenu.cs:729).
			NotificationCenter.Instance.Notify<TutorialManager.GameTutorial>(TutorialManagerNotification.TUTORIAL_COMPLETE_STEP, TutorialManager.GameTutorial.TROOPS);
			// The server keeps completed steps in Guide, so a non-zero value means the step has
			// arrived there.
			Frames.UntilLive(() => OnServer(u => u.Guide) != 0);

			Assert.True(TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.TROOPS));
			// Guide holds one bit per step: a step numbered 3 would give 8.
			Assert.Equal(1 << (int)TutorialManager.GameTutorial.TROOPS, OnServer(u => u.Guide));
		}

		[Fact]
		public void HiringAHeroWithGemsDrawsAHeroOfTheTableForItsPrice()
		{
			// 500 gems cover one 150-gem hire and leave 350.
			SetMoney(u => u.Gems = 500);
			List<int> hired = null;
			NotificationCenter.Instance.AddSingleListener<HeroConsts.Hero_Hire_Model, List<int>>(HeroManagerNotification.HERO_RESPONSE_CREATEHERO, (pModel, pHeroes) => hired = pHeroes);
			// The hero bag's hire-with-gems button, then the hire window's hire-one button.
			HeroHireSection hire = HireWindow(b => b.OnHireWithGemsButtonPress());
			hire.OnButtonHireOneHeroGetClick();
			// The hired hero shows in the window's center place (HeroHireSection.cs:272).
			Frames.UntilLive(() => hired != null && Player.Gems == 350 && hire.centerHireHeroItem.gameObject.activeSelf);

			PlayerHeroData heroes = DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.HERO_INFO_LIST).Data;
			// Hero.xml: heroes 441 and 442 for 150 gems each.
			Assert.Contains(heroes.GetHeroInfoByID(hired.Single()).HeroID, new[] { 441, 442 });
			// The server's hero for the returned id matches the client's, and the server also
			// holds 350 gems.
			Assert.Equal((heroes.GetHeroInfoByID(hired.Single()).HeroID, 350), OnServer(u => (u.Hero(hired.Single()).HeroId, u.Gems)));
			CloseAll();
		}

		[Fact]
		public void AHeroHiredForHonorRaisesTheDaysHonorHires()
		{
			int hires = Player.HonorHeroHireCount;
			// HeroHonorLottery.xml: the day's first hire is 50 honor, the second 100, then 200 each.
			int price = GameData.Instance.HeroHonorLotteryData.GetHireHonorCost(hires);
			SetMoney(u => u.Honor += price);
			int honor = Player.Honor;
			HeroConsts.Hero_Hire_Model? model = null;
			NotificationCenter.Instance.AddSingleListener<HeroConsts.Hero_Hire_Model, List<int>>(HeroManagerNotification.HERO_RESPONSE_CREATEHERO, (pModel, pHeroes) => model = pModel);
			// The hero bag's hire-with-honor button, then the hire window's honor button.
			HireWindow(b => b.OnHireWithHonorButtonPress()).OnButtonHireHeroByCredGetClick();
			Frames.UntilLive(() => model != null && Player.Honor == honor - price);

			// Cred is the model the honor hire reports; the day's honor hire count rises by one on
			// client and server alike.
			Assert.Equal((HeroConsts.Hero_Hire_Model.Cred, hires + 1), (model.Value, Player.HonorHeroHireCount));
			Assert.Equal((hires + 1, honor - price), OnServer(u => (u.HonorHeroNum, u.Honor)));
			CloseAll();
		}
	}
}
