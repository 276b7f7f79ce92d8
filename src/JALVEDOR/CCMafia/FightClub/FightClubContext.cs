/*
 * Runs one fight club session as a game context that owns a parent GameObject, under which the
 * loaded scene objects are placed. On start it creates the battle manager, queues battle music and
 * starts additive loads of a HUD scene, the logic scene and the environment scene, after
 * subscribing to the notifications those scenes raise. When the camera arrives, it picks an attack
 * or defense camera setup from the player's team. For attackers, it answers START_BATTLE and
 * PRE_END_BATTLE with camera tweens. Finishing destroys the parent object, disposes the battle
 * manager and drops the remaining battle listener.
 */
using System;

using UnityEngine;


using JALVEDOR.GameContext;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.DC;
using JALVEDOR.Network;

using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.UI;


namespace JALVEDOR.CCMafia.FightClub
{
    /// <summary>
    /// Context for the Fight club
    /// </summary>
    public class FightClubContext : CCMafiaContext
    {
        public FightClubContext(long pOpponentUserId, uint pReportId)
        {
            this.OpponentUserId = pOpponentUserId;
            this.ReportId = pReportId;

            // Created in the constructor so the parent exists before OnStart; activation and
            // deactivation only toggle it.
            this.ParentObject = new GameObject(GAME_OBJECT_NAME);
        }

		public const string GAME_OBJECT_NAME = "FightClubContextParentObject";
		public const string ENVIRONMENT_SCENE = "FightClubStage";
		public const string GAME_LOGIC_SCENE = "FightClubLogicPage";
		public const string PRE_BATTLE_HUD_SCENE = "FightClubPreBattleHud";
        public const string DEFENSE_HUD_SCENE = "FightClubDefenseHud";

		public FightClubBattleManager BattleManager { get; private set; }

        public long OpponentUserId { get; private set; }
        public uint ReportId { get; private set; }

        public WorldCameraController CameraController { get; private set; }

        #region Overrides
        protected override void OnStart()
        {
            // The battle manager must exist before LoadScene, because OnCameraSceneLoaded and
            // SetupWorldCamera read it when the camera notification arrives.
            this.InitializeManagers();
            MusicManager.Instance.Enqueue(Music.Battle, 1, 1, true);
            this.LoadScene();

            base.OnStart();
        }

        protected override void OnActivate()
        {
            this.ParentObject.SetActive(true);
        
            this.OnActivateDone();
        }

        protected override void OnDeactivate()
        {
            this.ParentObject.SetActive(false);

            this.OnDeactivateDone();
        }

        protected override void OnFinish()
        {
            this.ParentObject.SetActive(false);
            // Destroying the parent also destroys every scene object reparented under it by
            // OnGameSceneObjectLoaded.
            UnityEngine.Object.Destroy(this.ParentObject);
            this.ParentObject = null;

            this.BattleManager.Dispose();

            // The PRE_END_BATTLE listener is added only for attackers and removes itself when it
            // fires; this removal covers a context that finishes before that happens.
            NotificationCenter.Instance.RemoveListener<FightClubBattleResult>(FightClubContextNotification.PRE_END_BATTLE, this.BattlePreEndedEventHandler);

            base.OnFinish();
        }
        #endregion

