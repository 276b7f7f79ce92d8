/*
 * Five gift box states numbered 0 to 4, with None as zero and default.
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum GiftBoxDataStatus
    {
        None = 0,
        Completely = 1,
        UnCompletely = 2,
        Claimed = 3,
        UnClaimed = 4
    }
}
