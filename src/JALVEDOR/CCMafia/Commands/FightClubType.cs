namespace JALVEDOR.CCMafia.Commands
{
	/// <summary>
	/// Types of the arena reward tables in RacingRewardDataBag, which are indexed by type from 0.
	/// </summary>
	public static class FightClubType
	{
		/// <summary>
		/// The reward sent by mail for an arena ranking.
		/// </summary>
		public const int Mail = 0;
	}
}
