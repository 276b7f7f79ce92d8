using System;
using System.IO;
using System.Net;
using System.Net.Http;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.GameContext;
using Player;
using Server;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>Boots the game once per test run, as the host example does: the servers' stand-in
	/// in-process on free ports (the platform reached through the proxy setting), the scene
	/// placeholders, then the first scene with the starter, until the player base is up.</summary>
	public static class Boot
	{
		public static GameServers Servers { get; private set; }

		public static void Game()
		{
			if (Servers != null)
			{
				return;
			}
			string prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", prefs);
			Servers = new GameServers();
			Servers.Start(0, 0, 0, false);
			// The platform asks for ratings, so the gift box holds the five-star reward (GiftBoxManager.cs:610).
			Servers.Platform.Update["RateShowFlag"] = "1";
			HttpClient.DefaultProxy = new WebProxy("http://" + GameServers.HOST + ":" + Servers.HttpPort);
			ScenePlaceholders.Install();
			Application.LoadLevel(ScenePlaceholders.FIRST_SCENE);
			Frames.UntilLive(() => GameContextManager.Instance.GetCurrentContext<GameSceneContext>() != null);
		}
	}
}
