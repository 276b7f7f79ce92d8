/*
 * Checks two ways of starting the game against the server state in Boot.Servers. The first boots
 * directly. It then checks that each building the server holds for the signed-in user has at least
 * one building of that id in the scene, and that the HUD's mana limit label does not read zero.
 * The second stores debug settings with the platform off, starts the load through a DebugLoad
 * component, and waits for the base-loaded notice and a scene context.
 */
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.DebugMenu;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameBootTests
	{
		[Fact]
		public void TheStarterSignsInAndLoadsTheServersBase()
		{
			Boot.Game();

			GameSceneContext scene = GameContextManager.Instance.GetCurrentContext<GameSceneContext>();
			Assert.NotNull(scene);
			UserState user = Boot.Servers.State.Users[AuthManager.Instance.UserID];
			Assert.NotEmpty(user.Buildings);
			foreach (BuildingState building in user.Buildings)
			{
				Assert.True(scene.BuildingManager.GetBuildingTypeCount(building.BuildingId) > 0);
			}
			// The HUD's mana storage is the starter mana vault's (Building.xml Resources_Stored).
			Assert.NotEqual(TextHelper.GetText(1838) + " 0", MainMenu.Instance.ResourcesMenu.BoozeMaxLabel.text);
		}

		[Fact]
		public void TheDebugLauncherWithThePlatformOffReachesTheSameStart()
		{
			Boot.Game();
			PlayerPrefs.SetInt(DebugLoad.PREFKEY_USESOP, 0);
			PlayerPrefs.SetInt(DebugLoad.PREFKEY_IGGID, 4242);
			PlayerPrefs.SetInt(DebugLoad.PREFKEY_SERVERID, 4);
			PlayerPrefs.SetString(DebugLoad.PREFKEY_CUSTOMSERVERIP, GameServers.HOST);
			bool loaded = false;
			NotificationCenter.Instance.AddSingleListener("JALVEDOR.NC.Manager.Building.PLAYER_BASE_FULLY_LOADED", () => loaded = true);
			DebugLoad launcher = new GameObject("DebugLoad").AddComponent<DebugLoad>();
			Frames.Run(1);

			launcher.BeginGameLoad();
			Frames.UntilLive(() => loaded && GameContextManager.Instance.GetCurrentContext<GameSceneContext>() != null);

			Assert.False(JALVEDOR.SOP.SopManager.IsEnable);
			// The user id stored as the IGGID setting, 4242, now has a user on the server.
			Assert.True(Boot.Servers.State.Users.ContainsKey(4242));
		}
	}
}
