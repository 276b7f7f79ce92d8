namespace JALVEDOR.CCMafia.Battle
{
	/// <summary>
	/// State ids of the heroes, with the numbers of BattleState.AttackerState.
	/// </summary>
	public enum SHStateId
	{
		Deployed = 0,
		MovingToBuilding = 1,
		MovingToUnit = 100,
		HittingBuilding = 102,
		HittingUnit = 200,
		Dying = 300,
		Dead = 400,
		Idle = 500,
		Coma = 600
	}
}
