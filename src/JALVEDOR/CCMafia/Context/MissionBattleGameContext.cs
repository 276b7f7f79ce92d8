/*
 * Runs a mission or tutorial battle as a context. Starting creates the grid and a battle manager
 * for MissionId, queues battle music, and registers listeners for scene objects, the ground
 * collider and the camera. It then waits on a joint notification for four load events while two
 * scenes load additively. When all four events have arrived, OnSceneLoaded marks the manager's
 * scene as loaded and completes the start. Scene objects are reparented under ParentObject, which
 * activation toggles and finishing destroys, along with disposing the manager.
 */
using System;
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.Mission;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Audio;

namespace JALVEDOR.CCMafia.Context
{
	public class MissionBattleGameContext : CCMafiaContext
	{
		#region Constructors and Initializers

		public MissionBattleGameContext(int pMissionId)
		{
			MissionId = pMissionId;
            // Made in the constructor because InitializeManagers passes it to the battle manager
            // during OnStart.
            ParentObject = new GameObject("BattleSceneContextParentObject");
		}

		#endregion

		#region Public Memebers
		public Grid GroundGrid { get; private set; }
		public MissionBattleManager BattleManager { get; private set; }
		public int MissionId { get; private set; }
		#endregion
		
		#region implementation of CCMafiaContext

        protected override void OnStart()
        {
            InitializeManagers();
            MusicManager.Instance.Enqueue(Music.Battle, 1f, 1f, true);
            LoadScene(OnSceneLoaded);
        }

        protected override void OnActivate()
        {
            ParentObject.SetActive(true);
            OnActivateDone();
        }

        protected override void OnDeactivate()
        {
            ParentObject.SetActive(false);
            OnDeactivateDone();
        }


        protected override void OnFinish()
        {
            ParentObject.SetActive(false);
            GameObject.Destroy(ParentObject);
            ParentObject = null;
            // Disposed after the parent object is destroyed and before base.OnFinish restores
            // lightmaps and completes the finish.
            this.BattleManager.Dispose();
            base.OnFinish();
        }
        #endregion

		#region Private Methods
        private void OnSceneLoaded()
        {
            // The flag is set before base.OnStart, so the manager already reports a loaded scene
            // when the context manager's start callback runs.
            BattleManager.IsSceneLoaded = true;
            base.OnStart();
        }
		
		private void LoadScene(Action pOnSceneLoaded)
		{
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.BattleContext.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED", OnGroundColliderGameLogicSceneLoaded);
			// The camera event is not one of the joint notification's events, so the start can
			// complete before the camera arrives.
			NotificationCenter.Instance.AddSingleListener<Camera>("JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_CAMERA_LOADED", OnCameraSceneLoaded);
			
			InitializeOnContextLoadedNotification(pOnSceneLoaded);

			Application.LoadLevelAdditiveAsync("BattleHud");
			Application.LoadLevelAdditiveAsync("MissionStage");
		}

		void OnGameSceneObjectLoaded(GameObject pObject)
		{
			pObject.transform.parent = ParentObject.transform;
            
		}

		void OnGroundColliderGameLogicSceneLoaded(GameObject pParentObject)
		{
			GroundCollider aGroundCollider = pParentObject.GetComponent<GroundCollider>();
			this.BattleManager.UpdateGroundCollider(aGroundCollider);
		}

		void OnCameraSceneLoaded(Camera cameraObject)
		{
			this.BattleManager.SetUIReferenceToBattleCamera(cameraObject);
		}
		
		public void InitializeManagers()
		{
			GroundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), Vector3.zero);
			// A MissionId of 0 or below selects TutorialBattleManager. Either way,
			// PrepareForMission receives the same id, for example 0 for the tutorial.
			if (MissionId > 0)
				this.BattleManager = new MissionBattleManager(ParentObject);
			else
				this.BattleManager = new TutorialBattleManager(ParentObject);
			this.BattleManager.PrepareForMission(MissionId);
            SoundFXManager.Instance.Preload();
		}

		public void InitializeOnContextLoadedNotification(Action pCallback)
		{
			JointNotification aJointNotification = new JointNotification();
			// Also waits on LOGIC_BATTLEMENU_LOADED, which has no single listener in this class.
			aJointNotification.ListenTo<GameObject>("JALVEDOR.NC.Context.BattleContext.ENVIRONMENT_LOADED", 
			                                        "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_LOADED",
													"JALVEDOR.NC.Context.BattleContext.LOGIC_BATTLEMENU_LOADED",
			                                        "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED"
												    );
			aJointNotification.Callback += delegate() { pCallback(); };
		}
		
		#endregion

	}
}
