using System;
using System.Linq;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC.Manager;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.Units;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using Server;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The player base's view jobs in the booted game: another player's base, the hero
	/// roster, the camera, the HUD and the overlays over buildings, each started by the call its
	/// button, handler or server message makes.</summary>
	public class BaseViewTests
	{
		public BaseViewTests()
		{
			Boot.Game();
		}

		static PlayerHeroData Heroes
		{
			get { return DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.HERO_INFO_LIST).Data; }
		}

		static PlayerBaseBuildingManager Buildings
		{
			get { return GameContextManager.Instance.GetCurrentContext<GameSceneContext>().BuildingManager; }
		}

		/// <summary>Changes the signed-in user's state on the server.</summary>
		static T OnServer<T>(Func<UserState, T> pChange)
		{
			lock (Boot.Servers.State)
			{
				return pChange(Boot.Servers.State.Users[AuthManager.Instance.UserID]);
			}
		}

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
			OnServer(u => u.Gold += 500);
			bool placing = false, created = false;
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.GhostBuildingInfo>(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, pInfo => placing = true);
			NotificationCenter.Instance.AddSingleListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_CREATE_BUILDING, pInfo => created = true);
			// The shop item's button (ShopItem.cs:204), then the ghost's build button (TargetFollowingBuildButtons.cs:63).
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING, (int)BuildingDataBag.BuildingType.HeroAltar);
			Frames.Until(() => placing);
			NotificationCenter.Instance.Notify<bool>(BuildingManagerNotification.DO_CONFIRM_GHOST_BUILDING, false);
			Frames.UntilLive(() => created);

			// The altar's first level holds 3 heroes and resurrects at 1 (Building.xml).
			Assert.Equal((3, 1), (Heroes.GetMaxHeroGridNumber(), Heroes.HeroRessurrection));
		}

		[Fact]
		public void AnotherPlayersBaseIsVisitedAndLeftBackHome()
		{
			UserState rival;
			int buildings;
			lock (Boot.Servers.State)
			{
				rival = Boot.Servers.State.GenerateUser();
				rival.Buildings.First(b => b.BuildingId == (int)BuildingDataBag.BuildingType.Barrack).Soldiers[1] = 2;
				buildings = rival.Buildings.Count;
			}
			// A chat line's view button (ChatSection.cs:201).
			NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", rival.UserId);
			PlayerViewMenu menu = null;
			// The loading screen closes when the view's buildings and soldiers are in (LoadingSection.Update).
			Frames.UntilLive(() => (menu = Object.FindObjectOfType<PlayerViewMenu>()) != null && menu.labelPlayerViewName.text == rival.Name && Object.FindObjectOfType<LoadingSection>() == null);

			PlayerViewGameSceneContext view = GameContextManager.Instance.GetCurrentContext<PlayerViewGameSceneContext>();
			Assert.Equal(buildings, view.ViewedManager.BuildingManager.BuildingCreatedCount);
			Assert.Equal(2, view.ParentObject.GetComponentsInChildren<PathFollower>(true).Length);

			menu.OnButtonReturnGetClick();
			Frames.Run(2);

			Assert.NotNull(GameContextManager.Instance.GetCurrentContext<GameSceneContext>());
			Assert.True(menu == null);
		}
	}
}
