/*
 * Keys for device menu and escape input.
 */
namespace JALVEDOR.NC.Manager {
    public static class GameMenuManagerNotification {
        #region Contants

        /// <summary>
        /// Keys use this Player text rather than one derived from the class name.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Manager.Player.";

        /**
  * android device back button clicked
  *
  * param0: void
  */
        public const string ANDROID_DEVICE_MENU = "JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_MENU";

        /// <summary>
        /// No role or parameter is documented for this key.
        /// </summary>
        public const string ANDROID_DEVICE_ESCAPE = "JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE";


        #endregion
    }
}
