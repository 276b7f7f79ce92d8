/*
 * Names the mission-battle notifications: a finish key, selection keys for soldiers, heroes and
 * magic, and opened, started and finished status keys. They share the MissionBattle prefix, which
 * keeps them apart from the PVP battle keys of the same names.
 */
namespace JALVEDOR.NC.Manager
{
    public static class MissionBattleNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.MissionBattle.";

        public const string MISSION_BATTLE_FINISH                   = PREFIX + "MISSION_BATTLE_FINISH";
        public const string MISSION_BATTLE_SELECT_SOLDIER           = PREFIX + "MISSION_BATTLE_SELECT_SOLDIER";
        public const string MISSION_BATTLE_SELECT_HERO              = PREFIX + "MISSION_BATTLE_SELECT_HERO";
        public const string MISSION_BATTLE_SELECT_MAGIC				= PREFIX + "MISSION_BATTLE_SELECT_MAGIC";
        public const string MISSION_BATTLE_HAS_FINISHED             = PREFIX + "MISSION_BATTLE_HAS_FINISHED";
        public const string MISSION_BATTLE_HAS_STARTED              = PREFIX + "MISSION_BATTLE_HAS_STARTED";
        public const string MISSION_BATTLE_HAS_OPENED               = PREFIX + "MISSION_BATTLE_HAS_OPENED";
    }
}
