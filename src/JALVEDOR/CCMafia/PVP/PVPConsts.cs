/*
 * Fixed timings, in seconds, for the PVP preparation phase and the whole battle.
 */
namespace JALVEDOR.CCMafia.PVP
{
    public class PVPConsts
    {
        public const int PVP_PREPARATION_DURATION               = 30;   // seconds
        public const int PVP_BATTLE_TOTAL_DURATION              = 240;  // seconds
    }
}
