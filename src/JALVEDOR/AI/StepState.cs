namespace JALVEDOR.AI
{
	/// <summary>
	/// Outcome of one A* search step.
	/// </summary>
	public enum StepState
	{
		ST_Searching,
		ST_Found,
		/// <summary>
		/// The open list ran empty without reaching the goal.
		/// </summary>
		ST_NotFound
	}
}
