/*
 * Notification keys for game scene start-up: loading of the environment, logic scene, main menu
 * and ground collider, a started signal, and a response once the menu state is saved. None of them
 * carries a parameter.
 */
namespace JALVEDOR.NC.Context
{
    /// <summary>
    /// Marked with NotificationKeyContainerAttribute, as the other context key classes are.
    /// </summary>
    [NotificationKeyContainerAttribute]
    public static class GameSceneNotification
    {
        #region Contants

        /// <summary>
        /// Keys here reuse the names found in BattleContextNotification, such as ENVIRONMENT_LOADED
        /// and LOGIC_SCENE_LOADED, so only this prefix tells the two sets apart.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Context.GameScene.";

        /**
  * request/response
  * Param0: void
  */
        public const string ENVIRONMENT_LOADED = "JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED";

        /**
  * request/response
  * Param0: void
  */
        public const string LOGIC_SCENE_LOADED = "JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_LOADED";

        /**
  * request/response
  * Param0: void
  */
        public const string LOGIC_MAINMENU_LOADED = "JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED";

        /**
  * request/response
  * Param0: void
  */
        public const string LOGIC_SCENE_GROUND_COLLIDER_LOADED = "JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_GROUND_COLLIDER_LOADED";

        /**
  * request/response
  * Param0: void
  */
        public const string STARTED = "JALVEDOR.NC.Context.GameScene.STARTED";

        /**
  * response
  * Param0: void
  */
        public const string SAVED_MENU_STATE = "JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE";

        #endregion

    }
}
