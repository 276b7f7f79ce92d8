/*
 * One fight-club battle report, looked up by ReportId in FightClubData. Every field starts at its
 * default, and the strings start null.
 */
using System;

namespace JALVEDOR.CCMafia.SharedData
{
	public class RacingReportEntity
	{
		public uint ReportId;			// 报告ID
		public int Type;                // 战报类型
        public uint Time;				// 战报时间
		public int ReportDate;			// 战报时间
		public int RankChange;			// 排名变化
		public string Name;
		public string txtContent;	// 战报内容

		public RacingReportEntity()
		{
		}
	}
}
