/*
 * Page requests for ranking lists; Current is -1 and First is the default.
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum RankingDataPageType
    {
        Current = -1,
        First = 0,
        Previous = 1,
        Next = 2,
        Last = 3
    }
}
