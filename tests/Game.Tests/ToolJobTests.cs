using System.Linq;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.DebugMenu;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The developer tools, test scenes, audio and asset jobs in the booted game, each
	/// started by the call its handler makes or by loading its scene.</summary>
	public class ToolJobTests
	{
		public ToolJobTests()
		{
			Boot.Game();
		}

		/// <summary>Loads the test scene over the running game, as the host's placeholder builder
		/// makes it, and runs a frame.</summary>
		static GameObject LoadScene(string pName)
		{
			Application.LoadLevelAdditive(pName);
			Frames.Run(2);
			return GameObject.Find(pName);
		}

		[Fact]
		public void TheBasePlaysItsOwnMusic()
		{
			AudioSource music = GameObject.Find("_MusicAudioSource").GetComponent<AudioSource>();
			Frames.Until(() => music.clip.name == Music.PlayerBase.ToString());

			Assert.True(music.isPlaying);
			Assert.True(music.loop);
		}

		[Fact]
		public void TheDebugMenuShowsOneSubmenuAtATimeAndReturnsToTheMainMenu()
		{
			// DebugLoad.cs:347-348 creates the controller.
			DebugMenuController menu = new GameObject("DebugMenu").AddComponent<DebugMenuController>();

			menu.PushSubMenu(DebugMenuController.MenuType.DebugMenu2);
			GameObject menu2 = GameObject.Find("_debug_DebugMenu2");
			menu.PushSubMenu(DebugMenuController.MenuType.BattleTarget);
			GameObject target = GameObject.Find("_debug_DebugBattleTarget");
			Assert.True(target.activeSelf);
			Assert.False(menu2.activeSelf);
			Assert.False(menu.touchCaptureOverlay.activeSelf);

			menu.PopSubMenu();
			Assert.True(menu2.activeSelf);
			Assert.False(target.activeSelf);
			menu.PopAll();
			Assert.False(menu2.activeSelf);
			Assert.True(menu.touchCaptureOverlay.activeSelf);
			Object.Destroy(menu.gameObject);
		}

		[Fact]
		public void TheBlobShadowTestMovesItsShadowsInRings()
		{
			GameObject scene = LoadScene("BlobShadowPerformanceTest");
			GameObject[] parents = Object.FindObjectsOfType<BlobShadow>().Select(s => s.gameObject).Where(o => o.name.StartsWith("ShadowTestParent")).ToArray();
			Frames.Run(3);

			Assert.Equal(512, parents.Length);
			foreach (GameObject parent in parents)
			{
				int i = int.Parse(parent.name.Substring("ShadowTestParent".Length));
				Assert.Equal((i % 30) * 0.3f + 0.5f, parent.transform.position.magnitude, 3);
				Assert.NotNull(parent.GetComponent<BlobShadow>().ShadowObject);
			}
			Object.Destroy(scene);
			foreach (GameObject parent in parents)
			{
				Object.Destroy(parent);
			}
		}
	}
}
