namespace JALVEDOR.CCMafia.Battle
{
	/// <summary>
	/// State ids the shared unit states change to, with the numbers of BattleState.GeneralState.
	/// Following a unit uses the moving-to-unit state; idle, with a target killed or a waypoint
	/// reached, is the unit's first state (Waiting: idle with nothing to do), which picks the
	/// next target.
	/// </summary>
	public static class BattleStateID
	{
		public const int FOLLOW_UNIT = 100;
		public const int ATTACKING_UNIT = 200;
		public const int DYING = 300;
		public const int DEAD = 400;
		public const int IDLE = 0;
	}
}