        public void LoadScene()
        {
            NotificationCenter.Instance.AddSingleListener<GameObject>(FightClubContextNotification.ENVIRONMENT_LOADED, this.OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>(FightClubContextNotification.LOGIC_SCENE_LOADED, this.OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>(FightClubContextNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED, this.OnGroundColliderGameLogicSceneLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>(FightClubContextNotification.MENU_LOADED, this.OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<Camera>(FightClubContextNotification.LOGIC_SCENE_CAMERA_LOADED, this.OnCameraSceneLoaded);

            // The joint listens to the four GameObject notifications, the camera notification and
            // ALL_HEROES_IN_LOADING_QUEUE, and its Callback is OnEverythingInLoadingQueue, which
            // raises LOADED.
            JointNotification everythingLoadedJoint = new JointNotification();
            everythingLoadedJoint.ListenTo<GameObject>(new string[] {
                FightClubContextNotification.ENVIRONMENT_LOADED
                , FightClubContextNotification.LOGIC_SCENE_LOADED
                , FightClubContextNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED
				, FightClubContextNotification.MENU_LOADED
            });
            everythingLoadedJoint.ListenTo<Camera>(new string[] {
                FightClubContextNotification.LOGIC_SCENE_CAMERA_LOADED
            });
            everythingLoadedJoint.ListenTo(new string[] {
                FightClubContextNotification.ALL_HEROES_IN_LOADING_QUEUE
            });
            everythingLoadedJoint.Callback += this.OnEverythingInLoadingQueue;

            // An opponent id of -1 selects the defense HUD; any other id selects the pre-battle
            // HUD.
            string hudToLoad = this.OpponentUserId == -1
                ? FightClubContext.DEFENSE_HUD_SCENE
                : FightClubContext.PRE_BATTLE_HUD_SCENE;

			// All listeners above are registered before these loads start, so the notifications
			// the loaded scenes send are caught.
			Application.LoadLevelAdditiveAsync(hudToLoad);
			Application.LoadLevelAdditiveAsync(FightClubContext.GAME_LOGIC_SCENE);
			Application.LoadLevelAdditiveAsync(FightClubContext.ENVIRONMENT_SCENE);
        }

        private void OnGameSceneObjectLoaded(GameObject pObject)
        {
            // Reparenting ties the scene object's lifetime and active state to ParentObject.
            pObject.transform.parent = this.ParentObject.transform;
        }

        private void OnEverythingInLoadingQueue()
        {
            // Raising LOADED is what clears the isLoading guard in FightClubContextManager.
            LoadingManager.Instance.SetAllInfoReceived();

            NotificationCenter.Instance.Notify(FightClubContextNotification.LOADED);
        }

        private void OnGroundColliderGameLogicSceneLoaded(GameObject pParentObject)
        {
        }

        private void OnCameraSceneLoaded(Camera pCameraComponent)
        {
            this.BattleManager.SetUIReferenceToBattleCamera(pCameraComponent);
            // The controller is taken from the camera's own GameObject and kept for the later
            // battle tweens.
            this.CameraController = pCameraComponent.gameObject.GetComponent<WorldCameraController>();

            this.SetupWorldCamera(this.CameraController);
        }

        private void SetupWorldCamera(WorldCameraController pCameraController)
        {
            string resourceToLoad = null;
            // Only the attacker gets the battle start and pre-end camera moves; a defender keeps
            // the defense setup.
            if (this.BattleManager.PlayerTeam == FightClubConsts.Team.Attacker)
            {
                resourceToLoad = "FightClub/camera_setup_attack";
                NotificationCenter.Instance.AddSingleListener(FightClubContextNotification.START_BATTLE, this.BattleStartedEventHandler);
                NotificationCenter.Instance.AddListener<FightClubBattleResult>(FightClubContextNotification.PRE_END_BATTLE, this.BattlePreEndedEventHandler);
            }
            else
            {
                resourceToLoad = "FightClub/camera_setup_defense";
            }

            WorldCameraSetup initialCameraSetup = Resources.Load<WorldCameraSetup>(resourceToLoad);
            pCameraController.SetupCamera(initialCameraSetup);
            // Gestures stay off until the battle-start tween completes.
            pCameraController.SetGestureHandlerActive(false);
        }

        public void BattleStartedEventHandler()
        {
            // Tweens over a duration of 1 to the battle start setup and re-enables gestures only
            // in the completion callback.
            WorldCameraSetup cameraSetup = Resources.Load<WorldCameraSetup>("FightClub/camera_setup_battle_start");
            this.CameraController.TweenTo(
                pSetup: cameraSetup,
                pDuration: 1,
                pCallback: (WorldCameraController obj) =>
                {
                    this.CameraController.SetGestureHandlerActive(true);
                });
        }

        public void BattlePreEndedEventHandler(FightClubBattleResult pResult)
        {
            string resourceToLoad = null;
            // A won battle turns the camera to the defense setup and a lost one to the attack
            // setup.
            switch (pResult)
            {
                case FightClubBattleResult.Won:
                    resourceToLoad = "FightClub/camera_setup_defense";
                    break;
                case FightClubBattleResult.Lost:
                    resourceToLoad = "FightClub/camera_setup_attack";
                    break;
                default:
                    break;
            }

            WorldCameraSetup setup = Resources.Load<WorldCameraSetup>(resourceToLoad);
            this.CameraController.TweenTo(
                pSetup: setup,
                pDuration: 1,
                pCallback: (WorldCameraController controller) =>
                {
                    // Sent from the tween callback, so listeners hear it only after the camera has
                    // arrived.
                    NotificationCenter.Instance.Notify(FightClubContextNotification.END_BATTLE_CAMERA_FOCUSED);
                }
            );

            // Gestures are turned off at once, while the tween is still running.
            this.CameraController.SetGestureHandlerActive(false);

            // Removes itself so a repeated PRE_END_BATTLE does not start the tween again.
            NotificationCenter.Instance.RemoveListener<FightClubBattleResult>(FightClubContextNotification.PRE_END_BATTLE, this.BattlePreEndedEventHandler);
        }

        public void InitializeManagers()
        {
            // Uses ParentObject and the ids set in the constructor.
            this.BattleManager = new FightClubBattleManager(this.ParentObject, this.OpponentUserId, this.ReportId);
        }
    }
}
