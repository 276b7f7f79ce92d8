/*
 * Gift box content kinds: None is zero, CashReward is 1 and AchievementTask is 2.
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum GiftBoxDataType
    {
        None = 0,
        CashReward = 1,
        AchievementTask = 2
    }
}
