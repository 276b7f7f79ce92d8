namespace JALVEDOR.CCMafia.Config
{
	/// <summary>
	/// KindId of the achievements the gift box handles by id.
	/// </summary>
	public enum AchievementTaskId
	{
		OutAttackWin = 1,
		DefenseSuccessfullBoutAmount = 2,
		OutAttackWinRivalNo1 = 3
	}
}
