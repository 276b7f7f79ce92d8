using System;

using UnityEngine;

using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.UI;

using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.PVP
{
	/// <summary>
	/// Context for one PVP attack on the player given by ObjUserId. If the server rejects the
	/// attack, it leaves after the error prompt closes.
	/// </summary>
	public class PVPBattleContext : CCMafiaContext {
		
		// Battle State
		private bool pBattleFail;
		private bool isExitingBattle;
		
		// Properties
		public Grid GroundGrid {get; private set;}
		public PVPBattleManager BattleManager { get; private set;}
		public long ObjUserId { get; private set; }
		
		/// <summary>
		/// Constructor
		/// Registers the notification listeners and creates the parent object.
		/// </summary>
		public PVPBattleContext (long pObjUserId){
			this.ObjUserId = pObjUserId;
			
			// Listening to Server Attack Fail Notification
			NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_ATTACK_FAIL", BattleAttackFailedNotificationHandler);
			
			// Listening to Popup Exit Notification
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT", BattleAttackFailedNotificationHandlerCancel);
			
			// Create parent object
			ParentObject = new GameObject ("BattleSceneContextParentObject");
		}
		
		protected override void OnStart ()
		{
			// A failure notice can arrive before the context starts. Setup is skipped then, so
			// BattleManager stays null, which OnFinish allows for.
			if(pBattleFail || isExitingBattle) 
			{
				return;
			}
			
			// INIT MANAGERS
			// -------------------------------------------
			InitializeManagers();

			// Set Audio
			MusicManager.Instance.Enqueue (Music.Battle, 1f, 1f, true);
			
			LoadScene();
			
			base.OnStart ();
		}
		
		protected override void OnActivate ()
		{
			ParentObject.SetActive (true);
			OnActivateDone ();
		}
		
		protected override void OnDeactivate ()
		{
			ParentObject.SetActive (false);
			OnDeactivateDone ();
		}
		
		/// <summary>
		/// Listeners added in the constructor are removed here. Without this, later failure or
		/// popup-exit notices would still call into a finished context.
		/// </summary>
		protected override void OnFinish ()
		{
			ParentObject.SetActive (false);
			// destroy permanent cached game objects
			UnityEngine.Object.Destroy (ParentObject);
			ParentObject = null;
			
			if(BattleManager != null)
			{
				BattleManager.Dispose();
			}
			
			// Event Unlink
			NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_ATTACK_FAIL", BattleAttackFailedNotificationHandler);
			
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT", BattleAttackFailedNotificationHandlerCancel);

			base.OnFinish ();

		}


		// Load Gameplay Scene
		public void LoadScene() {
			// Single listeners re-parent the loaded scene roots under ParentObject, so destroying
			// that object in OnFinish also removes the loaded scenes.
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED", OnGroundColliderGameLogicSceneLoaded);
			NotificationCenter.Instance.AddSingleListener<Camera>("JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_CAMERA_LOADED", OnCameraSceneLoaded);

			Application.LoadLevelAdditiveAsync("BattleHud");
			Application.LoadLevelAdditiveAsync("BattleLogicPage");
			
			// Loading Player Base Stage
			Application.LoadLevelAdditiveAsync("PlayerBaseStage");
			// Called after InitializeManagers, because OnSceneLoaded and the loaded callbacks all
			// use BattleManager.
			InitializeOnContextLoadedNotification(OnSceneLoaded);
		}
		
		void OnSceneLoaded() 
		{
			BattleManager.IsSceneLoaded = true;
		}
		
		void OnGameSceneObjectLoaded(GameObject pObject) {
			pObject.transform.parent = ParentObject.transform;
		}
		
		void OnGroundColliderGameLogicSceneLoaded(GameObject pParentObject)
        {
			GroundCollider groundCollider = pParentObject.GetComponent<GroundCollider>();

			BattleManager.UpdateGroundCollider(groundCollider);
		}

		void OnCameraSceneLoaded(Camera cameraObject)
		{
			BattleManager.SetUIReferenceToBattleCamera(cameraObject);
		}
		
		// Initialize Manager to prepare battlefield and battle information
		public void InitializeManagers() {
			// An 84 by 84 grid with 0.5 cells, so the field spans 42 by 42 units from the origin.
			GroundGrid = new Grid (new Point2D (84, 84), new UnityEngine.Vector2 (0.5f, 0.5f), new UnityEngine.Vector3 (0f, 0f, 0f));
			
			BattleManager = new PVPBattleManager(ParentObject);
			BattleManager.PrepareForPVPBattle(ObjUserId);	
		}
		
		/// <summary>
		/// Callbacks on finish.
		/// Observer to all events.
		/// Waits for all object to be loaded before executing a callback
		/// -- GameScene, BattleLogicPage, BattleMenu, and Ground
		/// </summary>
		public void InitializeOnContextLoadedNotification(Action pCallback)
		{
			// Use JointNotification to wait for all context object to be loaded before executing						
			JointNotification jointNotification = new JointNotification();
			// Wait for GameScene, BattleLogicPage, BattleMenu, Ground
			jointNotification.ListenTo<GameObject>("JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED",
			  	                                   "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_LOADED",
			                                       "JALVEDOR.NC.Context.BattleContext.LOGIC_BATTLEMENU_LOADED",
			                                       "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED");


			// Runs only after all four scene notices have arrived, in any order. The battle menu
			// notice is awaited even though nothing else here listens for it.
			jointNotification.Callback += delegate
			{
				pCallback();
			};
		}
		
		/// <summary>
		/// Handles the error prompt event.
		/// </summary>
		/// <param name="pTitle">Text id of the title.</param>
		/// <param name="pContext">Text id of the content.</param>
		void BattleAttackFailedNotificationHandler(int pTitle, int pContext)
		{
			// This flag makes OnStart skip setup. It also lets a popup exit leave the battle when
			// the OK button was not used.
			pBattleFail = true;

			PromptPopup.OpenWindow(JALVEDOR.CCMafia.UI.TextHelper.GetText(pTitle),
			                                                         JALVEDOR.CCMafia.UI.TextHelper.GetText(pContext),
			                                                         JALVEDOR.CCMafia.UI.TextHelper.GetText(1),
			                                                         OnCallbackForBattleAttackFailed);
		}
		
		void BattleAttackFailedNotificationHandlerCancel()
		{
			// POPUP_EXIT also fires for ordinary popups, so the context leaves only after an
			// attack failure, and only once.
			if(pBattleFail && !isExitingBattle)
			{
				DestroyContext();
			}
		}
		
		void OnCallbackForBattleAttackFailed()
		{
			// Cleared first so a POPUP_EXIT raised while this prompt closes does not destroy the
			// context a second time.
			pBattleFail = false;
			
			// If not exiting battle already
			if(!isExitingBattle)
			{
				DestroyContext();
			}
		}
		
		void DestroyContext()
		{
			// Set before PopContext so the failure handlers cannot start a second exit while the
			// context is being torn down.
			isExitingBattle = true;
			
			GameContextManager.Instance.PopContext();
			
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_DESTROY_UI");
			
			WindowManager.Instance.PopAllDialogs();
		}
	}
}
