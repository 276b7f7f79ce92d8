namespace JALVEDOR.CCMafia.Battle
{
	/// <summary>
	/// State ids of the soldiers, with the numbers of BattleState.AttackerState and DefenderState.
	/// </summary>
	public enum UnitStates
	{
		DEPLOYED_AS_ATTACKER = 0,
		WAITING_ORDERS = 0,
		MOVING_TO_BUIDLING = 1,
		MOVING_TO_UNIT = 100,
		ATTACKING_BUILDING = 102,
		ATTACKING_UNIT = 200,
		DYING = 300,
		DEAD = 400,
		IDLE = 500,
		COMA = 600
	}
}
