/*
 * Holds the single notification key for resetting the mission count, formed from a fixed prefix.
 */
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;

namespace JALVEDOR.NC.Manager
{
    public class MissionManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.MissionManager.";
        public const string MISSION_MANAGER_RESET_MISSION_COUNT = PREFIX + "MISSION_MANAGER_RESET_MISSION_COUNT";
    }
}
