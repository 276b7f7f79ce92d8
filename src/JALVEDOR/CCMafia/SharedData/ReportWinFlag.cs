/*
 * Pairs a destroyed-building percentage with a star count, as produced by
 * BattleReportData.GetWinFlag.
 */
namespace JALVEDOR.CCMafia.SharedData
{
	public struct ReportWinFlag
	{
		public int DestroyBuildingPer;
		public int Star;
		public ReportWinFlag(int pDestroyBuildingPer, int pStar)
		{
			this.DestroyBuildingPer = pDestroyBuildingPer;
			this.Star = pStar;
		}
	}
}
