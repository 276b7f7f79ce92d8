/*
 * Notification keys for battle-setting kill commands: one each for attacking soldiers, defending
 * soldiers, attacking heroes and defending heroes, and one for defending buildings. Each key is a
 * constant string documented as a response carrying one int.
 */
using JALVEDOR.NC.Battle;

namespace JALVEDOR.NC.Battle {
public static class BattleSettingsNotification {
        #region Contants

        /// <summary>
        /// Each public key below starts with this exact text followed by its own name, written out
        /// in full rather than built from this constant.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Manager.BattleSettings.";

		/**
  * response
  * Param0: int
  */
		public const string KILL_ATTACKING_SOLDIERS = "JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_SOLDIERS";

		/**
  * response
  * Param0: int
  */
		public const string KILL_DEFENDING_SOLDIERS = "JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_SOLDIERS";

		/**
  * response
  * Param0: int
  */
		public const string KILL_ATTACKING_HEROS = "JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_HEROS";

		/**
  * response
  * Param0: int
  */
		public const string KILL_DEFENDING_HEROS = "JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_HEROS";

		/**
  * response
  * Param0: int
  */
		public const string KILL_DEFENDING_BUILDINGS = "JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_BUILDINGS";

		#endregion
}
}
