/*
 * Key constants for army camp soldier actions: creating one or several soldiers with or without
 * gems, cancelling, speeding up and deleting, plus keys for killed and hidden soldiers.
 */
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;

namespace JALVEDOR.NC.Manager
{
    /// <summary>
    /// Holds the notification keys for army camp actions. Each one is the prefix joined to the
    /// name, for example "JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CANCEL_SOLDIER".
    /// </summary>
    public class ArmyCampManagerNotification
    {
        /// <summary>
        /// Because these are const, each joined string is fixed at compile time. Other assemblies
        /// compiled against them keep the old text until they are rebuilt.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Manager.ArmyCamp.";
        public const string ARMY_CAMP_CREATE_SOLDIER   = PREFIX + "ARMY_CAMP_CREATE_SOLDIER";
        public const string ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS = PREFIX + "ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS";
        public const string ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS = PREFIX + "ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS";
        public const string ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS_WITH_GEMS = PREFIX + "ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS_WITH_GEMS";
        public const string ARMY_CAMP_CANCEL_SOLDIER   = PREFIX + "ARMY_CAMP_CANCEL_SOLDIER";
        public const string ARMY_CAMP_SPEED_SOLDIERS   = PREFIX + "ARMY_CAMP_SPEED_SOLDIERS";
        public const string ARMY_CAMP_DELETE_SOLDIER   = PREFIX + "ARMY_CAMP_DELETE_SOLDIER";
        //For transfer
        public const string ARMY_CAMP_KILLED_SOLDIER = PREFIX + "ARMY_CAMP_KILLED_SOLDIER";
        public const string ARMY_CAMP_HIDE_SOLDIER = PREFIX + "ARMY_CAMP_HIDE_SOLDIER";
    }
}
