/*
 * Holds one response key, sent without parameters, announcing that the mission battle context was
 * disposed.
 */
namespace JALVEDOR.NC.Context {
    [NotificationKeyContainerAttribute]
    public static class MisisonBattleContextNotification {
        #region Contants

        private const string PREFIX = "JALVEDOR.NC.Context.MissionBattleContext.";

        /**
  * response
  * Param0: void
  */
        public const string MISSION_BATTLE_CONTEXT_DISPOSED = "JALVEDOR.NC.Context.MissionBattleContext.MISSION_BATTLE_CONTEXT_DISPOSED";

        #endregion
    }
}
