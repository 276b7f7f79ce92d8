using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JALVEDOR.Animation;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.DebugMenu;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Tools.MissionEditor;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The developer tools, test scenes, audio and asset jobs in the booted game, each
	/// started by the call its handler makes or by loading its scene.</summary>
	public class ToolJobTests : BootedGame
	{
		/// <summary>Loads the test scene over the running game, as the host's placeholder builder
		/// makes it, and runs a frame.</summary>
		static GameObject LoadScene(string pName)
		{
			Application.LoadLevelAdditive(pName);
			Frames.Run(2);
			return GameObject.Find(pName);
		}

		[Fact]
		public void TheBasePlaysItsOwnMusicWhileTheMusicIsOn()
		{
			AudioSource music = GameObject.Find("_MusicAudioSource").GetComponent<AudioSource>();
			Frames.Until(() => music.clip.name == Music.PlayerBase.ToString());
			Assert.True(music.isPlaying);
			Assert.True(music.loop);

			// The settings' music switch (SettingSection.cs:191-192).
			SettingServices.Instance.ToggleMusic();
			Assert.False(music.isPlaying);
			SettingServices.Instance.ToggleMusic();
			Assert.True(music.isPlaying);
		}

		[Fact]
		public void ABoughtShieldShowsItsEffectOverTheBase()
		{
			PlayerProtectionAnimationLoader stage = Object.FindObjectOfType<PlayerProtectionAnimationLoader>();
			DataContainer<PlayerData> player = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID);
			UserState user = Boot.Servers.State.Users[AuthManager.Instance.UserID];
			int stamp = player.Data.ProtectTimeStamp;
			long end;
			lock (Boot.Servers.State)
			{
				end = user.ProtectEnd;
				user.Gems += 10;
			}
			// The shield prompt's confirm (CostPromptPopup.cs:458).
			NotificationCenter.Instance.Notify<int>(PlayerManagerNotification.DO_BUY_PROTECTION, 1);
			Frames.UntilLive(() => stage.transform.Cast<Transform>().Any(c => c.name == "ProtectionAnim(Clone)"));

			Assert.True(player.Data.ProtectTimeStamp > JALVEDOR.Time.GetCurrentTimeStampSec());
			Assert.Single(stage.transform.Cast<Transform>(), c => c.name == "ProtectionAnim(Clone)");
			// The shield as it was before, for the other tests.
			lock (Boot.Servers.State)
			{
				user.ProtectEnd = end;
			}
			player.Data.ProtectTimeStamp = stamp;
			player.NotifyChange();
		}

		/// <summary>
		/// The first soldier at its first level, fetched as the soldier spawners do (SkillTestScene.cs:157, 235).
		/// </summary>
		static GameObject FetchSoldier()
		{
			GameObject unit = null;
			SoldierAssetManager.Instance.GetSoldier(1, 1, GameAssetContext.Base, (pUnit, pInfo) => unit = pUnit);
			Frames.Until(() => unit != null);
			return unit;
		}

		[Fact]
		public void AFetchedSoldierStandsIdleWithItsShadow()
		{
			GameObject unit = FetchSoldier();

			MeshAnimator animator = unit.GetComponent<MeshAnimator>();
			Assert.Equal("Idle", animator.CurrentAnimation.Name);
			Assert.True(animator.IsPlaying);
			BlobShadow shadow = unit.GetComponent<BlobShadow>();
			Assert.Same(unit.transform, shadow.ShadowObject.transform.parent);
			Assert.True(shadow.ShadowObject.GetComponent<Renderer>().enabled);
			Object.Destroy(unit);
		}

		[Fact]
		public void TheAlternativeLoaderMakesAUnitWithItsLevelsMaterialPlayingIdle()
		{
			GameObject unit = null;
			AssetLoader.Instance.GetUnit(1, 1, AssetLoader.GameContext.Base, pUnit => unit = pUnit);
			Frames.Until(() => unit != null);

			Assert.Equal("thug_base_prefab(Clone)", unit.name);
			Assert.Equal("thug_1_material", unit.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
			Assert.Equal("Idle", unit.GetComponentInChildren<MeshAnimator>().CurrentAnimation.Name);
			Object.Destroy(unit);
		}

		[Fact]
		public void AUnitsAnimationLoopsWhenRepeatedAndElseHoldsItsLastFrame()
		{
			GameObject unit = FetchSoldier();
			MeshAnimator animator = unit.GetComponent<MeshAnimator>();
			Frames.Run(1);
			int loops = 0;
			animator.AnimationLooped += pClip => loops++;

			// Ten frames at 30 a second (the unit's animation asset): a second goes round about three times.
			animator.Play("Walk", true);
			Frames.Run(30);
			Assert.True(loops >= 2);
			Assert.True(animator.IsPlaying);
			Assert.InRange(animator.CurrentFrame, 0, 9);

			animator.Play("Die");
			Frames.Run(15);
			Assert.False(animator.IsPlaying);
			Assert.Equal(9, animator.CurrentFrame);
			Object.Destroy(unit);
		}

		[Fact]
		public void AnAttackPlayedAgainAfterAPauseStartsFromItsFirstFrames()
		{
			GameObject unit = FetchSoldier();
			MeshAnimator animator = unit.GetComponent<MeshAnimator>();

			// A unit attacks, stands a second, then attacks again (WeaponAttackSynchronizer.cs:70).
			animator.Play("Attack");
			Frames.Run(15 + 30);
			animator.Play("Attack");
			Frames.Run(3);

			Assert.True(animator.IsPlaying);
			Assert.InRange(animator.CurrentFrame, 1, 5);
			Object.Destroy(unit);
		}

		[Fact]
		public void TheAssetManagerTestLoadsItsCoreBundlesThenItsPrefab()
		{
			GameObject scene = LoadScene("AssetManagerTest");
			Frames.Until(() => GameObject.Find("001_crib_1_base_prefab(Clone)") != null);

			Object.Destroy(GameObject.Find("001_crib_1_base_prefab(Clone)"));
			Object.Destroy(scene);
		}

		[Fact]
		public void AnAssetTheIndexDoesNotNameComesBackEmptyAndIsLogged()
		{
			List<string> errors = new List<string>();
			Application.LogCallback listen = (pText, pTrace, pType) => { if (pType == LogType.Error) errors.Add(pText); };
			Application.logMessageReceived += listen;
			bool answered = false;
			Object asset = null;

			JALVEDOR.Asset.AssetManager.Instance.LoadAsset("no_such_asset", pAsset => { answered = true; asset = pAsset; });
			Application.logMessageReceived -= listen;

			Assert.True(answered);
			Assert.Null(asset);
			Assert.Contains("Unable to find asset for no_such_asset", errors);
		}

		[Fact]
		public void ThePerformanceTestSpawnsTheAssetPickedFromItsList()
		{
			bool loaded = false;
			System.Action done = () => loaded = true;
			JALVEDOR.PerformanceTestScene.Loaded += done;
			GameObject scene = LoadScene("PerformanceTestScene");
			Frames.Until(() => loaded);
			JALVEDOR.PerformanceTestScene.Loaded -= done;

			PickAndSpawn(scene.GetComponent<JALVEDOR.PerformanceTestScene>(), "townhall(Id: 1 Lvl: 2)", "townhall");
		}

		[Fact]
		public void TheSkillTestRunAsItsOwnSceneFiresItsSkillsAtItsTarget()
		{
			// The scene runs on its own, without the battle settings the game's start makes (GameSceneContext.cs:161).
			BattleSettingsData settings = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS).Data;
			DataCenter.Instance.Remove(BattleSettingsData.BATTLE_SETTINGS);
			try
			{
				GameObject scene = LoadScene("SkillTestScene");
				// SkillTestScene.cs:157-166: the target soldier stands at (0, 0, 5).
				System.Func<Transform> target = () => Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "thug_base_prefab(Clone)" && t.position == new Vector3(0f, 0f, 5f));
				Frames.Until(() => target() != null);

				GUI.ClickForTest(scene.GetComponent<SkillTestScene>(), "Spawn Skill");
				// SkillTestScene.cs:335-352: the enhancement, then twelve ticks of damage half a second apart.
				System.Func<string, int> effects = pName => target().Cast<Transform>().Count(e => e.name.StartsWith(pName));
				Frames.Run(5 * 30);
				Assert.InRange(effects("timedDamageEffect"), 8, 10);
				Frames.Until(() => effects("timedDamageEffect") == 12);
				Frames.Run(30);
				Assert.Equal(12, effects("timedDamageEffect"));
				Assert.Equal(1, effects("enhancementEffect"));
				// A hero's copies fire the skills the same way, at the same target (SkillTestScene.cs:341-343).
				PickAndSpawn(scene.GetComponent<SkillTestScene>(), "boss(Id: 441 Lvl: 10)", "boss", () =>
				{
					GUI.ClickForTest(scene.GetComponent<SkillTestScene>(), "Spawn Skill");
					Frames.Run(1);
					Assert.Equal(2, effects("enhancementEffect"));
					Object.Destroy(target().gameObject);
				});
			}
			finally
			{
				DataCenter.Instance.CreateData(BattleSettingsData.BATTLE_SETTINGS, settings);
			}
		}

		/// <summary>The test scene's list button, then the asset's entry in its selection grid: the scene
		/// swaps its copies for four of the asset, its summary tells of them and of the memory in use;
		/// then pWith runs, if given, and the scene goes.</summary>
		static void PickAndSpawn(MonoBehaviour pScene, string pEntry, string pAsset, System.Action pWith = null)
		{
			GUI.ClickForTest(pScene, "Select New Asset");
			GUI.ClickForTest(pScene, pEntry);
			System.Func<Transform[]> copies = () => Object.FindObjectsOfType<Transform>().Where(t => t.name == pAsset + "_base_prefab(Clone)" && t.parent == null).ToArray();
			Frames.Until(() => copies().Length == 4);
			Frames.Run(1);

			string summary = pScene.GetComponentInChildren<GUIText>().text;
			Assert.Contains("Spawning 4 of '" + pAsset + "'", summary);
			Assert.Contains("MonoHeapSize:", summary);
			pWith?.Invoke();
			Object.Destroy(pScene.gameObject);
			foreach (Transform copy in copies())
			{
				Object.Destroy(copy.gameObject);
			}
		}

		[Fact]
		public void ABuildingsSoundPlaysOnItsChannelAndCutsTheSoundBeforeOnIt()
		{
			// A building's sound player as its prefab sets it (src/BuildingSoundFXPlayer.cs:8-23, BuildingEntityGraphics.cs:117).
			BuildingSoundFXPlayer building = new GameObject("Building").AddComponent<BuildingSoundFXPlayer>();
			building.soundEvents = new List<BuildingInputSoundFXEvent>
			{
				new BuildingInputSoundFXEvent { Trigger = BuildingInputTrigger.OnSelect, SoundFXId = "GenericError_1" },
				new BuildingInputSoundFXEvent { Trigger = BuildingInputTrigger.OnPlace, SoundFXId = "Battle_Drop_Unit" },
				new BuildingInputSoundFXEvent { Trigger = BuildingInputTrigger.OnDestroy, SoundFXId = "Battle_Drop_Boss" },
			};

			building.PlaySoundForEvent(BuildingInputTrigger.OnSelect);
			building.PlaySoundForEvent(BuildingInputTrigger.OnPlace);
			building.PlaySoundForEvent(BuildingInputTrigger.OnDestroy);
			building.PlaySoundForEvent(BuildingInputTrigger.OnUpgrade);

			// SoundFXChannel.json: the error on channel 0, the two drops on channel 1.
			string[] playing = SoundFXManager.Instance.gameObject.GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).OrderBy(n => n).ToArray();
			Assert.Equal(new[] { "Battle_Drop_Boss", "GenericError_1" }, playing);
			Object.Destroy(building.gameObject);
		}

		[Fact]
		public void TheContextTestPushesReplacesAndPopsContextsByItsKeys()
		{
			List<string> log = new List<string>();
			Application.LogCallback listen = (pText, pTrace, pType) => { if (pText.StartsWith("Context ")) log.Add(pText); };
			Application.logMessageReceived += listen;
			GameObject scene = LoadScene("ContextTest");

			Input.PressForTest(KeyCode.Q);
			Frames.Until(() => GameContextManager.Instance.GetCurrentContext<PrintContext>() != null);
			Input.PressForTest(KeyCode.R);
			Frames.Run(5);
			Input.PressForTest(KeyCode.P);
			UntilBaseShown();
			Application.logMessageReceived -= listen;

			Assert.Equal(new[] { "Context 1 started!", "Context 1 finished!", "Context 4 started!", "Context 4 finished!" }, log);
			Object.Destroy(scene);
		}

		[Fact]
		public void TheDebugMenuShowsOneSubmenuAtATimeAndReturnsToTheMainMenu()
		{
			// DebugLoad.cs:348 creates the controller; F1 shows its main menu (DebugMenuController.cs:63-82).
			DebugMenuController menu = new GameObject("DebugMenu").AddComponent<DebugMenuController>();
			Input.PressForTest(KeyCode.F1);
			Frames.Run(2);
			Assert.True(menu.touchCaptureOverlay.activeSelf);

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
			// F1 closes the submenus back to the main menu, and then the main menu.
			Input.PressForTest(KeyCode.F1);
			Frames.Run(2);
			Assert.False(menu2.activeSelf);
			Assert.True(menu.touchCaptureOverlay.activeSelf);
			Input.PressForTest(KeyCode.F1);
			Frames.Run(2);
			Assert.False(menu.touchCaptureOverlay.activeSelf);
			Object.Destroy(menu.gameObject);
		}

		[Fact]
		public void TheSecondDebugMenuResetsTheTutorialOnTheServerAndBuildsAFreeLookCamera()
		{
			UserState user = Boot.Servers.State.Users[AuthManager.Instance.UserID];
			int guide;
			lock (Boot.Servers.State)
			{
				guide = user.Guide;
				user.Guide = 1;
			}
			// DebugLoad.cs:331-334 adds it when the launcher's debug menu is on.
			DebugMenu2 menu = new GameObject("DebugMenu2").AddComponent<DebugMenu2>();

			GUI.ClickForTest(menu, "Reset Tutorial");
			Frames.UntilLive(() => { lock (Boot.Servers.State) { return user.Guide == 0; } });
			GUI.ClickForTest(menu, "FP Cam");
			GameObject player = GameObject.Find("player");

			Assert.NotNull(player.GetComponent<PlayerController>());
			Assert.Equal(MouseLook.RotationAxes.MouseX, player.GetComponent<MouseLook>().axes);
			Transform head = player.transform.Find("playerHead");
			Assert.Equal(MouseLook.RotationAxes.MouseY, head.GetComponent<MouseLook>().axes);
			Assert.NotNull(head.GetComponent<Camera>());
			lock (Boot.Servers.State)
			{
				user.Guide = guide;
			}
			Object.Destroy(player);
			Object.Destroy(menu.gameObject);
		}

		[Fact]
		public void TheMissionEditorListsTheMissionsOfTheChosenGroup()
		{
			GameObject scene = LoadScene("MissionEditor");
			MissionEditor editor = MissionEditor.Instance;

			// The group and mission popups' choices (MissionEditorMenu.cs:177-188).
			editor.menu.groupPopup.value = "Group 0 Downtown";
			editor.menu.OnGroupSelected();
			Assert.Equal(new[] { "Mission 1 Corner Store", "Mission 2 Back Alley", "Mission -1 " }, editor.menu.missionPopup.items);
			editor.menu.missionPopup.value = "Mission 1 Corner Store";
			editor.menu.OnMissionSelected();

			// Dungen.xml: the corner store's four buildings, the town hall at its middle.
			Assert.Equal((0, 1), (editor.GroupId, editor.MissionId));
			MissionData mission = editor.DungenData.GetMissionDataById(editor.GroupId, editor.MissionId);
			Assert.Equal(new[] { 1, 6, 7, 9 }, mission.buildingDatas.Select(b => b.BuildingId));
			Assert.Equal(((ushort)42, (ushort)42), (mission.buildingDatas[0].PosX, mission.buildingDatas[0].PosY));
			Assert.Equal("Select a building", editor.menu.infoLabel.text);
			Object.Destroy(scene);
		}

		[Fact]
		public void TheMissionEditorSavesALoadedMissionWithABuildingCreatedAtItsTileAndOneDeleted()
		{
			string file = Path.Combine(Application.streamingAssetsPath, "GameData", "Xmls", "Dungen.xml");
			string table = File.ReadAllText(file);
			List<BuildingState> shipped = Boot.Servers.State.MissionBases[1];
			// The editor is its own first scene, started before any game data loads
			// (MissionEditor.cs:30-33): it gets game data not yet loaded, then the game's back.
			FieldInfo data = typeof(GameData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
			object loaded = data.GetValue(null);
			data.SetValue(null, null);
			GameObject scene = LoadScene("MissionEditor");
			try
			{
				Frames.UntilLive(() => GameContextManager.Instance.GetCurrentContext<MissionEditorContext>() != null);
				data.SetValue(null, loaded);
				MissionEditor editor = MissionEditor.Instance;
				MissionEditorBuildingManager buildings = GameContextManager.Instance.GetCurrentContext<MissionEditorContext>().BuildingManager;

				// The menu's load, create, delete and save (MissionEditorMenu.cs:200-236), a building
				// selected as its tap does.
				editor.menu.OnLoadMission();
				editor.menu.buildingPopup.value = "GoldMine";
				editor.menu.levelInput.value = "2";
				editor.menu.OnCreateBuilding();
				Frames.Until(() => new[] { 0, 1, 2, 3, 4 }.All(i => buildings.GetRegisteredBuildingEntity(i)?.SceneObject != null), 100);
				// Dungen.xml counts levels from 1, the entities from 0 (MissionEditorBuildingManager.cs:49-51).
				Assert.Equal(new[] { 0, 0, 0, 0, 1 }, new[] { 0, 1, 2, 3, 4 }.Select(i => buildings.GetRegisteredBuildingEntity(i).Level));
				// The new building stays where it was placed: its tile's middle is what a save writes (MissionEditorBuildingManager.cs:233-237).
				BuildingEntity created = buildings.GetRegisteredBuildingEntity(4);
				(ushort, ushort) tile = ((ushort)(created.TopLeftCoords.x + created.EntityData.Lattice2), (ushort)(created.TopLeftCoords.y + created.EntityData.Lattice2));
				buildings.SetSelectedBuilding((PlayerBuildingEntity)buildings.GetRegisteredBuildingEntity(0));
				Assert.StartsWith("Building Index 0\nBuilding ID 1\n", editor.menu.infoLabel.text);
				editor.menu.OnDeleteBuilding();
				Assert.Null(buildings.GetRegisteredBuildingEntity(0));
				editor.menu.OnSaveMission();
				Assert.Equal("Data Saved", editor.menu.infoLabel.text);
				Object.Destroy(scene);
				GameContextManager.Instance.PopContext();
				UntilBaseShown();

				// The editor opened again reads the saved mission.
				scene = LoadScene("MissionEditor");
				MissionData mission = MissionEditor.Instance.DungenData.GetMissionDataById(0, 1);
				Assert.Equal(new[] { 6, 7, 9, 4 }, mission.buildingDatas.Select(b => b.BuildingId));
				Assert.Equal((2, tile), (mission.buildingDatas[3].Level, (mission.buildingDatas[3].PosX, mission.buildingDatas[3].PosY)));
				Object.Destroy(scene);

				// The server, started again on the saved table, plays the mine at its second level.
				lock (Boot.Servers.State)
				{
					Boot.Servers.State.MissionBases[1] = new GameState(Path.GetDirectoryName(file)).MissionBases[1];
				}
				MissionJobTests.Attack(MissionJobTests.PickMission());
				BattleData battle = DataCenter.Instance.GetData<BattleData>(BattleData.BATTLE_DATA_ID).Data;
				Frames.Until(() => battle.BuildingData.ContainsKey(4));
				// Building.xml: the gold mine's second level holds 450 HP, its first 400.
				Assert.Equal(450f, battle.BuildingData[4].MaxHealth);
				MissionJobTests.LeaveBattle();
			}
			finally
			{
				data.SetValue(null, loaded);
				File.WriteAllText(file, table);
				lock (Boot.Servers.State)
				{
					Boot.Servers.State.MissionBases[1] = shipped;
				}
				Object.Destroy(scene);
				if (GameContextManager.Instance.GetCurrentContext<GameSceneContext>() == null)
				{
					GameContextManager.Instance.PopContext();
				}
				UntilBaseShown();
			}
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
