namespace JALVEDOR.AI
{
	/// <summary>
	/// The search data of one map node: its costs, its parent on the best path found so far, and
	/// whether it waits on the open list.
	/// </summary>
	public class AStarNode
	{
		/// <summary>
		/// The step this node was reached from; null for the start.
		/// </summary>
		public AStarNode Parent { get; set; }

		/// <summary>
		/// Cost from the start to this node.
		/// </summary>
		public float G { get; set; }

		/// <summary>
		/// Estimated cost from this node to the goal.
		/// </summary>
		public float H { get; set; }

		/// <summary>
		/// G plus H, the open list's order.
		/// </summary>
		public float F { get; set; }

		public bool Open { get; set; }
	}
}
