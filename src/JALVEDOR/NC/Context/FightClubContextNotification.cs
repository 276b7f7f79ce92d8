using JALVEDOR.NC.Context;

namespace JALVEDOR.NC.Context {
    /// <summary>
    /// Message keys for the arena context, from entering through to battle end.
    /// </summary>
    [NotificationKeyContainerAttribute]
    public static class FightClubContextNotification {
        #region Contants

        /// <summary>
        /// Each key is written out in full, and one key's name does not match its string.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Context.FightClubContext.";

        /**
  * request/response
  * Param0: void
  */

        public const string ENTER = "JALVEDOR.NC.Context.FightClubContext.ENTER";

        /**
  * request/response
  * Param0: void
  */
        public const string EXIT = "JALVEDOR.NC.Context.FightClubContext.EXIT";

        /**
  * response
  * Param0: void
  */
        public const string DEPLOYMENT_POSITION_PICKED = "JALVEDOR.NC.Context.FightClubContext.DEPLOYMENT_POSITION_PICKED";

        /**
  * request/response
  * Param0: Hero
  * Param1: DeploymentPosition 
  * 
  *
  */
        public const string DEPLOY = "JALVEDOR.NC.Context.FightClubContext.DEPLOY";

        /**
  * request/response
  * Param0: DeploymentPosition 
  * Param2: SubPosition
  */
        public const string DEPLOY_SUCCESS = "JALVEDOR.NC.Context.FightClubContext.DEPLOY_SUCCESS";

        /**
  * request/response
  * Param0: void
  */
        public const string SELECT_ITEM = "JALVEDOR.NC.Context.FightClubContext.DEPLOY_ITEM";

        /**
  * request/response
  * Param0: void
  */
        public const string CLEAR_DEPLOYMENT = "JALVEDOR.NC.Context.FightClubContext.CLEAR_DEPLOYMENT";

        /**
  * request/response
  * Param0: void
  */
        public const string SAVE_DEPLOYMENT = "JALVEDOR.NC.Context.FightClubContext.SAVE_DEPLOYMENT";

        /**
  * request/response
  * Param0: void
  */
        public const string START_FIGHT = "JALVEDOR.NC.Context.FightClubContext.START_FIGHT";

        /**
  * request/response
  * Param0: void
  */
        public const string REQUEST_RACING_INFO = "JALVEDOR.NC.Context.FightClubContext.REQUEST_RACING_INFO";

        /**
  * request/response
  * Param0: void
  */
        public const string REQUEST_RACING_BATTLE = "JALVEDOR.NC.Context.FightClubContext.REQUEST_RACING_BATTLE";

        /**
  * response
  * Param0: void
  */
        public const string SERVER_DATA_RECEIVED = "JALVEDOR.NC.Context.FightClubContext.SERVER_DATA_RECEIVED";

        /**
  * request/response
  * Param0: void
  */
        public const string START_BATTLE = "JALVEDOR.NC.Context.FightClubContext.START_BATTLE";

        /**
  * request/response
  * Param0: ?
  */
        public const string END_BATTLE = "JALVEDOR.NC.Context.FightClubContext.END_BATTLE";

        /**
  * request/response
  * param 0: int
  * effected managers:
  * SoundMgr: fade out battle music
  */
        public const string PRE_END_BATTLE = "JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE";

        /**
  * request/response
  * Param0: void
  */
        public const string EXIT_BATTLE = "JALVEDOR.NC.Context.FightClubContext.EXIT_BATTLE";

        /**
  * response
  * Param0: void
  */
        public const string END_BATTLE_CAMERA_FOCUSED = "JALVEDOR.NC.Context.FightClubContext.END_BATTLE_CAMERA_FOCUSED";

        /**
  * request/response
  * Param0: void
  */
        public const string LOADED = "JALVEDOR.NC.Context.FightClubContext.LOADED";

        /**
  * request/response
  * Param0: void
  */
        public const string VISIBLE = "JALVEDOR.NC.Context.FightClubContext.VISIBLE";

        /**
  * request/response
  * Param0: void
  */
        public const string ENVIRONMENT_LOADED = "JALVEDOR.NC.Context.FightClubContext.ENVIRONMENT_LOADED";

        /**
  * request/response
  * Param0: void
  */
        public const string LOGIC_SCENE_LOADED = "JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_LOADED";

        /**
  * request/response
  * Param0: void
  */
        public const string LOGIC_SCENE_GROUND_COLLIDER_LOADED = "JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED";

        /**
  * request/response
  * Param0: void
  */
        public const string LOGIC_SCENE_CAMERA_LOADED = "JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_CAMERA_LOADED";

        /**
  * request/response
  * Param0: void
  */
        public const string MENU_LOADED = "JALVEDOR.NC.Context.FightClubContext.MENU_LOADED";

        /**
  * response
  * Param0: boolean
  */
        public const string ALL_HEROES_IN_LOADING_QUEUE = "JALVEDOR.NC.Context.FightClubContext.ALL_HEROES_IN_LOADING_QUEUE";

        #endregion
    }
}
