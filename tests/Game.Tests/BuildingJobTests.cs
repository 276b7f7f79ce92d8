using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The player base's building, wall, resource and army camp jobs in the booted game, each started
	/// by the call its button or handler makes, through the client's own managers and the server
	/// stand-in.</summary>
	public class BuildingJobTests : BootedGame
	{
		/// <summary>A tap on the wall selects it (BuildingEntityInput.OnPress), then the menu's
		/// full-row button (TargetFollowingMenuButtonFactory.cs:168) selects its row.</summary>
		static WallRowEntity SelectRow(PlayerBuildingEntity pWall, out int[] pLevels)
		{
			WallRowEntity row = null;
			int[] levels = null;
			EventHandler<BuildingSelectionEventArgs> selected = (pSender, pArgs) => row = pArgs.Entity as WallRowEntity;
			NotificationCenter.Instance.AddSingleListener<WallRowManagerNotification.WallRowInfo>(WallRowManagerNotification.WALL_ROW_SELECTED, pInfo => levels = pInfo.wallRowLevels);
			Buildings.BuildingSelectedEvent += selected;
			pWall.SceneObject.SendMessage("OnPress", false);
			NotificationCenter.Instance.Notify(WallRowManagerNotification.DO_SELECT_WALL_ROW);
			Buildings.BuildingSelectedEvent -= selected;
			pLevels = levels;
			return row;
		}

		/// <summary>The selected row's menu button showing pIcon (BuildingMenuButton.cs:10-11).</summary>
		static BuildingMenuButton RowButton(string pIcon)
		{
			return Object.FindObjectOfType<BuildingMenu>().GetComponentsInChildren<BuildingMenuButton>().Single(b => b.ButtonSprite.spriteName == pIcon);
		}

		[Fact]
		public void WallsPlacedInAChainAreSelectedAsOneRow()
		{
			List<PlayerBuildingEntity> walls = PlaceWalls(3);
			// The pulse each wall played when it was placed ends (SelectableBuildingGraphics.StartSelectionAnimation).
			Frames.Run(15);
			int[] levels;
			WallRowEntity row = SelectRow(walls[1], out levels);

			// Every wall of the row pulses with it (WallRowEntity.StartWallSelectionAnimation).
			Assert.All(new[] { walls[0], walls[2] }, w => Assert.Equal(new Vector3(1.3f, 1.3f, 1.3f), w.SceneObject.GetComponent<TweenScale>().to));
			Assert.Subset(new HashSet<PlayerBuildingEntity>(row.WallEntities), new HashSet<PlayerBuildingEntity>(walls));
			Assert.Equal(row.WallEntities.Select(w => w.Level), levels);
			NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DESELECT);
		}

		[Fact]
		public void AWallRowMovedAndTurnedStandsSoOnTheServerOnceDeselected()
		{
			List<PlayerBuildingEntity> walls = PlaceWalls(3);
			int[] levels;
			WallRowEntity row = SelectRow(walls[1], out levels);
			JALVEDOR.CCMafia.Buildings.Wall.RowDirection before = row.RowDirection;
			// A press picks the row up and a release drops it (BuildingEntityInput.OnPress); the drag between
			// is the input's own move, to a free corner (OnDrag reads a touch the engine stand-in never has).
			BuildingEntityInput input = walls[1].SceneObject.GetComponent<BuildingEntityInput>();
			walls[1].SceneObject.SendMessage("OnPress", true);
			typeof(BuildingEntityInput).GetMethod("OnEntityMoved", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(input, new object[] { row.TopLeftCoords, row.TopLeftCoords - new Point2D(20, 20) });
			walls[1].SceneObject.SendMessage("OnPress", false);
			// The row menu's rotate button; the deselect sends each wall's move (WallRowEntity.UpdateManagerOfWallMoving).
			RowButton("button_menu_rotate").gameObject.SendMessage("OnClick", null);
			NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DESELECT);
			Func<PlayerBuildingEntity, bool> saved = w => OnServer(u => (u.Building(w.IndexId).PosX, u.Building(w.IndexId).PosY)) == (w.TopLeftCoords.x + w.EntityData.Lattice2, w.TopLeftCoords.y + w.EntityData.Lattice2);
			Frames.UntilLive(() => row.WallEntities.All(saved));

			Assert.NotEqual(before, row.RowDirection);
			Assert.All(row.WallEntities, w => Assert.InRange(w.TopLeftCoords.x, 0, 30));
			// A turned row shares one line where it shared one column, or the other way round.
			Assert.Single(row.WallEntities.Select(w => row.RowDirection == JALVEDOR.CCMafia.Buildings.Wall.RowDirection.Horizontal ? w.TopLeftCoords.y : w.TopLeftCoords.x).Distinct());
		}

		/// <summary>The selected row's level-up button, then its prompt's confirm, until the server's
		/// money message is in.</summary>
		static void RaiseRow()
		{
			bool answered = false;
			DataContainer<PlayerData>.DataChangedDelegate money = pData => answered = true;
			DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID).OnDataChanged += money;
			RowButton("button_menu_levelup").gameObject.SendMessage("OnClick", null);
			Window<CostPromptPopup>().OnConfirmButton();
			Frames.UntilLive(() => answered);
			DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID).OnDataChanged -= money;
		}

		[Fact]
		public void AWallRowIsRaisedALevelAtOnceForTheSumOfItsPrices()
		{
			List<PlayerBuildingEntity> walls = PlaceWalls(2);
			int[] levels;
			WallRowEntity row = SelectRow(walls[0], out levels);
			// A wall's second level costs 500 gold (Building.xml); the row's level-up button shows the sum
			// of the walls still below it (BuildingMenu.WallRowSelectHandler).
			int price = 500 * levels.Count(l => l == 0);
			SetMoney(u => u.Gold += price);
			int gold = Player.Gold;
			Assert.Equal(price.ToString("N0"), RowButton("button_menu_levelup").ValueLabel.text);
			// It requires the town hall's second level (Building.xml Upgrade_Condition), which the hall has not.
			RaiseRow();

			Assert.All(row.WallEntities, w => Assert.Equal(0, w.Level));
			Assert.Equal((0, 0, gold), OnServer(u => (u.Building(walls[0].IndexId).Level, u.Building(walls[1].IndexId).Level, u.Gold)));
			Assert.Equal(gold, Player.Gold);

			// The town hall's level-up, 1000 gold and 600 s (Building.xml).
			PlayerBuildingEntity hall = (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.TownHall);
			SetMoney(u => u.Gold += 1000);
			CloseAll();
			LevelUp(hall);
			Boot.Servers.AdvanceClock(600);
			Frames.UntilLive(() => hall.Level == 1);
			bool raised = false;
			NotificationCenter.Instance.AddSingleListener<WallRowManagerNotification.WallRowInfo>(WallRowManagerNotification.WALL_ROW_UPGRADED, pInfo => raised = true);
			row = SelectRow(walls[0], out levels);
			RaiseRow();
			Frames.UntilLive(() => raised && Player.Gold == gold - price);

			Assert.All(row.WallEntities, w => Assert.Equal(1, w.Level));
			Assert.Equal((1, 1, gold - price), OnServer(u => (u.Building(walls[0].IndexId).Level, u.Building(walls[1].IndexId).Level, u.Gold)));
			NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DESELECT);
			Frames.Run(2);
		}

		[Fact]
		public void FinishingNowShortOfGemsSaysSoAndSpendsNothing()
		{
			PlayerBuildingEntity vault = (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.GoldVault);
			int gems = OnServer(u => u.Gems);
			// The menu's finish-now button (TargetFollowingMenuButtonFactory.cs:130) at one gem more
			// than the player holds, then its prompt's confirm.
			CostPromptPopup.OpenSpeedUpWindow(vault.IndexId, Player.Gems + 1);
			CostPromptPopup prompt = Window<CostPromptPopup>();
			prompt.OnConfirmButton();
			PromptPopup shortOfGems = Window<PromptPopup>();

			Assert.Equal("Not enough gems.", shortOfGems.ContentsLabel.text);
			Assert.Equal(gems, OnServer(u => u.Gems));
			WindowManager.Instance.PopAllDialogs();
			Frames.Run(2);
		}

		[Fact]
		public void TheDefendAreaShowsTheTilesTheBuildingsHold()
		{
			GridGraphic overlay = GameObject.Find("PlayerBasePage").GetComponentInChildren<GridGraphic>();
			// The battle's call when its base is laid out (PVPBattleManager.cs:512, MissionBattleManager.cs:373).
			Buildings.ShowDefendArea(true);
			Texture2D area = (Texture2D)overlay.renderer.material.GetTexture("_MapTex");

			Assert.Equal((Buildings.Grid.Size.x, Buildings.Grid.Size.y), (area.width, area.height));
			// A building holds its footprint and Lattice3 tiles around it (Grid.AddBuildingDefendArea).
			BuildingEntity hall = Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.TownHall);
			Assert.True(Buildings.Grid.IsTileDefend(hall.TopLeftCoords - new Point2D(2, 2)));
			Assert.False(Buildings.Grid.IsTileDefend(new Point2D(0, 0)));
			Buildings.ShowDefendArea(false);
		}

		[Fact]
		public void ASoldBuildingGoesOnceItsPromptIsConfirmed()
		{
			PlayerBuildingEntity wall = PlaceWalls(1)[0];
			OnServer(u => u.Gold += 50);
			bool sold = false;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_DELETED, pInfo => sold = pInfo.indexId == wall.IndexId);
			// The wall's menu: info, full row, level-up, then sell (Building.xml Button_Type 1,2,7); then its prompt's confirm.
			MenuButtons(wall)[3].ButtonClicked();
			PromptPopup prompt = Window<PromptPopup>();
			Assert.Equal("Sell this building?", prompt.ContentsLabel.text);
			prompt.OnConfirmButton();
			Frames.UntilLive(() => sold);
			Frames.Run(1);

			// Removing a wall takes no time (Building.xml).
			Assert.Null(Buildings.GetRegisteredBuildingEntity(wall.IndexId));
			Assert.True(wall.SceneObject == null);
			Assert.Null(OnServer(u => u.Building(wall.IndexId)));
		}

		[Fact]
		public void ACampsInfoListsItsSoldiersAndTheSpaceTheyTake()
		{
			PlayerBuildingEntity camp = (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.Barrack);
			ICollection<ArmyCampSharedData.SoldierCompleted> soldiers = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(camp.IndexId)).Data.GetCompletedSoldiers();
			// The menu's Info button (TargetFollowingMenuButtonFactory.cs:64).
			BuildingInfoSection.OpenWindowInfo(camp.IndexId, camp.EntityData.ID, camp.Level);
			BuildingInfoSection info = null;
			Frames.Until(() => (info = Object.FindObjectOfType<BuildingInfoSection>()) != null && info.ItemRoot.transform.childCount == soldiers.Count);

			// A level 1 camp holds 20 (Building.xml); each soldier takes its Space (Soldier.xml).
			int space = soldiers.Sum(s => GameData.Instance.SoldierData.GetSoldierData(s.SoldierId).Space * s.Quantity);
			Assert.Equal(new[] { "1", "500", space + "/20", "6", "" }, info.AttributeValueLabel.text.Split('\n'));
			WindowManager.Instance.PopAllDialogs();
			Frames.Run(2);
		}

		[Fact]
		public void AMineFillsOverTimeAndShowsItsMarkerOnceReady()
		{
			PlayerResourceFactoryBuildingEntity mine = (PlayerResourceFactoryBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.GoldMine);
			bool collected = false;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.FactoryBuildingInfo>(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTED, pInfo => collected = true);
			OnServer(u => u.Building(mine.IndexId).StorageTime = Boot.Servers.State.Clock);
			// The menu's Collect button (TargetFollowingMenuButtonFactory.cs:157) empties it.
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTION_REQUEST, mine.IndexId);
			Frames.UntilLive(() => collected);
			GameObject marker = mine.SceneObject.GetComponent<FactoryReadyToCollectNotificationGraphics>().notificationGraphics;
			Assert.False(marker.activeSelf);
			// The resource manager's 5 s timer (PlayerBaseResourceManager.cs:99) adds what the mine makes.
			Frames.Until(() => marker.activeSelf, 20000);

			// 200 an hour (Building.xml) reach 5 % of its 500 after 450 s.
			Assert.InRange(mine.StoredAmount, 25f, 26f);
			Assert.Equal((int)mine.StoredAmount, DataCenter.Instance.GetData<ResourcesBuildingSharedData>(ResourcesBuildingSharedData.SHARED_DATA).Data.GetBuildingStoredAmount(mine.IndexId));
		}

		[Fact]
		public void TheHudHidesTheCampsSoldiersAndShowsThemAgain()
		{
			int camp = Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.Barrack).IndexId;
			ArmyCampSharedData army = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(camp)).Data;
			Func<int> trained = () => army.GetCompletedSoldiers().Where(s => s.SoldierId == 1).Sum(s => s.Quantity);
			int before = trained();
			TrainThugs(1);
			CloseAll();
			Boot.Servers.AdvanceClock(20);
			Frames.UntilLive(() => trained() == before + 1);
			// Each thug (soldier 1, asset "thug" in Soldier.xml) walks in the camp as a unit of its own.
			Func<GameObject[]> thugs = () => Object.FindObjectsOfType<PathFollower>().Select(f => f.gameObject).Where(o => o.name.StartsWith("thug") && o.transform.parent == Buildings.ParentObject.transform).ToArray();
			Frames.Until(() => thugs().Length == before + 1);
			GameObject[] shown = thugs();

			// The HUD's hide-soldiers button (MainMenu.OnHideUnitButtonPress).
			MainMenu.Instance.OnHideUnitButtonPress();
			Assert.Empty(thugs());
			Assert.Equal(TextHelper.GetText(1869), MainMenu.Instance.HideSoldierLabel.text);
			MainMenu.Instance.OnHideUnitButtonPress();
			Assert.Equal(new HashSet<GameObject>(shown), new HashSet<GameObject>(thugs()));
			Assert.Equal(TextHelper.GetText(1868), MainMenu.Instance.HideSoldierLabel.text);
		}

		[Fact]
		public void AHeroStartsAtLevelOneAndRisesAtEachRowsExperience()
		{
			// HeroLevels.xml row n is the experience that ends level n (HeroManager.GetHeroLevel).
			Assert.Equal(new[] { 1, 1, 2, 3, 10 }, new[] { 0, 99, 100, 250, 5000 }.Select(e => JALVEDOR.CCMafia.Hero.HeroManager.Instance.GetHeroLevel(441, e)));
		}
	}
}
