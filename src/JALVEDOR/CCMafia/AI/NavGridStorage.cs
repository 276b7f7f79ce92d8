/*
 * Keeps one preallocated A* node per grid tile in a row-major array and marks which nodes belong
 * to the current search with a query id, so starting a new search needs no clearing.
 */
using System;

using JALVEDOR.AI;

namespace JALVEDOR.CCMafia.AI
{
	public class NavGridStorage : AStarStorage<Point2D>
	{
		#region Fields

		private int gridWidth;
		private NavGridAStarNode[] nodeStorage;

		#endregion


		#region Properties

		/// <summary>
		/// Nodes stamped with an older id read as absent; every node starts stamped 0, which
		/// matches the initial id until BeginNewQuery is first called.
		/// </summary>
		private UInt32 CurrentQueryID { get; set; }

		#endregion


		#region Constructors

		public NavGridStorage(Point2D pGridSize)
		{
			CurrentQueryID = 0;

			this.gridWidth = pGridSize.x;
			this.nodeStorage = new NavGridAStarNode[pGridSize.x * pGridSize.y];

			for (int iRow = 0; iRow < pGridSize.y; iRow++)
			{
				for (int iElem = 0; iElem < pGridSize.x; iElem++)
				{
					int index = iRow * gridWidth + iElem;

					nodeStorage[index] = new NavGridAStarNode();
					nodeStorage[index].MapNode = new Point2D(iElem, iRow);
					nodeStorage[index].QueryId = CurrentQueryID;
				}
			}
		}

		#endregion


		#region Methods

		private int GetStorageIndex(Point2D pNode)
		{
			// Row-major index: with width 84, tile (2, 3) is 3 * 84 + 2 = 254; coordinates must
			// lie inside the grid, because nothing here is range-checked.
			return (pNode.y * gridWidth + pNode.x);
		}

		public void BeginNewQuery()
		{
			CurrentQueryID++;
		}

		public Point2D GetMapNode(AStarNode pAStarNode)
		{
			// Expects a node created by this storage; the as cast gives null for any other
			// AStarNode type.
			NavGridAStarNode navAStarNode = pAStarNode as NavGridAStarNode;
			return navAStarNode.MapNode;
		}

		public AStarNode GetAStarNode(Point2D pNode)
		{
			NavGridAStarNode astarNode = nodeStorage[GetStorageIndex(pNode)];

			// A node left over from an earlier query returns null, which reports the tile as not
			// yet visited in this one.
			AStarNode aStarReturn = (CurrentQueryID == astarNode.QueryId) ? astarNode : null;
			return aStarReturn;
		}

		public AStarNode AddAStarNode(Point2D pNode, AStarNode pParent, float pG, float pH, float pF, bool pOpen)
		{
			NavGridAStarNode astarNode = nodeStorage[GetStorageIndex(pNode)];

			astarNode.Parent = pParent;
			astarNode.G = pG;
			astarNode.H = pH;
			astarNode.F = pF;
			astarNode.Open = pOpen;

			// Stamping claims the node for the current query, so later GetAStarNode calls return
			// it.
			astarNode.QueryId = CurrentQueryID;

			return astarNode;
		}

		#endregion
	}
}
