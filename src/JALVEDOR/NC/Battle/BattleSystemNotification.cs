/*
 * Holds a single request key, HERO_FIRED_TALENT, in the same prefix-plus-name form as the other
 * key classes.
 */
using JALVEDOR.NC.Battle;

namespace JALVEDOR.NC.Battle {
public static class BattleSystemNotification {
        #region Contants

        private const string PREFIX = "JALVEDOR.NC.Manager.BattleSystem.";

		/**
  * request
  */
        public const string HERO_FIRED_TALENT = "JALVEDOR.NC.Manager.BattleSystem.HERO_FIRED_TALENT";

        #endregion
}
}
