namespace JALVEDOR.CCMafia.Commands
{
	/// <summary>
	/// Keys of the shared data containers in DataCenter; each equals the id its data class
	/// declares.
	/// </summary>
	public static class DataKeys
	{
		public const string PLAYER_DATA_KEY = "JALVEDOR.SharedData.PlayerData";
		public const string RANKING_DATA_KEY = "JALVEDOR.SharedData.RankingData";
		public const string BATTLE_REPORT_DATA_KEY = "JALVEDOR.SharedData.BattleReportData";
		public const string MISSION_SHARED_DATA = "JALVEDOR.SharedData.MissionSharedData.Data";
	}
}
