/*
 * Asset kinds with explicit, non-sequential values; casting a small ordinal such as 1 yields no
 * member.
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum LoadingAssetType
    {
        Building = 1867,
        Hero = 60123,
        Soldier = 60122
    }
}
