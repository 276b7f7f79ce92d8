using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.GameConnect;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Soldier;
using JALVEDOR.CCMafia.Units;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using Server;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>A test class on the booted game (Boot.Game): the player's data, the base's buildings
	/// and the signed-in user's state on the server.</summary>
	public abstract class BootedGame
	{
		protected BootedGame()
		{
			Boot.Game();
		}

		protected static PlayerData Player
		{
			get { return DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID).Data; }
		}

		protected static PlayerHeroData Heroes
		{
			get { return DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.HERO_INFO_LIST).Data; }
		}

		protected static PlayerBaseBuildingManager Buildings
		{
			get { return GameContextManager.Instance.GetCurrentContext<GameSceneContext>().BuildingManager; }
		}

		/// <summary>Reads or changes the signed-in user's state on the server.</summary>
		protected static T OnServer<T>(Func<UserState, T> pRead)
		{
			lock (Boot.Servers.State)
			{
				return pRead(Boot.Servers.State.Users[AuthManager.Instance.UserID]);
			}
		}

		/// <summary>The shop item's button (ShopItem.cs:204) and the ghost's build button
		/// (TargetFollowingBuildButtons.cs:63), with its price given to the user first.</summary>
		protected static PlayerBuildingEntity Place(BuildingDataBag.BuildingType pType, Func<UserState, int> pGive)
		{
			OnServer(pGive);
			return Place(() => NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING, (int)pType));
		}

		/// <summary>pBuy, which places a ghost, then the ghost's build button (TargetFollowingBuildButtons.cs:63).</summary>
		protected static PlayerBuildingEntity Place(Action pBuy)
		{
			bool placing = false;
			int? created = null;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.GhostBuildingInfo>(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, pInfo => placing = true);
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_CREATE_BUILDING, pInfo => created = pInfo.indexId);
			pBuy();
			Frames.Until(() => placing);
			UnityEngine.Object.FindObjectOfType<TargetFollowingBuildButtons>().OnConfirm();
			Frames.UntilLive(() => created != null);
			return (PlayerBuildingEntity)Buildings.GetRegisteredBuildingEntity(created.Value);
		}

		/// <summary>Changes the user's money on the server, whose money message (MSG_RESP_UPDATE_MONEY)
		/// tells the client, until the HUD shows it.</summary>
		protected static void SetMoney(Action<UserState> pChange)
		{
			lock (Boot.Servers.State)
			{
				UserState user = Boot.Servers.State.Users[AuthManager.Instance.UserID];
				pChange(user);
				Boot.Servers.Game.Money(user, MoneyType.Gold, MoneyType.Honor, MoneyType.Mana, MoneyType.Gems, MoneyType.Shards);
			}
			Frames.UntilLive(() => OnServer(u => (u.Gold, u.Honor, u.Mana, u.Gems, u.Shards)) == (Player.Gold, Player.Honor, Player.Mana, Player.Gems, Player.Shards));
		}

		/// <summary>MainMenu's shop button (MainMenu.cs:363), then the category pType's button; gives the shop.</summary>
		protected static ShopSection ShopCategory(ShopSection.ShopCatagoryType pType)
		{
			MainMenu.Instance.OnShopButtonPress();
			ShopSection shop = null;
			Frames.Until(() => (shop = UnityEngine.Object.FindObjectOfType<ShopSection>()) != null && shop.ChoiceMenuGameObject.activeSelf);
			shop.ChoiceButtons.Single(b => b.ButtonType == pType).gameObject.SendMessage("OnClick", null);
			Frames.Run(1);
			return shop;
		}

		/// <summary>The window of type T, once it shows.</summary>
		protected static T Window<T>() where T : Component
		{
			T window = null;
			Frames.Until(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null);
			return window;
		}

		/// <summary>A tap on the building (BuildingEntityInput.OnPress); gives its menu's buttons in the
		/// menu's order (TargetFollowingMenu.cs:96-207).</summary>
		protected static TargetFollowingMenuButton[] MenuButtons(BuildingEntity pBuilding)
		{
			pBuilding.SceneObject.SendMessage("OnPress", false);
			Frames.Run(1);
			return UnityEngine.Object.FindObjectOfType<TargetFollowingMenu>().GetComponentsInChildren<TargetFollowingMenuButton>();
		}

		/// <summary>The building's menu button with the icon pIcon (TargetFollowingMenuButtonFactory.cs:21-36);
		/// gives the window it opens.</summary>
		protected static T Enter<T>(BuildingEntity pBuilding, string pIcon) where T : Component
		{
			FieldInfo icon = typeof(TargetFollowingMenuButton).GetField("ButtonIcon", BindingFlags.NonPublic | BindingFlags.Instance);
			MenuButtons(pBuilding).Single(b => ((UISprite)icon.GetValue(b)).spriteName == pIcon).ButtonClicked();
			return Window<T>();
		}

		/// <summary>The building's level-up button, then the upgrade window's (BuildingLevelUpUI.cs:121), until
		/// the upgrade runs.</summary>
		protected static void LevelUp(PlayerBuildingEntity pBuilding)
		{
			Enter<BuildingInfoSection>(pBuilding, "button_menu_levelup").BuildingLevelUpDisplay.OnLevelUpButtonPress();
			Frames.UntilLive(() => pBuilding.RemainingUpgradeTime > 0);
		}

		/// <summary>Closes every window and deselects the building.</summary>
		protected static void CloseAll()
		{
			Frames.Run(1);
			WindowManager.Instance.PopAllDialogs();
			NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DESELECT);
			Frames.Until(() => UnityEngine.Object.FindObjectOfType<PopupWindowSceneController>() == null);
		}

		/// <summary>The barrack's Hire button (TargetFollowingMenuButtonFactory.cs:280), then its window's
		/// thug (soldier 1) pCount times, until the camp trains them; the window stays open.</summary>
		protected static HireUnitSection TrainThugs(int pCount)
		{
			// The soldier levels come last of a (re)loaded base (TrainingCenterManager.cs:136).
			Frames.UntilLive(() => TrainingCenterManager.Instance.IsSoldierAvailable(1));
			BuildingEntity barrack = Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.Barrack);
			ArmyCampSharedData queue = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCreatingSoldierSharedDataId(barrack.IndexId)).Data;
			int queued = queue.GetCreatingSoldiers().Sum(s => s.Quantity);
			HireUnitSection window = Enter<HireUnitSection>(barrack, "button_menu_hire");
			GameObject thug = window.UnitItemRoot.GetComponentsInChildren<HireUnitItem>().Single(i => i.name == "01").gameObject;
			for (int i = 0; i < pCount; i++)
			{
				thug.SendMessage("OnClick", null);
			}
			Frames.UntilLive(() => queue.GetCreatingSoldiers().Sum(s => s.Quantity) == queued + pCount);
			return window;
		}

		/// <summary>The hero bag's button pButton (HeroBag); gives the hire window it opens.</summary>
		protected static HeroHireSection HireWindow(Action<HeroBagSection> pButton)
		{
			pButton(HeroBag());
			return Window<HeroHireSection>();
		}

		/// <summary>The hero altar's Enter button (TargetFollowingMenuButtonFactory.cs:190), the altar
		/// built first when there is none (500 gold and 30 s in Building.xml). The altar holds a slot
		/// more than the heroes the tests have hired, as a higher altar level would (HeroManager.cs:189).</summary>
		protected static HeroBagSection HeroBag()
		{
			PlayerBuildingEntity altar = (PlayerBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.HeroAltar);
			if (altar == null)
			{
				altar = Place(BuildingDataBag.BuildingType.HeroAltar, u => u.Gold += 500);
			}
			if (altar.Level < 0)
			{
				Boot.Servers.AdvanceClock(30);
				Frames.UntilLive(() => altar.Level == 0);
			}
			Heroes.SetMaxHeroGridNumber(Math.Max(Heroes.GetMaxHeroGridNumber(), Heroes.GetHeroCount() + 1));
			return Enter<HeroBagSection>(altar, "button_menu_enter");
		}

		/// <summary>The hero's tile in the hero bag (HeroBagSection.cs:85); gives the hero info it opens.</summary>
		protected static HeroInfoSection HeroInfo(int pHero)
		{
			HeroBag().HeroItemRoot.GetComponentsInChildren<HeroConsumeItem>().Single(i => i.pMainHeroEntity.ServerIndexId == pHero).gameObject.SendMessage("OnClick", null);
			return Window<HeroInfoSection>();
		}

		/// <summary>The hero info's reroll button (HeroInfoSection.cs:284) and its prompt's confirm open
		/// the reroll window, whose opening rolls (HeroReRollConfirmSection.cs:63), then its reroll
		/// button (HeroReRollConfirmSection.cs:134) until Zeal (server talent 2, Talent.xml) is rolled,
		/// each roll's 300 gems (Talent.xml's Cash) given first; the windows stay open.</summary>
		protected static HeroReRollConfirmSection RollZeal(int pHero)
		{
			HeroReRollConfirmSection window = null;
			do
			{
				SetMoney(u => u.Gems += 300);
				int gems = Player.Gems;
				if (window == null)
				{
					HeroInfo(pHero).OnButtonReRollHeroGetClick();
					Window<CostPromptPopup>().OnConfirmButton();
					// The reroll window shows once the server's first roll has come back.
					Frames.UntilLive(() => (window = UnityEngine.Object.FindObjectOfType<HeroReRollConfirmSection>()) != null);
				}
				else
				{
					window.OnButtonReRollGetClick();
				}
				Frames.UntilLive(() => Player.Gems == gems - 300);
			}
			while (OnServer(u => u.Hero(pHero).NewTalentId) != 2);
			return window;
		}

		/// <summary>The shard exchange's boss (hero 441) in the hire window (HeroExchangeItem.cs:83),
		/// with its 10 shards (ExchangeChip.xml) given first, and its prompt's confirm; the windows
		/// stay open, and the hire window names the hero in a prompt (HeroHireSection.cs:258).</summary>
		protected static int ExchangeForBoss()
		{
			SetMoney(u => u.Shards += 10);
			List<int> got = null;
			NotificationCenter.Instance.AddSingleListener<HeroConsts.Hero_Hire_Model, List<int>>(HeroManagerNotification.HERO_RESPONSE_CREATEHERO, (pModel, pHeroes) => got = pHeroes);
			HireWindow(b => b.OnExchangeShardsButtonPress()).HeroHireUIGrid.GetComponentInChildren<HeroExchangeItem>().gameObject.SendMessage("OnClick", null);
			Window<PromptPopup>().OnConfirmButton();
			Frames.UntilLive(() => got != null);
			return got.Single();
		}

		/// <summary>The hero base's Enter button (TargetFollowingMenuButtonFactory.cs:302) and pHero in
		/// its window, the base built first when there is none (1500 gold and 60 s in Building.xml),
		/// until the hero's model stands there.</summary>
		protected static PlayerHeroBaseBuildingEntity SetOnHeroBase(int pHero)
		{
			PlayerHeroBaseBuildingEntity heroBase = (PlayerHeroBaseBuildingEntity)Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.HeroBase);
			if (heroBase == null)
			{
				heroBase = (PlayerHeroBaseBuildingEntity)Place(BuildingDataBag.BuildingType.HeroBase, u => u.Gold += 1500);
				Boot.Servers.AdvanceClock(60);
				Frames.UntilLive(() => heroBase.Level == 0);
			}
			bool stands = false;
			Action<BuildingBoundMobileUnit> spawned = pUnit => stands = true;
			heroBase.UnitSpawner.HeroSpawned += spawned;
			HeroBaseDefenceSection window = Enter<HeroBaseDefenceSection>(heroBase, "button_menu_enter");
			window.HeroItemRoot.GetComponentsInChildren<HeroConsumeItem>().Single(i => i.pMainHeroEntity.ServerIndexId == pHero).gameObject.SendMessage("OnClick", null);
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(pHero).HeroSiteID == heroBase.IndexId);
			// At once when the hero's asset is already loaded.
			Frames.Until(() => stands);
			heroBase.UnitSpawner.HeroSpawned -= spawned;
			CloseAll();
			return heroBase;
		}

		/// <summary>Places a wall from the shop (ShopItem.cs:204) and confirms pCount ghosts of the
		/// chain it starts (TargetFollowingBuildButtons.cs:63), then cancels the next ghost if any.</summary>
		protected static List<PlayerBuildingEntity> PlaceWalls(int pCount)
		{
			OnServer(u => u.Gold += 50 * pCount);
			int ghosts = 0;
			List<PlayerBuildingEntity> walls = new List<PlayerBuildingEntity>();
			NotifyDelegate<BuildingManagerNotification.BuildingInfo> built = pInfo => walls.Add((PlayerBuildingEntity)Buildings.GetRegisteredBuildingEntity(pInfo.indexId));
			NotifyDelegate<BuildingManagerNotification.GhostBuildingInfo> ghost = pInfo => ghosts++;
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_COMPLETED, built);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.GhostBuildingInfo>(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, ghost);
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING, (int)BuildingDataBag.BuildingType.Wall);
			for (int i = 1; i <= pCount; i++)
			{
				Frames.UntilLive(() => ghosts == i);
				UnityEngine.Object.FindObjectOfType<TargetFollowingBuildButtons>().OnConfirm();
			}
			Frames.UntilLive(() => walls.Count == pCount);
			Frames.Run(1);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.GhostBuildingInfo>(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, ghost);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_COMPLETED, built);
			// The chain offers no next wall where every side is taken (WallManager.AutoCreateNextWall).
			if (ghosts > pCount)
			{
				UnityEngine.Object.FindObjectOfType<TargetFollowingBuildButtons>().OnCancel();
				Frames.Run(1);
			}
			return walls;
		}

		/// <summary>The URLs the game opens while pAction runs.</summary>
		protected static List<string> OpenedUrls(Action pAction)
		{
			List<string> urls = new List<string>();
			Application.LogCallback log = (pText, pStack, pType) =>
			{
				if (pText.StartsWith("Application.OpenURL: "))
				{
					urls.Add(pText.Substring("Application.OpenURL: ".Length));
				}
			};
			Application.logMessageReceived += log;
			try
			{
				pAction();
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
			return urls;
		}

		/// <summary>Whether the base holds every building the server keeps for the player.</summary>
		protected static bool BaseLoaded()
		{
			return OnServer(u => u.Buildings.All(b => Buildings.GetRegisteredBuildingEntity(b.IndexId) != null));
		}

		/// <summary>The game server drops the player's connection (CCMafiaServerConnection posts
		/// MSG_GAME_DISCONNECT); gives the reconnect notice, once it shows.</summary>
		protected static GameConnectPop DropConnection()
		{
			GameConnectPop popup = GameConnectManager.Instance.gameConnectPopup;
			lock (Boot.Servers.State)
			{
				Boot.Servers.State.SessionOf(AuthManager.Instance.UserID).Close();
			}
			Frames.UntilLive(() => popup.gameObject.activeSelf);
			return popup;
		}

		/// <summary>Runs frames until the player base is on top again and shown (its context is
		/// activated some frames after it is back on top).</summary>
		protected static void UntilBaseShown()
		{
			Frames.UntilLive(() => GameContextManager.Instance.GetCurrentContext<GameSceneContext>() != null && Buildings.ParentObject.activeInHierarchy);
		}

		/// <summary>Trains a thug in the barrack (TrainThugs) when the player has no fighter, as the
		/// battle buttons require (MainMenu.cs:288).</summary>
		protected static void HaveFighters()
		{
			if (UIUtil.DoesPlayerHaveFighters())
			{
				return;
			}
			TrainThugs(1);
			CloseAll();
			Boot.Servers.AdvanceClock(20);
			Frames.UntilLive(UIUtil.DoesPlayerHaveFighters);
		}
	}
}
