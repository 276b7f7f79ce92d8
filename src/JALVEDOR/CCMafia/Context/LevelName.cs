namespace JALVEDOR.CCMafia.Context
{
	/// <summary>
	/// Names of the scenes the contexts load.
	/// </summary>
	public static class LevelName
	{
		public const string PlayerViewHud = "PlayerViewHud";
		public const string PlayerViewBasePage = "PlayerViewBasePage";
	}
}
