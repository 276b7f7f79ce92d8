using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.GameConnect;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.SharedData;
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
			bool placing = false;
			int? created = null;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.GhostBuildingInfo>(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, pInfo => placing = true);
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_CREATE_BUILDING, pInfo => created = pInfo.indexId);
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING, (int)pType);
			Frames.Until(() => placing);
			UnityEngine.Object.FindObjectOfType<TargetFollowingBuildButtons>().OnConfirm();
			Frames.UntilLive(() => created != null);
			return (PlayerBuildingEntity)Buildings.GetRegisteredBuildingEntity(created.Value);
		}

		/// <summary>Gives the user pGold on the server; a collection from the gold mine brings it to the
		/// gold the HUD shows (PlayerBaseResourceManager.cs:274), which the buttons' prompts check.</summary>
		protected static void GiveGold(int pGold)
		{
			OnServer(u => u.Gold += pGold);
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTION_REQUEST, Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.GoldMine).IndexId);
			Frames.UntilLive(() => Player.Gold == OnServer(u => u.Gold));
		}

		/// <summary>The shard exchange's callback (HeroExchangeItem.cs:108) for the boss (hero 441), with its
		/// 10 shards (ExchangeChip.xml) given first.</summary>
		protected static int ExchangeForBoss()
		{
			OnServer(u => u.Shards += 10);
			List<int> got = null;
			NotificationCenter.Instance.AddSingleListener<HeroConsts.Hero_Hire_Model, List<int>>(HeroManagerNotification.HERO_RESPONSE_CREATEHERO, (pModel, pHeroes) => got = pHeroes);
			NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>(HeroManagerNotification.HERO_REQUEST_CREATEHERO, HeroConsts.Hero_Hire_Model.Coin, 1, 441);
			Frames.UntilLive(() => got != null);
			return got.Single();
		}

		/// <summary>The hero base manager's request (PlayerBaseHeroBaseManager.cs:35; its screen is not in
		/// src) for pHero on the one hero base, built first when there is none (1500 gold and 60 s in
		/// Building.xml), until the hero's model stands there.</summary>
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
			NotificationCenter.Instance.Notify<int, int>(HeroManagerNotification.HERO_REQUEST_SET_BASE, heroBase.IndexId, pHero);
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(pHero).HeroSiteID == heroBase.IndexId);
			// At once when the hero's asset is already loaded.
			Frames.Until(() => stands);
			heroBase.UnitSpawner.HeroSpawned -= spawned;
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

		/// <summary>Trains a soldier in the barrack when the player has none, as the battle buttons
		/// require (MainMenu.cs:288).</summary>
		protected static void HaveFighters()
		{
			if (UIUtil.DoesPlayerHaveFighters())
			{
				return;
			}
			BuildingState barrack = OnServer(u => u.Buildings.First(b => b.BuildingId == 3));
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER", barrack.IndexId, 1);
			Frames.UntilLive(() => OnServer(u => barrack.Training.Count > 0));
			Boot.Servers.AdvanceClock(20);
			Frames.UntilLive(UIUtil.DoesPlayerHaveFighters);
		}
	}
}
