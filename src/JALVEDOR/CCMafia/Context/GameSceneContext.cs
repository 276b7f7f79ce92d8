/*
 * Owns the main player-base scene and its managers. LoadScene creates a parent object and
 * subscribes once to four scene-piece notifications, whose handlers reparent the loaded objects,
 * pick up the camera controller and pass the ground collider to the building manager. It then
 * starts three additive level loads and ties the caller's callback to a joint listener over the
 * same four notifications. InitializeManagers creates the singleton managers, the ground grid and
 * the building manager. Activation and deactivation toggle the parent object and camera gestures,
 * and ClearContext resets the managers.
 */
using System;
using UnityEngine;
using JALVEDOR.CCMafia;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Magic;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.Log;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.GameConnect;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.FightClub;

namespace JALVEDOR.CCMafia.Context
{
	public class GameSceneContext : CCMafiaContext
	{
		public Grid GroundGrid { get; private set; }
		public PlayerBaseBuildingManager BuildingManager { get; private set; }
		public WallRowManager WallRowManager { get; private set; }
		public WorldCameraController CameraController { get; private set; }
		
		/// <summary>
		/// Callback saved by another context through the saved-menu-state notification; it is
		/// replayed on the next activation.
		/// </summary>
		private Action restoreMenuCallback;

		public GameSceneContext()
		{
		}

		protected override void OnStart()
		{
			base.OnStart();

			NotificationCenter.Instance.Notify<GameObject>("JALVEDOR.NC.Context.GameScene.STARTED", ParentObject);
			MusicManager.Instance.Enqueue(Music.PlayerBase, 1.0f, 1.0f, true);
			// Registered with AddListener rather than as a single listener, so it stays active
			// until OnFinish removes it.
			NotificationCenter.Instance.AddListener<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnSavedMenuState);
		}

		private void OnSavedMenuState(Action pCallback)
		{
			restoreMenuCallback = pCallback;
		}

		protected override void OnActivate()
		{
			ParentObject.SetActive(true);
			// CameraController is only set once the logic scene object has reported loaded, so
			// activation has to come after that load.
			CameraController.SetGestureHandlerActive(true);
			
			OnActivateDone();

			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_CHECK_MAIN_GUIDE");
			MusicManager.Instance.Enqueue(Music.PlayerBase, 1.0f, 1.0f, true);

			// a menu callback had been saved by another context before.
			if(restoreMenuCallback != null)
			{
				restoreMenuCallback.Invoke();
				// Cleared after use so a saved menu is restored only once.
				restoreMenuCallback = null;
			}
		}

		public void ClearContext()
		{
			BuildingManager.Clear();
			GroundGrid.Clear();
			PlayerManager.Instance.Clear();
			JALVEDOR.CCMafia.Mission.MissionManager.Instance.Clear();
			JALVEDOR.CCMafia.Soldier.TrainingCenterManager.Instance.Clear();
			JALVEDOR.CCMafia.Hero.HeroManager.Instance.Clear();
			JALVEDOR.CCMafia.Magic.MagicManager.Instance.Clear();
			JALVEDOR.CCMafia.Achievement.AchievementManager.Instance.Clear();
			JALVEDOR.CCMafia.Tutorial.TutorialManager.Instance.Clear();
			JALVEDOR.CCMafia.Chat.ChatManager.Instance.Clear();
			RankingManager.Instance.Clear();
			PlayerViewGameSceneContextManager.Instance.Clear();
			FightClubContextManager.Instance.Clear();
			FightClubDataManager.Instance.Clear();
			BattleReportManager.Instance.Clear();
			GiftBoxManager.Instance.Clear();
		}

		protected override void OnDeactivate()
		{
			CameraController.SetGestureHandlerActive(false);
			ParentObject.SetActive(false);
			OnDeactivateDone();
		}

		protected override void OnFinish()
		{
			NotificationCenter.Instance.RemoveListener<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnSavedMenuState);
			base.OnFinish();
		}

		public void LoadScene(Action pOnSceneLoaded)
		{
			// ParentObject must exist before any loaded handler runs, since each handler reparents
			// its object under it.
			ParentObject = new GameObject("GameSceneContextParentObject");

			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_LOADED", OnGameLogicObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_GROUND_COLLIDER_LOADED", OnGroundColliderGameLogicSceneLoaded);

			// The three levels load asynchronously, and their objects announce themselves through
			// the notifications subscribed above.
			Application.LoadLevelAdditiveAsync("PlayerBasePage");
			Application.LoadLevelAdditiveAsync("PlayerBaseStage");
			Application.LoadLevelAdditiveAsync("MainHud");

			InitializeOnContextLoadedNotification(pOnSceneLoaded);
		}

		private void OnGameLogicObjectLoaded(GameObject pObject)
		{
			pObject.transform.parent = ParentObject.transform;
			// Searches inactive children too; indexing [0] throws if the loaded object holds no
			// WorldCameraController.
			CameraController = pObject.GetComponentsInChildren<WorldCameraController>(true)[0];
		}

		private void OnGameSceneObjectLoaded(GameObject pObject)
		{
			pObject.transform.parent = ParentObject.transform;
		}

		private void OnGroundColliderGameLogicSceneLoaded(GameObject pParentObject)
		{
			GroundCollider groundCollider = pParentObject.GetComponent<GroundCollider>();
			// Uses BuildingManager created in InitializeManagers; if this notification arrived
			// before that call, BuildingManager would still be null.
			BuildingManager.UpdateGroundCollider(groundCollider);
		}

		public void InitializeManagers()
		{
			GameConnectManager.Instance.Create(this);
			AuthManager.Instance.Init();
			SopManager.Create();
			PlayerManager playermanager = PlayerManager.Instance;
			SoundFXManager.Create();
			PathFinderScheduler.Create();
			BattleSettingsData.Create();
			JALVEDOR.CCMafia.Soldier.TrainingCenterManager.Create();
			JALVEDOR.CCMafia.Magic.MagicManager.Create();
			JALVEDOR.CCMafia.Achievement.AchievementManager.Create();
			JALVEDOR.CCMafia.Tutorial.TutorialManager.Create();
			JALVEDOR.CCMafia.Mission.MissionManager.Create();
			JALVEDOR.CCMafia.Chat.ChatManager.Create();
			BattleReportManager.Init();
		TextureImageManager.Create();
			// An 84 by 84 grid whose Size also sizes the pathfinder below; the building manager is
			// built on this grid, so the grid has to exist first.
			GroundGrid = new Grid(
			                new Point2D(84, 84),
			                new Vector2(0.5f, 0.5f),
			                Vector3.zero);
			NavGridPathfinderManager.Instance.Init(GroundGrid.Size);
			BuildingManager = new PlayerBaseBuildingManager(GroundGrid, ParentObject);
			JALVEDOR.CCMafia.Hero.HeroManager.Create();
			RankingManager.Create();
			PlayerViewGameSceneContextManager.Create();
			FightClubContextManager.Create();
			FightClubDataManager.Create();
			BattleReportManager.Init();
			GiftBoxManager.Create();
			NetworkManager.Instance.InitConnection();
			SoundFXManager.Instance.Preload();
		}

		public void InitializeOnContextLoadedNotification(Action pCallback)
		{
			JointNotification loadFinishedNotification = new JointNotification();
			loadFinishedNotification.ListenTo<GameObject>(
				"JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED",
				"JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_LOADED",
				"JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED",
				"JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_GROUND_COLLIDER_LOADED");
			// The joint listener is only held locally; pCallback is reached solely through its
			// Callback event.
			loadFinishedNotification.Callback += delegate
			{
				pCallback();
			};
		}
	}
}
