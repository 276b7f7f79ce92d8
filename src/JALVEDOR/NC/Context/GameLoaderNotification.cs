namespace JALVEDOR.NC.Context {
    /// <summary>
    /// Message keys for game loading progress and for the end of loading.
    /// </summary>
    [NotificationKeyContainerAttribute]
    public static class GameLoaderNotification {
        #region Contants

        /// <summary>
        /// LOAD_PERCENT_CHANGED uses PERCENT_CHANGED as its string, not the constant's own name.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Context.GameLoader.";

        /**
  * response
  * Param0: void
  **/
        public const string FINISHED = "JALVEDOR.NC.Context.GameLoader.FINISHED";

        /**
  * response
  * Param0: float pPercent
  * Param1: float pPercentChange
  * Param2: int pActivatedGroupNum
  * Param3: int pDeactivatedGroupNum
  **/
        public const string LOAD_PERCENT_CHANGED = "JALVEDOR.NC.Context.GameLoader.PERCENT_CHANGED";

        #endregion
    }
}
