namespace JALVEDOR.CCMafia.Context
{
	/// <summary>
	/// Names of the scenes loaded to view another player's base.
	/// </summary>
	public static class LevelName
	{
		public const string PlayerViewHud = "PlayerViewHud";
		public const string PlayerViewBasePage = "PlayerViewBasePage";
	}
}
