namespace JALVEDOR.CCMafia.Battle
{
	/// <summary>
	/// State ids shared by every kind of unit, as registered on the unit's state machine.
	/// </summary>
	public enum BattleStateType
	{
		STATE_DEAD = (int)BattleState.GeneralState.Dead
	}
}
