/*
 * Key constants for upgrading a soldier at the training center and for speeding that upgrade up,
 * both built from one prefix.
 */
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;

namespace JALVEDOR.NC.Manager
{
    public class TrainingCenterManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.TrainingCenter.";
        public const string TRAINING_CENTER_UPGRADE_SOLDIER   = PREFIX + "TRAINING_CENTER_UPGRADE_SOLDIER";
        public const string TRAINING_CENTER_SPEED_UPGRADE_SOLDIER   = PREFIX + "TRAINING_CENTER_SPEED_UPGRADE_SOLDIER";
    }
}
