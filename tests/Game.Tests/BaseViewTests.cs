using System.Linq;
using System.Reflection;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using Server;
using Xunit;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The player base's view jobs in the booted game: another player's base, the hero
	/// roster, the camera, the HUD and the overlays over buildings, each started by the call its
	/// button, handler or server message makes.</summary>
	public class BaseViewTests : BootedGame
	{
		[Fact]
		public void TheHeroRosterFollowsTheServersHeroInfo()
		{
			HeroState hero = OnServer(u => Boot.Servers.State.AddHero(u, 442));
			OnServer(u => (hero.Exp = 300, hero.DeathEnd = Boot.Servers.State.Clock + 120));
			// The hero manager's request (HeroManager.cs:631); the server also sends the list at sign-in.
			HeroManager.Instance.RequestHeroInfo();
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(hero.IndexId) != null);

			HeroEntity entity = Heroes.GetHeroInfoByID(hero.IndexId);
			// 300 experience is level 3 (HeroLevels.xml); the death time arrives as seconds left.
			Assert.Equal((442, 300, 3, (int)hero.TalentId), (entity.HeroID, entity.Exp, entity.Lvl, (int)entity.TalentId));
			Assert.InRange(entity.DeathEndTime - JALVEDOR.Time.GetCurrentTimeStampSec(), 115, 120);
			Assert.Equal(OnServer(u => u.Heroes.Count), Heroes.GetHeroCount());
			OnServer(u => hero.DeathEnd = 0);
			HeroManager.Instance.RequestHeroInfo();
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(hero.IndexId).DeathEndTime <= JALVEDOR.Time.GetCurrentTimeStampSec());
		}

		[Fact]
		public void ABuiltHeroAltarGivesTheHeroSlotsOfItsLevel()
		{
			Place(BuildingDataBag.BuildingType.HeroAltar, u => u.Gold += 500);

			// The altar's first level holds 3 heroes and resurrects at 1 (Building.xml).
			Assert.Equal((3, 1), (Heroes.GetMaxHeroGridNumber(), Heroes.HeroRessurrection));
		}

		/// <summary>A tap on the building (BuildingEntityInput.OnPress).</summary>
		static void Tap(PlayerBuildingEntity pBuilding)
		{
			pBuilding.SceneObject.SendMessage("OnPress", false);
			Frames.Run(1);
		}

		[Fact]
		public void ASelectedBuildingShowsItsMenuAndMeterUntilDeselected()
		{
			PlayerBuildingEntity mine = (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.GoldMine);
			TargetFollowingMeter meter = Object.FindObjectsOfType<TargetFollowingMeter>().Single(m => (int)typeof(TargetFollowingMeter).GetField("uniqueID", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m) == mine.IndexId);
			UIProgressBar bar = (UIProgressBar)typeof(TargetFollowingMeter).GetField("AmountBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(meter);
			Tap(mine);

			TargetFollowingMenu menu = Object.FindObjectOfType<TargetFollowingMenu>();
			// The mine's level row gives the info, level-up, collect and remove buttons (Building.xml Button_Type 1,2,4,8,9; TargetFollowingMenu.cs:96-207).
			Assert.Equal(TextHelper.GetFormatedText(61, "Gold Mine\n[EE6E00]", 1) + "[-]", menu.MenuTitle.text);
			Assert.Equal(4, menu.GetComponentsInChildren<TargetFollowingMenuButton>().Length);
			// The meter fills with what the mine holds, of its 500 (Building.xml Resources_Stored).
			ResourcesBuildingSharedData stored = DataCenter.Instance.GetData<ResourcesBuildingSharedData>(ResourcesBuildingSharedData.SHARED_DATA).Data;
			Assert.True(bar.gameObject.activeSelf);
			Assert.Equal(stored.GetBuildingStoredAmount(mine.IndexId) / 500f, bar.value, 3);

			NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DESELECT);
			Frames.Run(1);
			Assert.True(menu == null);
			Assert.False(bar.gameObject.activeSelf);
		}

		[Fact]
		public void TheHudBattleButtonOpensItsOptionsAndClosesTheBuildingMenu()
		{
			PlayerBuildingEntity hall = (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.TownHall);
			Tap(hall);
			TargetFollowingMenu menu = Object.FindObjectOfType<TargetFollowingMenu>();
			Assert.NotNull(menu);

			MainMenu.Instance.OnBattleButtonPress();
			Frames.Run(1);
			Assert.True(MainMenu.Instance.BattleOptionsRoot.activeSelf);
			Assert.True(menu == null);
			// Selecting a building closes the options again (MainMenu.cs:183).
			Tap(hall);
			Assert.False(MainMenu.Instance.BattleOptionsRoot.activeSelf);
			NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DESELECT);
			Frames.Run(1);
		}

		[Fact]
		public void TheMenusLevelUpButtonOpensTheUpgradeWindow()
		{
			PlayerBuildingEntity hall = (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.TownHall);
			Tap(hall);
			// The town hall's second button is its level-up (TargetFollowingMenu.cs:108).
			Object.FindObjectOfType<TargetFollowingMenu>().GetComponentsInChildren<TargetFollowingMenuButton>()[1].ButtonClicked();
			BuildingInfoSection window = Window<BuildingInfoSection>();

			Assert.True(window.BuildingLevelUpDisplay.gameObject.activeSelf);
			WindowManager.Instance.PopAllDialogs();
			Frames.Until(() => window == null);
			NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DESELECT);
			Frames.Run(1);
		}

		[Fact]
		public void ABuildingUnderConstructionShowsItsTimerAndTakesABuilderUntilDone()
		{
			PlayerData player = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID).Data;
			UILabel builders = MainMenu.Instance.ResourcesMenu.BuildersLabel;
			int free = player.WorkersMax - player.WorkersUsed;
			PlayerBuildingEntity vault = Place(BuildingDataBag.BuildingType.ManaVault, u => u.Gold += 300);
			Frames.Run(1);
			Assert.Equal(TextHelper.GetDividedText(free - 1, player.WorkersMax), builders.text);
			TargetFollowingTimer timer = Object.FindObjectsOfType<TargetFollowingTimer>().Single(t => (int)typeof(TargetFollowingTimer).GetField("buildingIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t) == vault.IndexId);
			UILabel label = (UILabel)typeof(TargetFollowingTimer).GetField("TimeLabel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timer);

			// The mana vault takes 10 s (Building.xml); the timer counts them down.
			Assert.Contains(label.text, Enumerable.Range(7, 4).Select(UIUtil.GetTimeString));
			Boot.Servers.AdvanceClock(10);
			Frames.UntilLive(() => vault.Level == 0);
			Frames.Run(1);
			Assert.True(timer == null);
			Assert.Equal(TextHelper.GetDividedText(free, player.WorkersMax), builders.text);
		}

		[Fact]
		public void CoinsCollectedFromAMineFlyToTheHudWhichShowsTheNewGold()
		{
			PlayerResourceFactoryBuildingEntity mine = (PlayerResourceFactoryBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.GoldMine);
			HudResourcesDisplay hud = MainMenu.Instance.ResourcesMenu;
			OnServer(u => u.Building(mine.IndexId).StorageTime = Boot.Servers.State.Clock);
			Boot.Servers.AdvanceClock(3600);
			int gold = OnServer(u => u.Gold) + 200;
			// The mine's ready-to-collect marker (PlayerResourceFactoryBuildingEntity.cs:50).
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTION_REQUEST, mine.IndexId);
			Frames.UntilLive(() => hud.MoneyLabel.text == gold.ToString("N0"));

			PlayerData player = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID).Data;
			Assert.Equal((float)gold / player.MaxGold, hud.MoneyGauge.value, 3);
			Assert.Equal(TextHelper.GetText(1838) + " " + player.MaxGold.ToString("N0"), hud.MoneyMaxLabel.text);
			// The coins fly to the HUD's gold icon (HudResourcesCollectionAnim.cs:102).
			Assert.NotEmpty(Object.FindObjectsOfType<HudResourcesCollectionAnim>());
		}

		[Fact]
		public void TheBaseCameraPansAndZoomsAsTheGesturesReportIt()
		{
			WorldCameraController camera = GameContextManager.Instance.GetCurrentContext<GameSceneContext>().CameraController;
			Transform movement = camera.transform.parent.parent.parent.parent, zoom = camera.transform.parent;
			Vector3 from = movement.position;
			float near = zoom.localPosition.z;
			// The gestures' callbacks (SwipeGesture.cs:62, PinchGesture.cs:69): a drag to the right, then fingers closing.
			SwipeGesture.SwipeDetectedCallback(new Vector2(20, 0));
			PinchGesture.PinchDetectedCallback(-20);
			Frames.Run(60);

			// A swipe moves the map diagonally and away from the drag (WorldCameraController.cs:294, 371).
			Assert.True(movement.position.x < from.x && movement.position.z < from.z);
			Assert.Equal(near - 20, zoom.localPosition.z, 1);
			PinchGesture.PinchDetectedCallback(20);
			Frames.Run(60);
		}

		[Fact]
		public void ABuildingsMenuFollowsItAcrossTheScreenAsTheCameraPans()
		{
			PlayerBuildingEntity mine = (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.GoldMine);
			Tap(mine);
			Transform menu = Object.FindObjectOfType<TargetFollowingMenu>().transform;
			SwipeGesture.SwipeDetectedCallback(new Vector2(20, 0));
			Frames.Run(2);
			Vector3 shown = menu.localPosition;
			Frames.Run(30);

			// The camera glides on after the swipe, and the menu is placed again each frame it
			// moves (TargetFollowingUI.cs:51, TargetFollowingUIManagerBase.cs:64).
			Assert.NotEqual(shown, menu.localPosition);
			NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DESELECT);
			Frames.Run(1);
		}

		[Fact]
		public void TheShopBadgeCountsTheBuildingsStillToBuild()
		{
			AvailibleBuildingIcon badge = Object.FindObjectOfType<AvailibleBuildingIcon>();
			int before = int.Parse(badge.AmountLabel.text);
			Place(BuildingDataBag.BuildingType.TrainingCenter, u => u.Mana += 800);

			// The town hall's first level allows one training center (Building.xml Number_Of_Buildings).
			Assert.Equal((before - 1).ToString(), badge.AmountLabel.text);
		}

		[Fact]
		public void AnotherPlayersBaseIsVisitedAndLeftBackHome()
		{
			UserState rival;
			lock (Boot.Servers.State)
			{
				rival = Boot.Servers.State.GenerateUser();
				rival.Buildings.First(b => b.BuildingId == (int)BuildingDataBag.BuildingType.Barrack).Soldiers[1] = 2;
				rival.Buildings.Add(new BuildingState { IndexId = rival.NextIndexId(), BuildingId = (int)BuildingDataBag.BuildingType.HeroBase, PosX = 10, PosY = 10, Storage = Boot.Servers.State.AddHero(rival, 441).IndexId });
			}
			Transform baseCamera = GameContextManager.Instance.GetCurrentContext<GameSceneContext>().CameraController.transform;
			// A chat line's view button (ChatSection.cs:201).
			NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", rival.UserId);
			PlayerViewMenu menu = null;
			// The loading screen closes when the view's buildings and soldiers are in (LoadingSection.Update).
			Frames.UntilLive(() => (menu = Object.FindObjectOfType<PlayerViewMenu>()) != null && menu.labelPlayerViewName.text == rival.Name && Object.FindObjectOfType<LoadingSection>() == null);

			PlayerViewGameSceneContext view = GameContextManager.Instance.GetCurrentContext<PlayerViewGameSceneContext>();
			// Every building of the server's reply has come in, so they were batched.
			Assert.Equal(0, view.ViewedManager.BuildingManager.BuildingCreatedCount);
			// The barrack's two soldiers and the hero base's hero walk there.
			Assert.Equal(3, view.ParentObject.GetComponentsInChildren<PathFollower>(true).Length);
			// The own base's camera stops hearing gestures while it is covered (GameSceneContext.cs:95).
			Vector3 seen = baseCamera.position;
			SwipeGesture.SwipeDetectedCallback(new Vector2(20, 0));

			menu.OnButtonReturnGetClick();
			Frames.Run(2);

			Assert.NotNull(GameContextManager.Instance.GetCurrentContext<GameSceneContext>());
			Assert.True(menu == null);
			Assert.Equal(seen, baseCamera.position);
		}

		[Fact]
		public void ABuildingFinishedDuringAVisitLeavesItsModelChangeHeardAtHome()
		{
			PlayerBuildingEntity mine = Place(BuildingDataBag.BuildingType.ManaMine, u => u.Gold += 300);
			UserState rival;
			lock (Boot.Servers.State)
			{
				rival = Boot.Servers.State.GenerateUser();
			}
			NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", rival.UserId);
			PlayerViewMenu menu = null;
			Frames.UntilLive(() => (menu = Object.FindObjectOfType<PlayerViewMenu>()) != null && Object.FindObjectOfType<LoadingSection>() == null);
			// The mine's new model is announced while the viewed base, which holds no building of its id,
			// also hears the key (PlayerViewBuildingManager's WallManager).
			Assert.DoesNotContain(mine.IndexId, rival.Buildings.Select(b => b.IndexId));
			Boot.Servers.AdvanceClock(3600);
			Frames.UntilLive(() => mine.RemainingUpgradeTime <= 0);
			Frames.Run(5);
			menu.OnButtonReturnGetClick();
			Frames.Run(2);

			int heard = 0;
			NotificationCenter.Instance.AddSingleListener<int, Transform>(BuildingManagerNotification.BUILDING_MODEL_CHANGED, (pId, pModel) => heard++);
			// The next new model's announcement (PlayerBuildingEntity.cs:277).
			NotificationCenter.Instance.Notify<int, Transform>(BuildingManagerNotification.BUILDING_MODEL_CHANGED, mine.IndexId, mine.SceneObject.transform);
			Assert.Equal(1, heard);
		}
	}
}
