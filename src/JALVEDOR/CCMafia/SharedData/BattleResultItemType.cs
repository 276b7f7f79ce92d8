/*
 * Four result item kinds numbered 0 to 3, with Hero first and default.
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum BattleResultItemType
    {
        Hero = 0,
        Soldier = 1,
        Magic = 2,
        Buff = 3,
    }
}
