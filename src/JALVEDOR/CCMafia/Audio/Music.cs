/*
 * Five music tracks with implicit values 0 to 4, Loading first and default.
 */
using JALVEDOR.CCMafia.Audio;

namespace JALVEDOR.CCMafia.Audio
{
    public enum Music
    {
        Loading,
        PlayerBase,
        Battle,
        BattleWin,
        BattleLoss
    }
}
