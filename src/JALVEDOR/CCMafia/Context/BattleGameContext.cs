/*
 * Runs a battle scene as a context. Starting builds the ground grid, creates a parent object,
 * loads two scenes additively, and reports the start as done only once three load notifications
 * have all arrived. Objects announced by the environment and logic scenes are reparented under the
 * parent object, so activation and deactivation just toggle that one object and finishing destroys
 * it.
 */
using System;
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.Mission;

namespace JALVEDOR.CCMafia.Context
{
	public class BattleGameContext : CCMafiaContext
	{
		#region Constructors and Initializers

		public BattleGameContext()
		{
			
		}

		#endregion

		#region Public Memebers
		public Grid GroundGrid { get; private set; }
		#endregion

        #region implementation of CCMafiaContext
        protected override void OnStart()
        {
            InitializeManagers();
            // base.OnStart is passed as the callback, so OnStartDone and the manager's callback
            // run only after the joint notification fires, not when this method returns.
            LoadScene(base.OnStart);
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
            // Destroying the parent also removes every scene object reparented under it.
            // base.OnFinish then restores lightmaps and completes the finish.
            GameObject.Destroy(ParentObject);
            ParentObject = null;
            base.OnFinish();
        }
        #endregion

		#region Private Methods
		
		public void LoadScene(Action pOnSceneLoaded)
		{
			// Created here rather than in the constructor, so ParentObject is null until OnStart
			// runs. Activate, Deactivate and Finish all rely on it existing.
			ParentObject = new GameObject("BattleSceneContextParentObject");
					
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED", OnGroundColliderGameLogicSceneLoaded);

			Application.LoadLevelAdditiveAsync("BattleLogicPage");
			Application.LoadLevelAdditiveAsync("PlayerBaseStage");
			InitializeOnContextLoadedNotification(pOnSceneLoaded);
		}

		void OnGameSceneObjectLoaded(GameObject pObject)
		{
			// Requires ParentObject to be set, which LoadScene does before registering this
			// listener.
			pObject.transform.parent = ParentObject.transform;
		}

		void OnGroundColliderGameLogicSceneLoaded(GameObject pParentObject)
		{
		}

		public void InitializeManagers()
		{
			// Uses the same grid arguments as MissionBattleGameContext.
			GroundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), Vector3.zero);
		}
		
		public void InitializeOnContextLoadedNotification(Action pCallback)
		{
			JointNotification aJointNotification = new JointNotification();
			aJointNotification.ListenTo<GameObject>("JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED", 
			                                        "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_LOADED",
			                                        "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED");
			aJointNotification.Callback += delegate() { pCallback(); };
		}
		#endregion
	}
}
