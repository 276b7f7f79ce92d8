/*
 * Defines the PVP battle notification keys. They mirror the mission-battle set, with the same
 * finish, selection and opened/started/finished keys under their own prefix. Two more keys cover a
 * failed attack and destroying the battle UI.
 */
namespace JALVEDOR.NC.Manager
{
    public static class PVPBattleNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.PVPBattle.";

        public const string PVP_BATTLE_FINISH                       = PREFIX + "PVP_BATTLE_FINISH";
        public const string PVP_BATTLE_SELECT_SOLDIER               = PREFIX + "PVP_BATTLE_SELECT_SOLDIER";
        public const string PVP_BATTLE_SELECT_HERO                  = PREFIX + "PVP_BATTLE_SELECT_HERO";
        public const string PVP_BATTLE_SELECT_MAGIC					= PREFIX + "PVP_BATTLE_SELECT_MAGIC";

        public const string PVP_BATTLE_HAS_FINISHED                 = PREFIX + "PVP_BATTLE_HAS_FINISHED";
        public const string PVP_BATTLE_HAS_STARTED                  = PREFIX + "PVP_BATTLE_HAS_STARTED";
        public const string PVP_BATTLE_HAS_OPENED                   = PREFIX + "PVP_BATTLE_HAS_OPENED";

        /// <summary>
        /// Has no mission-battle counterpart, and neither does the destroy-UI key below.
        /// </summary>
        public const string PVP_BATTLE_ATTACK_FAIL                  = PREFIX + "PVP_BATTLE_ATTACK_FAIL";

        public const string PVP_BATTLE_DESTROY_UI                   = PREFIX + "PVP_BATTLE_DESTROY_UI";
    }
}
