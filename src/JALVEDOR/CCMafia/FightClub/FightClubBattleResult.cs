/*
 * Fight club outcomes; Invaild is -1, so a default value of 0 reads as Won.
 */
using JALVEDOR.CCMafia.FightClub;

namespace JALVEDOR.CCMafia.FightClub
{
    public enum FightClubBattleResult
    {
        Invaild = -1,
        Won = 0,
        Lost = 1,
    }
}
