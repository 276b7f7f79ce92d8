/*
 * Turns player-view notifications into context changes, and defines the context that shows another
 * player's base. Viewing closes dialogs and pushes a PlayerViewGameSceneContext from a
 * loading-window delegate. Attacking checks fighters, protection and gold before a PVP battle
 * context is pushed, and returning pops the top context. The view context loads three additive
 * scenes, reparents each loaded root under its own parent object, and defers the base start until
 * all three load notifications have arrived. When it finishes, it removes those listeners,
 * disposes its managers and destroys the parent object.
 */
using JALVEDOR.CCMafia.PlayerView;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;
using UnityEngine;


namespace JALVEDOR.CCMafia.Context
{
    public class PlayerViewGameSceneContextManager
    {
        static private PlayerViewGameSceneContextManager instance;

        public PlayerViewGameSceneContextManager()
        {
            Init();
        }

        /// <summary>
        /// Creates the manager on first access, which is also when the Init listeners get
        /// registered.
        /// </summary>
        static public PlayerViewGameSceneContextManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayerViewGameSceneContextManager();
                }

                return instance;
            }
        }
        /// <summary>
        /// Lets callers build the manager ahead of time so the listeners exist before any view or
        /// attack notification is sent; later calls do nothing.
        /// </summary>
        public static void Create()
        {
            if (instance == null)
            {
                instance = new PlayerViewGameSceneContextManager();
            }
        }

        private void Init()
        {
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME", RequestReturnPlayerHome);
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", RequestViewPlayerHome);
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE", RequestAttackPlayerHome);

        }
        public void Clear()
        {

        }

        private void RequestViewPlayerHome(long pUserID)
        {
            WindowManager.Instance.PopAllDialogs();

            // The context is built and pushed inside the delegate handed to
            // LoadingSection.OpenWindow rather than immediately.
            LoadingSection.OpenWindow(delegate
            {
                PlayerViewGameSceneContext playerViewGameSceneContext = new PlayerViewGameSceneContext(pUserID);
                GameContextManager.Instance.PushContext(playerViewGameSceneContext);
            });
        }

        private void RequestAttackPlayerHome(long pUserID)
        {
            DataContainer<JALVEDOR.CCMafia.SharedData.PlayerData> playerDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.CCMafia.SharedData.PlayerData>("JALVEDOR.SharedData.PlayerData");
            // Gold shortfall, never negative: cost 500 with 320 gold gives 180, with 600 gold
            // gives 0.
            int goldNedeed = Mathf.Max(0, playerDataContainer.Data.PvpBattleCost-playerDataContainer.Data.Gold);

            // Only the first matching case acts, in order: no fighters, still protected (stored
            // timestamp at or after now), short of gold, otherwise start. The protection popup
            // receives both the shortfall and the target id.
            if (!JALVEDOR.UI.UIUtil.DoesPlayerHaveFighters())
			{
                PromptPopup.OpenNeedFightersWindow();
            }
            else if (playerDataContainer.Data.ProtectTimeStamp >= Time.GetCurrentTimeStampSec())
            {
                PromptPopup.OpenLosingProtectionWindow(goldNedeed, pUserID);
            }
            else if (goldNedeed > 0)//Money needed
            {
                CostPromptPopup.OpenPVPwithGoldWindow(goldNedeed, pUserID);
            }
            else
            { //Enough money to go on
                StartPvpBattle(pUserID);
            }
        }

        void StartPvpBattle(long pTargetUserID)
        {
            //close confirmation dialog and loot window
            WindowManager.Instance.PopAllDialogs();

            LoadingSection.OpenWindow(delegate
            {
                JALVEDOR.CCMafia.PVP.PVPBattleContext battlecontext = new JALVEDOR.CCMafia.PVP.PVPBattleContext(pTargetUserID);
                GameContextManager.Instance.PushContext(battlecontext);
            });
        }
        
        private void RequestReturnPlayerHome()
        {
            // Pops whatever context is on top, which is the view context when this follows a view
            // request.
            GameContextManager.Instance.PopContext();
        }
    }
    /// <summary>
    /// Owns ParentObject, which collects every scene root loaded for this view, and the
    /// PlayerViewManager for the viewed user.
    /// </summary>
    public class PlayerViewGameSceneContext : CCMafiaContext
    {
        public PlayerViewGameSceneContext(long pViewedUserId)
        {
            // The LoadingManager created here is disposed in Dispose when the context finishes.
            GameContext.LoadingManager.Create();
            this.ParentObject = new GameObject("PlayerViewGameSceneContextParentObject");
            this.ViewedManager = new PlayerView.PlayerViewManager(pViewedUserId, this.ParentObject);
        }

        public PlayerViewManager ViewedManager
        {
            get;
            private set;
        }

        protected override void OnStart()
        {
            // Passing base.OnStart as the callback delays the base start until all three scenes
            // report loaded.
            this.LoadScene(base.OnStart);
        }

        protected override void OnActivate()
        {
            // Toggling the parent shows or hides every reparented scene root at once.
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
            // Dispose removes the load listeners and disposes both managers before the parent
            // object is destroyed and cleared.
            Dispose();
           
            this.ParentObject.SetActive(false);
            GameObject.Destroy(ParentObject);
            ParentObject = null;

            base.OnFinish();
        }

        public void LoadScene(System.Action pOnSceneLoaded)
        {
            // Listeners are added before the loads are queued; each one moves its loaded root
            // under ParentObject.
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.PlayerViewContext.MENU_LOADED", OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.PlayerViewContext.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);

            // the order is important
            Application.LoadLevelAdditiveAsync(LevelName.PlayerViewHud);
            Application.LoadLevelAdditiveAsync(LevelName.PlayerViewBasePage);
            Application.LoadLevelAdditiveAsync("PlayerBaseStage");

            // The joint listener watches the same three names, so pOnSceneLoaded runs only after
            // all three roots have been announced.
            InitializeOnContextLoadedNotification(pOnSceneLoaded);
        }

        private void Dispose()
        {
            // Removing the handlers here also covers a context that finishes before one of its
            // scenes has reported loaded.
            NotificationCenter.Instance.RemoveListener<GameObject>("JALVEDOR.NC.Context.PlayerViewContext.MENU_LOADED", OnGameSceneObjectLoaded);
            NotificationCenter.Instance.RemoveListener<GameObject>("JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded);
            NotificationCenter.Instance.RemoveListener<GameObject>("JALVEDOR.NC.Context.PlayerViewContext.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);

            ViewedManager.Dispose();
            LoadingManager.Dispose();
        }

        private void OnGameSceneObjectLoaded(GameObject pObject)
        {
            // The three load notifications share this handler, so every loaded root ends up under
            // ParentObject and follows its active state.
            pObject.transform.parent = ParentObject.transform;
        }

        #region on load event handling
        /// <summary>
        /// This function will wait for all events to arrive and then call the pCallback method.
        /// </summary>
        /// <param name="pCallback"></param>
        public void InitializeOnContextLoadedNotification(System.Action pCallback)
        {

            JointNotification jointNotification = new JointNotification();
            jointNotification
                .ListenTo<GameObject>(new string[] 
			    {	
				    "JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED",
				    "JALVEDOR.NC.Context.PlayerViewContext.MENU_LOADED",				
                    "JALVEDOR.NC.Context.PlayerViewContext.LOGIC_SCENE_LOADED"
			    });
            // Adapts the joint notification's parameterless callback to pCallback, which must not
            // be null.
            jointNotification.Callback += delegate()
            {
                pCallback();
            };

        }
        #endregion
    }
}
