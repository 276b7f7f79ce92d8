/*
 * Where a battle result came from: ResultFromEmail (0, the default) or ResultFromBattle (1).
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum BattleResultType
    {
        ResultFromEmail = 0,
        ResultFromBattle = 1,
    }
}
