/*
 * Holds the single notification key for gaining an achievement reward, formed from a fixed prefix.
 */
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.NC.Manager
{
    public class AchievementManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Achievement.";
        public const string ACHIEVEMENT_GAIN_REWARD = PREFIX + "ACHIEVEMENT_GAIN_REWARD";

        public AchievementManagerNotification(){ }
    }
}
