/*
 * Key strings for the battle context loading steps: environment, logic scene, battle menu, ground
 * collider and camera. Each is used as both request and response, with no parameter.
 */
using JALVEDOR.NC.Context;

namespace JALVEDOR.NC.Context
{
    /// <summary>
    /// Carries NotificationKeyContainerAttribute, which the BattleSettings and BattleSystem key
    /// classes do not.
    /// </summary>
    [NotificationKeyContainerAttribute]
    public static class BattleContextNotification
	{
        #region Contants

        /// <summary>
        /// Every key below is this text plus the constant's own name.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Context.BattleContext.";

		/**
  * request/response
  * Param0: void
  */
		public const string ENVIRONMENT_LOADED = "JALVEDOR.NC.Context.BattleContext.ENVIRONMENT_LOADED";

		/**
  * request/response
  * Param0: void
  */
		public const string LOGIC_SCENE_LOADED = "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_LOADED";

		/**
  * request/response
  * Param0: void
  */
		public const string LOGIC_BATTLEMENU_LOADED = "JALVEDOR.NC.Context.BattleContext.LOGIC_BATTLEMENU_LOADED";
		
        /**
  * request/response
  * Param0: void
  */
        public const string LOGIC_SCENE_GROUND_COLLIDER_LOADED = "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED";

		/**
  * request/response
  * Param0: void
  */
		public const string LOGIC_SCENE_CAMERA_LOADED = "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_CAMERA_LOADED";

		#endregion
	}
}
