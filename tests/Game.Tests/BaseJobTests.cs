using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.Soldier;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The player base's jobs in the booted game, each started by the call its button or
	/// handler makes, through the client's own managers and the server stand-in.</summary>
	public class BaseJobTests : BootedGame
	{
		static PlayerBuildingEntity First(BuildingDataBag.BuildingType pType)
		{
			return (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(pType);
		}

		/// <summary>The level-up button's request (BuildingLevelUpUI.cs:121), until the timer runs.</summary>
		static void Upgrade(PlayerBuildingEntity pBuilding)
		{
			NotificationCenter.Instance.Notify<BuildingManagerNotification.TransactionInfo>(BuildingManagerNotification.DO_UPGRADE_BUILDING, new BuildingManagerNotification.TransactionInfo { buildingId = pBuilding.IndexId });
			Frames.UntilLive(() => pBuilding.RemainingUpgradeTime > 0);
		}

		[Fact]
		public void AnUpgradeRaisesTheLevelWhenItsTimeHasPassed()
		{
			PlayerBuildingEntity hall = First(BuildingDataBag.BuildingType.TownHall);
			// The town hall's next level's price in gold and time (Building.xml), from the level it stands at (the wall row test raises it too).
			int level = hall.Level;
			GeneralBuildingLevelData next = GameData.Instance.BuildingData.GetBuildingLevelData(hall.EntityData.ID, level + 1);
			OnServer(u => u.Gold += next.UpgradeCost.Amount);
			int gold = OnServer(u => u.Gold);
			bool completed = false;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_COMPLETED, pInfo => completed = pInfo.indexId == hall.IndexId);
			Upgrade(hall);
			Frames.UntilLive(() => Player.Gold == gold - next.UpgradeCost.Amount);

			Assert.Equal((level, next.UpgradeTime), (hall.Level, hall.RemainingUpgradeTime));
			Boot.Servers.AdvanceClock(next.UpgradeTime);
			Frames.UntilLive(() => completed);
			Assert.Equal((level + 1, 0), (hall.Level, hall.RemainingUpgradeTime));
			Assert.Equal((level + 1, 0L, gold - next.UpgradeCost.Amount), OnServer(u => (u.Building(hall.IndexId).Level, u.Building(hall.IndexId).WorkEnd, u.Gold)));
		}

		[Fact]
		public void AnUpgradeFinishedNowForGemsReachesTheLastLevelWhoseMenuOffersNoLevelUp()
		{
			PlayerBuildingEntity vault = First(BuildingDataBag.BuildingType.GoldVault);
			SetMoney(u => u.Mana += 1200);
			LevelUp(vault);
			CloseAll();
			int gems = Player.Gems;
			// The finish-now button, then its prompt's confirm.
			Enter<CostPromptPopup>(vault, "button_menu_finish_now").OnConfirmButton();
			Frames.UntilLive(() => vault.Level == 1 && Player.Gems != gems);

			// 300 s left are worth 1 gem (UIUtil.ConvertBuildingTimeToGems).
			Assert.Equal((0, gems - 1), (vault.RemainingUpgradeTime, Player.Gems));
			Assert.Equal((1, gems - 1), OnServer(u => (u.Building(vault.IndexId).Level, u.Gems)));
			// At its last level the vault's menu holds only its info button (Building.xml Button_Type 1,9),
			// and a tap on the town hall still opens the hall's menu.
			CloseAll();
			Assert.Single(MenuButtons(vault));
			Assert.NotEmpty(MenuButtons(First(BuildingDataBag.BuildingType.TownHall)));
			CloseAll();
		}

		[Fact]
		public void CancellingAnUpgradeStopsItAndPaysItsPriceBack()
		{
			// The gold mine's second level (600 mana, Building.xml) requires no town hall level.
			PlayerBuildingEntity mine = First(BuildingDataBag.BuildingType.GoldMine);
			OnServer(u => u.Mana += 600);
			int mana = OnServer(u => u.Mana);
			bool cancelled = false;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_CANCELLED, pInfo => cancelled = true);
			Upgrade(mine);
			// The cancel prompt's callback (TargetFollowingMenuButtonFactory.cs:362).
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_CANCEL_BUILDING, mine.IndexId);
			Frames.UntilLive(() => cancelled && Player.Mana == mana);

			Assert.Equal((0, 0), (mine.Level, mine.RemainingUpgradeTime));
			Assert.Equal((0, 0L, mana), OnServer(u => (u.Building(mine.IndexId).Level, u.Building(mine.IndexId).WorkEnd, u.Mana)));
		}

		/// <summary>The mine's menu: info, level-up, collect, then remove (Building.xml Button_Type
		/// 1,2,4,8,9), until the removal runs.</summary>
		static void Remove(PlayerBuildingEntity pMine)
		{
			int gold = Player.Gold;
			bool removing = false;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_DELETE_BUILDING, pInfo => removing = true);
			MenuButtons(pMine)[3].ButtonClicked();
			Frames.UntilLive(() => removing && Player.Gold != gold);
		}

		[Fact]
		public void ACancelledRemovalPaysItsPriceBackAndARemovedBuildingGoesWhenItsTimeHasPassed()
		{
			PlayerBuildingEntity mine = Place(BuildingDataBag.BuildingType.ManaMine, u => u.Gold += 300);
			Boot.Servers.AdvanceClock(10);
			Frames.UntilLive(() => mine.Level == 0);
			int gold = Player.Gold;
			bool cancelled = false;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_CANCELLED, pInfo => cancelled = true);
			Remove(mine);
			// Removing a mana mine costs its level's 150 gold and 10 s (Building.xml).
			Assert.Equal((10, gold - 150), (mine.RemainingUpgradeTime, Player.Gold));
			// The menu's cancel button (TargetFollowingMenuButtonFactory.cs:136), then its prompt's confirm.
			CloseAll();
			Enter<PromptPopup>(mine, "button_menu_cancel").OnConfirmButton();
			Frames.UntilLive(() => cancelled && Player.Gold == gold);

			Assert.Equal(0, mine.RemainingUpgradeTime);
			Assert.Equal((0L, false, gold), OnServer(u => (u.Building(mine.IndexId).WorkEnd, u.Building(mine.IndexId).Removing, u.Gold)));
			CloseAll();
			bool removed = false;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_DELETED, pInfo => removed = true);
			Remove(mine);
			Boot.Servers.AdvanceClock(10);
			Frames.UntilLive(() => removed);
			Frames.Run(1);
			Assert.Null(Buildings.GetRegisteredBuildingEntity(mine.IndexId));
			Assert.True(mine.SceneObject == null);
			Assert.Null(OnServer(u => u.Building(mine.IndexId)));
		}

		[Fact]
		public void ABuildingDraggedToAFreeSpotStaysThereOnTheServer()
		{
			PlayerBuildingEntity vault = First(BuildingDataBag.BuildingType.GoldVault);
			BuildingEntityInput input = vault.SceneObject.GetComponent<BuildingEntityInput>();
			// A move lands on even tiles (PlayerBuildingEntity.EntityMovedEventHandler).
			Point2D to = new Point2D(vault.TopLeftCoords.x & ~1, (vault.TopLeftCoords.y - 10) & ~1);
			// A tap selects, a press picks up and a release drops (BuildingEntityInput.OnPress);
			// the drag between is the input's own move (OnDrag, which reads a touch the engine stand-in never has).
			vault.SceneObject.SendMessage("OnPress", false);
			vault.SceneObject.SendMessage("OnPress", true);
			typeof(BuildingEntityInput).GetMethod("OnEntityMoved", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(input, new object[] { vault.TopLeftCoords, to });
			vault.SceneObject.SendMessage("OnPress", false);
			Frames.UntilLive(() => OnServer(u => u.Building(vault.IndexId).PosY) == to.y + vault.EntityData.Lattice2);

			Assert.Equal(to, vault.TopLeftCoords);
			Assert.Equal(to.x + vault.EntityData.Lattice2, OnServer(u => u.Building(vault.IndexId).PosX));
			NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DESELECT);
		}

		[Fact]
		public void APlacedWallOffersTheNextWall()
		{
			int gold = Player.Gold;
			List<PlayerBuildingEntity> walls = PlaceWalls(2);

			// A wall costs 50 gold and no time (Building.xml): the 100 gold given went on the two.
			Assert.Equal((0, 0, gold), (walls[0].Level, walls[1].Level, Player.Gold));
			Assert.Equal((0, 0, gold), OnServer(u => (u.Building(walls[0].IndexId).Level, u.Building(walls[1].IndexId).Level, u.Gold)));
		}

		[Fact]
		public void GoldBoughtWithGemsFromTheShopGoesIntoTheVault()
		{
			int gold = Player.Gold, gems = Player.Gems;
			// The HUD's gems button opens the stash (MainMenu.cs:394); its gold row offers a tenth of the storage (Shop_config.xml).
			MainMenu.Instance.OnGemsButtonPress();
			ShopPurchaseItem row = null;
			Frames.Until(() => (row = UnityEngine.Object.FindObjectsOfType<ShopPurchaseItem>().FirstOrDefault(i => i.ValueIcon.spriteName == "icon_cash")) != null);
			int amount = Player.MaxGold / 10;
			Assert.Equal(amount.ToString("N0"), row.ValueLabel.text);
			int price = int.Parse(row.CostLabel.text);
			// The row's button, then its prompt's confirm (CostPromptPopup.OpenBuyCashWindow).
			row.OnButtonClick();
			CostPromptPopup prompt = Window<CostPromptPopup>();
			prompt.OnConfirmButton();
			Frames.UntilLive(() => Player.Gold == gold + amount && Player.Gems != gems);

			Assert.Equal(gems - price, Player.Gems);
			Assert.Equal((gold + amount, gems - price), OnServer(u => (u.Gold, u.Gems)));
			// The one gold vault holds it all (PlayerBaseResourceManager.DistributeResourcesIntoVaults).
			ResourcesBuildingSharedData stored = DataCenter.Instance.GetData<ResourcesBuildingSharedData>(ResourcesBuildingSharedData.SHARED_DATA).Data;
			Assert.Equal(gold + amount, stored.GetBuildingStoredAmount(First(BuildingDataBag.BuildingType.GoldVault).IndexId));
		}

		[Fact]
		public void ABuilderBoughtWithGemsRaisesTheBuilders()
		{
			OnServer(u => u.Gems += 500);
			int workers = Player.WorkersMax;
			int gems = OnServer(u => u.Gems);
			// The add-builders prompt's confirm (CostPromptPopup.OpenAddBuildersWindow).
			NotificationCenter.Instance.Notify(PlayerManagerNotification.DO_INCREASE_WORKERS);
			Frames.UntilLive(() => Player.WorkersMax == workers + 1 && Player.Gems == gems - 500);

			// The third builder costs 500 gems (the shop's price).
			Assert.Equal((workers + 1, gems - 500), OnServer(u => (u.Workers, u.Gems)));
		}

		[Fact]
		public void AShieldBoughtWithGemsProtectsTheBaseForItsHours()
		{
			OnServer(u => u.Gems += 10);
			int gems = OnServer(u => u.Gems);
			bool shielded = false;
			DataContainer<PlayerData> protection = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_PROTECTION");
			DataContainer<PlayerData>.DataChangedDelegate changed = pData => shielded = true;
			protection.OnDataChanged += changed;
			// The shield item's prompt confirm (CostPromptPopup.OpenBuyProtectionWindow).
			NotificationCenter.Instance.Notify<int>(PlayerManagerNotification.DO_BUY_PROTECTION, 1);
			Frames.UntilLive(() => shielded && Player.Gems == gems - 10);
			protection.OnDataChanged -= changed;

			// Shield 1 is 24 hours for 10 gems (Shop_config.xml).
			Assert.InRange(Player.ProtectTimeStamp - JALVEDOR.Time.GetCurrentTimeStampSec(), 24 * 3600 - 5, 24 * 3600);
			Assert.Equal(gems - 10, OnServer(u => u.Gems));
			Assert.True(OnServer(u => u.ProtectEnd - Boot.Servers.State.Clock) >= 24 * 3600);
		}

		static int Camp
		{
			get { return Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.Barrack).IndexId; }
		}

		static ArmyCampSharedData Army
		{
			get { return DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(Camp)).Data; }
		}

		static int Trained()
		{
			return Army.GetCompletedSoldiers().Where(s => s.SoldierId == 1).Sum(s => s.Quantity);
		}

		/// <summary>The rows of the hire window's queue.</summary>
		static CreatingUnitItem[] Queued(HireUnitSection pWindow)
		{
			return pWindow.QueueItemRoot.GetComponentsInChildren<CreatingUnitItem>();
		}

		[Fact]
		public void CancellingTrainingTakesASoldierOffTheQueueAndPaysItsManaBack()
		{
			HireUnitSection window = TrainThugs(2);
			int mana = Player.Mana;
			// The queue row's click (CreatingUnitItem.OnClick).
			Queued(window).Single().gameObject.SendMessage("OnClick", null);
			Frames.UntilLive(() => Player.Mana == mana + 25);

			// Soldier 1 trains for 25 mana (Soldier.xml).
			Assert.Equal("x1", Queued(window).Single().CountLabel.text);
			Assert.Equal((1, mana + 25), OnServer(u => (u.Building(Camp).Training.Single().Num, u.Mana)));
			Queued(window).Single().gameObject.SendMessage("OnClick", null);
			Frames.UntilLive(() => !Army.GetCreatingSoldiers().Any());
			Assert.Empty(Queued(window));
			Assert.Empty(OnServer(u => u.Building(Camp).Training));
			CloseAll();
		}

		[Fact]
		public void APressPastTheCampsTroopSpaceQueuesNothing()
		{
			DataContainer<ArmyCampSharedData> queue = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCreatingSoldierSharedDataId(Camp));
			System.Func<int, int> space = pId => GameData.Instance.SoldierData.GetSoldierData(pId).Space;
			// The camp's troop space (Building.xml Soldiers_Total_Number) less its soldiers', trained and queued (Soldier.xml Space).
			int free = ((BarrackBuildingLevelData)GameData.Instance.BuildingData.GetBuildingLevelData((int)BuildingDataBag.BuildingType.Barrack, First(BuildingDataBag.BuildingType.Barrack).Level)).SoldiersTotalNumber
				- Army.GetCompletedSoldiers().Sum(s => space(s.SoldierId) * s.Quantity) - queue.Data.GetCreatingSoldiers().Sum(s => space(s.SoldierId) * s.Quantity);
			// A thug takes 1 and costs 25 mana (Soldier.xml); the mana of one more is given too.
			SetMoney(u => u.Mana += 25 * (free + 1));
			HireUnitSection window = TrainThugs(free);
			int mana = Player.Mana, queued = queue.Data.GetCreatingSoldiers().Sum(s => s.Quantity);
			bool answered = false;
			DataContainer<ArmyCampSharedData>.DataChangedDelegate changed = pData => answered = true;
			queue.OnDataChanged += changed;
			// The thug once more; the server answers with the queue as it is (1409).
			window.UnitItemRoot.GetComponentsInChildren<HireUnitItem>().Single(i => i.name == "01").gameObject.SendMessage("OnClick", null);
			Frames.UntilLive(() => answered);
			queue.OnDataChanged -= changed;

			Assert.Equal((queued, mana), (queue.Data.GetCreatingSoldiers().Sum(s => s.Quantity), Player.Mana));
			Assert.Equal((queued, mana), OnServer(u => (u.Building(Camp).Training.Sum(g => g.Num), u.Mana)));
			// The thugs queued here leave the queue again, their mana paid back (CreatingUnitItem.OnClick).
			for (int i = 0; i < free; i++)
			{
				Queued(window)[0].gameObject.SendMessage("OnClick", null);
			}
			Frames.UntilLive(() => queue.Data.GetCreatingSoldiers().Sum(s => s.Quantity) == queued - free);
			SetMoney(u => u.Mana -= 25 * (free + 1));
			CloseAll();
		}

		[Fact]
		public void TrainingShortOfManaPaysTheRestInGems()
		{
			int mana = OnServer(u => u.Mana);
			SetMoney(u => { u.Gems += 1; u.Mana = 35; });
			int gems = Player.Gems;
			HireUnitSection window = TrainThugs(1);
			Frames.UntilLive(() => Player.Mana == 10);
			// The thug again, then the hire-with-gems prompt's confirm for the 15 mana lacking.
			window.UnitItemRoot.GetComponentsInChildren<HireUnitItem>().Single(i => i.name == "01").gameObject.SendMessage("OnClick", null);
			Window<CostPromptPopup>().OnConfirmButton();
			Frames.UntilLive(() => Army.GetCreatingSoldiers().Single().Quantity == 2 && Player.Mana == 0 && Player.Gems == gems - 1);

			// Soldier 1 trains for 25 mana (Soldier.xml); 15 mana is 1 gem (UIUtil.ConvertResourceToGems).
			Assert.Equal((2, 0, gems - 1), OnServer(u => (u.Building(Camp).Training.Single().Num, u.Mana, u.Gems)));
			OnServer(u => u.Mana = mana - 50);
			Queued(window).Single().gameObject.SendMessage("OnClick", null);
			Queued(window).Single().gameObject.SendMessage("OnClick", null);
			Frames.UntilLive(() => !Army.GetCreatingSoldiers().Any() && Player.Mana == mana);
			CloseAll();
		}

		[Fact]
		public void SpeedingUpTrainingFinishesTheQueueForGems()
		{
			SetMoney(u => u.Gems += 1);
			int before = Trained();
			HireUnitSection window = TrainThugs(2);
			int gems = Player.Gems;
			// The finish-now button, then its prompt's confirm.
			window.OnFinishNowButtonPress();
			Window<CostPromptPopup>().OnConfirmButton();
			Frames.UntilLive(() => Trained() == before + 2 && Player.Gems == gems - 1);

			// Two soldiers' 40 s are worth 1 gem (UIUtil.ConvertSoldierTimeToGems).
			Assert.Empty(Queued(window));
			Assert.Equal((before + 2, 0, gems - 1), OnServer(u => (u.Building(Camp).Soldiers[1], u.Building(Camp).Training.Count, u.Gems)));
			CloseAll();
		}

		[Fact]
		public void ADismissedSoldierLeavesTheCamp()
		{
			TrainThugs(1);
			CloseAll();
			Boot.Servers.AdvanceClock(20);
			Frames.UntilLive(() => !Army.GetCreatingSoldiers().Any());
			int before = Trained();
			// Holding a soldier in the camp's info window (CompletedUnitItem.cs:78).
			NotificationCenter.Instance.Notify<int, int>(ArmyCampManagerNotification.ARMY_CAMP_DELETE_SOLDIER, Camp, 1);
			Frames.UntilLive(() => Trained() == before - 1);

			Assert.Equal(before - 1, OnServer(u => u.Building(Camp).Soldiers[1]));
		}

		[Fact]
		public void ASoldierLostInBattleLeavesTheCamp()
		{
			TrainThugs(1);
			CloseAll();
			Boot.Servers.AdvanceClock(20);
			Frames.UntilLive(() => !Army.GetCreatingSoldiers().Any());
			int before = Trained();
			// The battle's loss (MissionBattleManager.cs:241), and on the server as the battle's own messages tell it.
			OnServer(u => u.Building(Camp).Soldiers[1]--);
			NotificationCenter.Instance.Notify<int, int>(ArmyCampManagerNotification.ARMY_CAMP_KILLED_SOLDIER, Camp, 1);
			Frames.Run(1);

			Assert.Equal(before - 1, Trained());
		}

		[Fact]
		public void AUnitUpgradePaidInGoldCanBeFinishedNowForGems()
		{
			// The gunman (soldier 2), so the thug's training price stays as the other tests know it.
			OnServer(u => u.Gold += 8000);
			OnServer(u => u.Gems += 40);
			int gold = OnServer(u => u.Gold), gems = OnServer(u => u.Gems);
			TrainingCenterSharedData center = DataCenter.Instance.GetData<TrainingCenterSharedData>(TrainingCenterSharedData.DATA_NAME).Data;
			// The unit info's upgrade button (UnitInfoSection.cs:336), then the finish-now prompt
			// (CostPromptPopup.OpenSpeedUnitUpgradeWindow).
			NotificationCenter.Instance.Notify<int>(TrainingCenterManagerNotification.TRAINING_CENTER_UPGRADE_SOLDIER, 2);
			Frames.UntilLive(() => center.SoldierBeingUpgraded == 2 && Player.Gold == gold - 8000);
			// The gunman's upgrade costs 8000 gold and takes 7200 s (Soldier.xml).
			Assert.Equal((2, Boot.Servers.State.Clock + 7200), OnServer(u => (u.UpgradingSoldierId, u.SoldierUpgradeEnd)));
			NotificationCenter.Instance.Notify(TrainingCenterManagerNotification.TRAINING_CENTER_SPEED_UPGRADE_SOLDIER);
			Frames.UntilLive(() => center.SoldierBeingUpgraded == -1 && Player.Gems != gems);

			// 7200 s are worth 40 gems (UIUtil.ConvertSoldierTimeToGems).
			Assert.Equal((1, gems - 40), (TrainingCenterManager.Instance.GetSoldierLevel(2), Player.Gems));
			Assert.Equal((1, -1, gems - 40), OnServer(u => (u.SoldierLevels[2], u.UpgradingSoldierId, u.Gems)));
		}

		static MagicSharedData Magic
		{
			get { return DataCenter.Instance.GetData<MagicSharedData>(MagicSharedData.SHARED_DATA).Data; }
		}

		/// <summary>The relic hall that opens the magics, built once (2000 mana, 120 s in Building.xml).</summary>
		static void RelicHall()
		{
			if (Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.RelicHall) == null)
			{
				PlayerBuildingEntity hall = Place(BuildingDataBag.BuildingType.RelicHall, u => u.Mana += 2000);
				Boot.Servers.AdvanceClock(120);
				Frames.UntilLive(() => hall.Level == 0 && Magic.GetMagicLevel(0) == 1);
			}
		}

		[Fact]
		public void ResearchingAMagicRaisesItsLevelAndCanBeFinishedNow()
		{
			RelicHall();
			OnServer(u => u.Gold += 2000);
			OnServer(u => u.Gems += 20);
			int gold = OnServer(u => u.Gold), gems = OnServer(u => u.Gems);
			// The magic info's upgrade button (MagicInfo.cs:423), then its finish button's prompt
			// (CostPromptPopup.OpenFinishMagicUpgradeWindow).
			NotificationCenter.Instance.Notify<int>(MagicManagerNotification.MAGIC_UPGRADE_MAGIC, 0);
			Frames.UntilLive(() => Magic.MagicBeingUpgraded == 0 && Player.Gold == gold - 2000);
			// The drive-by's research costs 2000 gold and takes 1800 s (Magic.xml).
			Assert.Equal((0, Boot.Servers.State.Clock + 1800), OnServer(u => (u.UpgradingMagicId, u.MagicUpgradeEnd)));
			NotificationCenter.Instance.Notify(MagicManagerNotification.MAGIC_SPEED_UPGRADE_MAGIC);
			Frames.UntilLive(() => Magic.MagicBeingUpgraded == -1 && Player.Gems != gems);

			// 1800 s are worth 10 gems (UIUtil.ConvertSoldierTimeToGems).
			Assert.Equal((2, gems - 10), (Magic.GetMagicLevel(0), Player.Gems));
			Assert.Equal((1, -1, gems - 10), OnServer(u => (u.MagicLevels[0], u.UpgradingMagicId, u.Gems)));
		}

		[Fact]
		public void TwoSpellsBoughtFromTheMagicWindowFillItsSlots()
		{
			RelicHall();
			// The two spells' 1100 gold, and 800 for the drive-by, so that only the slots stop its buy.
			SetMoney(u => u.Gold += 1900);
			int gold = Player.Gold;
			// The relic hall menu's magic button (TargetFollowingMenuButtonFactory.cs:324).
			MagicSection.OpenWindow(First(BuildingDataBag.BuildingType.RelicHall).Level);
			MagicSection window = null;
			Frames.Until(() => (window = UnityEngine.Object.FindObjectOfType<MagicSection>()) != null && window.ItemRoot.transform.childCount == 10);
			// A level-1 hall holds two magics; the other slots show the levels that open them (Building.xml MaxBuyMagicKind).
			Assert.Equal(new[] { true, true, false, false }, window.OwnedMagicArray.Select(o => o.GetIsFree()));
			Assert.Equal(new[] { "", "", "2", "3" }, window.OwnedMagicArray.Select(o => o.LevelLabel.text));
			// A spell that the hall has not opened shows the hall level that opens it (Magic.xml's UpgradeBuildLevel).
			Assert.Equal(TextHelper.GetFormatedText(34016, new object[] { 2 }), window.ItemRoot.GetComponentsInChildren<MagicItem>().Single(i => i.GetID() == 9).NeedLabel.text);
			// Each spell's body button (MagicItem.cs:144): the nurse patch for 500 gold, the roid rage for 600 (Magic.xml).
			int[] spells = { 1, 2 };
			for (int slot = 0; slot < spells.Length; slot++)
			{
				window.ItemRoot.GetComponentsInChildren<MagicItem>().Single(i => i.GetID() == spells[slot]).OnBodyButtonPress();
				Frames.UntilLive(() => !window.OwnedMagicArray[slot].GetIsFree());
			}

			Assert.Equal(new[] { "magic_nursepatch", "magic_roidrage" }, window.OwnedMagicArray.Take(2).Select(o => o.IconSprite.spriteName));
			Assert.Equal((gold - 1100, gold - 1100), (Player.Gold, OnServer(u => u.Gold)));
			Assert.Equal(spells, OnServer(u => u.MagicSlots.ToArray()));
			// With no slot free, the drive-by's button asks for no buy (MagicItem.cs:146).
			bool asked = false;
			NotifyDelegate<int> buy = pId => asked = true;
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Magic.MAGIC_BUY_MAGIC", buy);
			window.ItemRoot.GetComponentsInChildren<MagicItem>().Single(i => i.GetID() == 0).OnBodyButtonPress();
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.Magic.MAGIC_BUY_MAGIC", buy);
			Assert.False(asked);
			WindowManager.Instance.PopAllDialogs();
			Frames.Run(2);
		}

		[Fact]
		public void AHeroBagSlotBoughtWithGemsOpensOneMoreSlot()
		{
			SetMoney(u => u.Gems += 10);
			int slots = Player.ChargeHeroNumber, gems = Player.Gems;
			HeroBagSection bag = HeroBag();
			bag.OnBuySlotButtonPress();
			Frames.UntilLive(() => Player.ChargeHeroNumber == slots + 1 && Player.Gems == gems - 10);

			// A slot costs 10 gems (Hero.xml's TakeHeroCash).
			Assert.Equal(TextHelper.GetDividedText(Heroes.GetHeroCount(), Heroes.GetMaxHeroGridNumber() + slots + 1), bag.HeroCountLabel.text);
			Assert.Equal((slots + 1, gems - 10), OnServer(u => (u.ChargeHeroNum, u.Gems)));
			CloseAll();
		}

		/// <summary>The hire window's hire-one button (HeroHireSection.cs:355), its 150 gems given first.</summary>
		static int Hire()
		{
			SetMoney(u => u.Gems += 150);
			List<int> hired = null;
			NotificationCenter.Instance.AddSingleListener<HeroConsts.Hero_Hire_Model, List<int>>(HeroManagerNotification.HERO_RESPONSE_CREATEHERO, (pModel, pHeroes) => hired = pHeroes);
			HireWindow(b => b.OnHireWithGemsButtonPress()).OnButtonHireOneHeroGetClick();
			Frames.UntilLive(() => hired != null);
			CloseAll();
			return hired.Single();
		}

		[Fact]
		public void AHerosInfoShowsItAndItsLockButtonLocksIt()
		{
			int hero = Hire();
			// The hero's tile in the bag, then the info's lock button (HeroInfoSection.cs:269).
			HeroInfoSection info = HeroInfo(hero);
			Assert.Equal(TextHelper.GetText(GameData.Instance.HeroData.GetHeroData(Heroes.GetHeroInfoByID(hero).HeroID).NameId), info.HeroName.text);
			info.OnButtonUnLockGetClick();
			Frames.Run(1);

			// Only the client keeps the lock.
			Assert.True(Heroes.GetHeroInfoByID(hero).Lock);
			Assert.True(info.gameObjectLock.activeSelf);
			CloseAll();
		}

		[Fact]
		public void ARerolledTalentIsKeptWhenConfirmed()
		{
			int hero = Hire();
			int gems = Player.Gems;
			HeroReRollConfirmSection window = RollZeal(hero);
			// The rolled talent's name (HeroTalents.xml's NameId 31301).
			Assert.Equal("Zeal", window.TalentName.text);
			// More rolls, each shown as the server rolled it, never the Lvl-0 "None" (Talent.xml's chances).
			for (int i = 0; i < 5; i++)
			{
				SetMoney(u => u.Gems += 300);
				int before = Player.Gems;
				window.OnButtonReRollGetClick();
				Frames.UntilLive(() => Player.Gems == before - 300);
				string rolled = OnServer(u => Boot.Servers.State.TalentData.TalentData.Single(t => t.Id == u.Hero(hero).NewTalentId).Name);
				Assert.Equal(("Zeal", "Zeal"), (rolled, window.TalentName.text));
			}
			// The window's keep button.
			window.OnButtonOKWithThisTalentGetClick();
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(hero).TalentId == 2);

			// The hero info shows the kept talent; each roll's 300 gems (Talent.xml's Cash, as the hero info
			// asks: HeroReRollConfirmSection.HERO_REROLL_COST) were given first.
			Assert.Equal("Zeal", Window<HeroInfoSection>().HeroTalentName.text);
			Assert.Equal((2, gems), OnServer(u => ((int)u.Hero(hero).TalentId, u.Gems)));
			CloseAll();
		}

		[Fact]
		public void AConsumedHeroLeavesTheRosterAndFeedsTheOther()
		{
			int hero = Hire(), food = Hire();
			int exp = Heroes.GetHeroInfoByID(hero).SkillExp;
			// The hero info's consume button (HeroInfoSection.cs:276) opens the window; a press on the
			// food's tile picks it into a slot, then the window's consume button.
			HeroConsumeSection.OpenWindow(hero);
			HeroConsumeSection window = null;
			HeroConsumeItem tile = null;
			Frames.Until(() => (window = UnityEngine.Object.FindObjectOfType<HeroConsumeSection>()) != null
				&& (tile = window.consumeItemroot.GetComponentsInChildren<HeroConsumeItem>().SingleOrDefault(i => i.pMainHeroEntity.ServerIndexId == food)) != null);
			tile.gameObject.SendMessage("OnClick", null);
			Assert.Equal((true, "+" + tile.GetExperienceIfBeConsumed()), (window.HeroBeConsumedList[0].gameObject.activeSelf, window.labelConsumeHeroExperience.text));
			window.OnButtonConsumeGetClick();
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(food) == null);
			WindowManager.Instance.PopAllDialogs();

			// The food's Exp (100 or 150, twice when it shares the hero's Mark, Hero.xml) goes to the hero's skill.
			Assert.True(Heroes.GetHeroInfoByID(hero).SkillExp > exp);
			Assert.Equal(Heroes.GetHeroInfoByID(hero).SkillExp, OnServer(u => (int)u.Hero(hero).SkillExp));
			Assert.Null(OnServer(u => u.Hero(food)));
		}

		[Fact]
		public void AGarrisonedHeroIsBoundToItsBuilding()
		{
			int hero = Hire();
			int hall = First(BuildingDataBag.BuildingType.TownHall).IndexId;
			// A garrison section item's click (GarrisonSection.cs:369); its opener is never called.
			NotificationCenter.Instance.Notify<int, int[], int>(HeroManagerNotification.HERO_REQUEST_BUILDING_BIND_HERO, hall, new[] { hero, 0, 0 }, 1);
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(hero).HeroTowerID == hall);

			Assert.Equal(new[] { hero }, OnServer(u => u.BoundHeroes[hall].ToArray()));
			NotificationCenter.Instance.Notify<int, int[], int>(HeroManagerNotification.HERO_REQUEST_BUILDING_BIND_HERO, hall, new[] { 0, 0, 0 }, 0);
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(hero).HeroTowerID == 0);
		}

		[Fact]
		public void AHeroSetOnAHeroBaseStandsThere()
		{
			int hero = Hire();
			PlayerHeroBaseBuildingEntity heroBase = SetOnHeroBase(hero);

			Assert.Equal(hero, heroBase.BuildingHeroStorage);
			Assert.Equal(hero, OnServer(u => u.Building(heroBase.IndexId).Storage));
		}

		[Fact]
		public void AHeroFallenInBattleIsRevivedForGems()
		{
			int hero = Hire();
			PlayerHeroBaseBuildingEntity heroBase = SetOnHeroBase(hero);
			// The battle's loss of the hero, on the server and as the battle posts it (MissionBattleManager.cs:261).
			OnServer(u => u.Hero(hero).DeathEnd = Boot.Servers.State.Clock + 600);
			NotificationCenter.Instance.Notify<int>(HeroManagerNotification.HERO_KILLED, hero);
			Frames.Run(1);
			Assert.True(Heroes.GetHeroInfoByID(hero).DeathEndTime > 0);
			SetMoney(u => u.Gems += 10);
			int gems = Player.Gems;
			// The hero base's menu's revive button (TargetFollowingMenu.cs:237), then its prompt's confirm (CostPromptPopup.cs:517).
			Enter<CostPromptPopup>(heroBase, "button_menu_revive").OnConfirmButton();
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(hero).DeathEndTime == 0 && Player.Gems == gems - 10);
			CloseAll();

			// A revive costs 10 gems (CostPromptPopup.OpenReviveWindow).
			Assert.Equal((0L, gems - 10), OnServer(u => (u.Hero(hero).DeathEnd, u.Gems)));
		}

		[Fact]
		public void ShardsAreExchangedForAHero()
		{
			int shards = Player.Shards;
			int hero = ExchangeForBoss();

			// The boss (hero 441) costs 10 shards (ExchangeChip.xml); the hire window names it.
			Assert.Equal(TextHelper.GetFormatedText(1850, GameData.Instance.HeroData.GetHeroData(441).Name), Window<PromptPopup>().ContentsLabel.text);
			Assert.Equal((441, shards), (Heroes.GetHeroInfoByID(hero).HeroID, Player.Shards));
			Assert.Equal((441, shards), OnServer(u => (u.Hero(hero).HeroId, u.Shards)));
			CloseAll();
		}

		[Fact]
		public void AShardExchangeTheServerRefusesShowsTheShardsHeld()
		{
			// The client counts the boss's 10 shards (ExchangeChip.xml), which the server no longer holds.
			SetMoney(u => u.Shards = 10);
			OnServer(u => u.Shards = 0);
			int heroes = Heroes.GetHeroCount();
			HeroHireSection hire = HireWindow(b => b.OnExchangeShardsButtonPress());

			// The boss's row, then its prompt's confirm button.
			hire.HeroHireUIGrid.GetComponentInChildren<HeroExchangeItem>().gameObject.SendMessage("OnClick", null);
			Window<PromptPopup>().OnConfirmButton();
			Frames.UntilLive(() => Player.Shards == 0);

			Assert.Equal("0", hire.PlayerCoinNumber.text);
			Assert.Equal((heroes, heroes), (Heroes.GetHeroCount(), OnServer(u => u.Heroes.Count)));
			CloseAll();
		}

		[Fact]
		public void ARaisedStarMakesTheHeroItsNextStar()
		{
			int hero = ExchangeForBoss();
			CloseAll();
			// The hero list the server sends (HeroManager.cs:632) with the hero at its last level.
			OnServer(u => u.Hero(hero).Exp = 3200);
			HeroManager.Instance.RequestHeroInfo();
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(hero).Lvl == 10);
			SetMoney(u => (u.Gold, u.Honor) = (u.Gold + 1000, u.Honor + 50));
			(int gold, int honor) = (Player.Gold, Player.Honor);
			// The hero info's star button (HeroInfoSection.cs:279), offered at the hero's last level, then the upgrade window's (HeroUpgradeSection.cs:216).
			HeroInfoSection info = HeroInfo(hero);
			Assert.True(info.UpgradeButtonCollider.enabled);
			info.OnButtonUpgradeHeroStarGetClick();
			Window<HeroUpgradeSection>().OnButtonUpgradeGetClick();
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(hero).HeroID == 443 && Player.Gold == gold - 1000);
			CloseAll();

			// Hero 441 at level 10 (3200 experience, HeroLevels.xml) becomes 443 for 1000 gold and 50 honor (Hero.xml).
			Assert.Equal((443, gold - 1000, honor - 50), OnServer(u => (u.Hero(hero).HeroId, u.Gold, u.Honor)));
			// Back to its first level, below the heroes the arena tests give (ArenaJobTests.OwnHero).
			OnServer(u => u.Hero(hero).Exp = 0);
		}

		[Fact]
		public void ASwappedTowerBecomesTheChosenKind()
		{
			PlayerBuildingEntity tower = Place(BuildingDataBag.BuildingType.ArcherTower, u => u.Gold += 1000);
			Boot.Servers.AdvanceClock(60);
			Frames.UntilLive(() => tower.Level == 0);
			SetMoney(u => u.Gold += 1000);
			int gold = Player.Gold;
			// The tower's menu's swap button (Building.xml Button_Type 5) opens the window; its bunker card's button (TowerTypeSwapItem.OnButtonClick).
			Enter<TowerTypeSwapSection>(tower, "button_menu_upgrade");
			TowerTypeSwapItem[] cards = null;
			Frames.Until(() => (cards = UnityEngine.Object.FindObjectsOfType<TowerTypeSwapItem>()).Length == 4);
			cards.Single(c => c.name == "TowerBunkerTower").OnButtonClick();
			Frames.UntilLive(() => tower.EntityData.ID == (int)BuildingDataBag.BuildingType.MagicTower && Player.Gold == gold - 1000);
			CloseAll();

			// The magic tower's first level costs 1000 gold (Building.xml).
			Assert.Equal(((int)BuildingDataBag.BuildingType.MagicTower, 0, gold - 1000), OnServer(u => (u.Building(tower.IndexId).BuildingId, u.Building(tower.IndexId).Level, u.Gold)));
		}
	}
}
