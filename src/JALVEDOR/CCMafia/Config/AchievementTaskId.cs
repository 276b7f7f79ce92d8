namespace JALVEDOR.CCMafia.Config
{
	/// <summary>
	/// KindId of the achievements the gift box handles by id, apart from the cash rewards' ids
	/// (ItemProductId), as the gift box keys both kinds of row by id.
	/// </summary>
	public enum AchievementTaskId
	{
		OutAttackWin = 101,
		DefenseSuccessfullBoutAmount = 102,
		OutAttackWinRivalNo1 = 103
	}
}
