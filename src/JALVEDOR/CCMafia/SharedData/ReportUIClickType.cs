/*
 * Four report UI click actions numbered 0 to 3, with ShowButton as the default.
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum ReportUIClickType
    {
        ShowButton = 0,
        UnShowButton = 1,
        ViewBattleVideo = 2,
        ViewBattleResult = 3,
    }
}
