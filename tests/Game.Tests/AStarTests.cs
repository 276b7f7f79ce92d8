/*
 * Checks the A* search on a small grid of tile costs. CostGrid answers the search's questions: the
 * remaining-distance estimate, whether the goal is reached, and which tiles can be entered at what
 * cost. Search runs AStar from the top-left tile (0,0) and copies the path it found into a list.
 * That list runs from the goal back to the start. One test shows the search prefers a cheaper
 * detour to a shorter, costlier row; the other caps the nodes searched to get a partial path, then
 * walls the goal off to get no path.
 */
using System.Collections.Generic;
using JALVEDOR.AI;
using JALVEDOR.CCMafia.AI;
using Xunit;

namespace Game.Tests
{
	public class AStarTests
	{
		/// <summary>A grid with a cost to enter each tile; 0 marks a blocked tile. Moves go in four directions.</summary>
		class CostGrid : AStarEnvironment<Point2D>
		{
			readonly int[,] costs;

			public CostGrid(int[,] pCosts)
			{
				costs = pCosts;
			}

			/// <summary>
			/// x is the column count and y the row count, because costs is indexed [row, column]; a
			/// 2-by-3 array gives Size (3, 2).
			/// </summary>
			public Point2D Size { get { return new Point2D(costs.GetLength(1), costs.GetLength(0)); } }

			public float HeuristicCost(Point2D pNode, Point2D pGoal)
			{
				// Manhattan distance. With four-way moves and every open tile costing at least 1,
				// it never exceeds the true remaining cost.
				return System.Math.Abs(pNode.x - pGoal.x) + System.Math.Abs(pNode.y - pGoal.y);
			}

			public bool GoalReached(Point2D pNode, Point2D pGoal)
			{
				return pNode == pGoal;
			}

			public void GetNeighbours(Point2D pNode, Point2D pParent, Point2D pGoal, ICollection<Point2D> pNeighboursOUT, ICollection<float> pCostsOUT)
			{
				// Clearing first means the outputs hold only this node's neighbours, with each
				// cost at the same position as its tile.
				pNeighboursOUT.Clear();
				pCostsOUT.Clear();
				foreach (Point2D step in new[] { new Point2D(1, 0), new Point2D(-1, 0), new Point2D(0, 1), new Point2D(0, -1) })
				{
					Point2D next = pNode + step;
					// Bounds are tested before the array is indexed; a cost of 0 leaves the tile
					// out, which makes it a wall.
					if (next.x >= 0 && next.y >= 0 && next.x < Size.x && next.y < Size.y && costs[next.y, next.x] > 0)
					{
						pNeighboursOUT.Add(next);
						pCostsOUT.Add(costs[next.y, next.x]);
					}
				}
			}
		}

		static List<Point2D> Search(CostGrid pGrid, Point2D pGoal, int pNodesMax, out AStar<Point2D>.SearchResult pResult)
		{
			// The storage is sized to the grid so every tile the search may visit fits in it.
			AStar<Point2D> aStar = new AStar<Point2D>(new NavGridStorage(pGrid.Size), 8, 256);
			pResult = aStar.SearchPath(new Point2D(0, 0), pGoal, pGrid, pNodesMax);
			AStarList<Point2D> path = new AStarList<Point2D>();
			aStar.GetPath(path);
			return new List<Point2D>(path);
		}

		[Fact]
		public void FindsTheCheapestPathNotTheShortest()
		{
			// The straight row crosses a tile of cost 9; the way round the row below costs 6.
			CostGrid grid = new CostGrid(new int[,] { { 1, 9, 1 }, { 1, 1, 1 } });
			AStar<Point2D>.SearchResult result;
			List<Point2D> path = Search(grid, new Point2D(2, 0), 100, out result);

			Assert.Equal(AStar<Point2D>.SearchResult.SR_PathFound, result);
			// The path avoids the cost-9 tile (1,0) and goes through the lower row, listed goal
			// first.
			Assert.Equal(new[] { new Point2D(2, 0), new Point2D(2, 1), new Point2D(1, 1), new Point2D(0, 1), new Point2D(0, 0) }, path);
		}

		[Fact]
		public void ReportsAPartialPathWhenCutShortAndNoneWhenTheGoalIsWalledOff()
		{
			CostGrid open = new CostGrid(new int[,] { { 1, 1, 1, 1, 1 } });
			AStar<Point2D>.SearchResult result;
			// The cap of 2 stops the search before it reaches (4,0); the partial path still runs
			// from the best tile reached, (2,0), back to the start.
			List<Point2D> path = Search(open, new Point2D(4, 0), 2, out result);
			Assert.Equal(AStar<Point2D>.SearchResult.SR_PartialPath, result);
			Assert.Equal(new[] { new Point2D(2, 0), new Point2D(1, 0), new Point2D(0, 0) }, path);

			// The 0 in column 2 cuts the only row, so (3,0) cannot be reached at any node budget.
			CostGrid walled = new CostGrid(new int[,] { { 1, 1, 0, 1 } });
			Search(walled, new Point2D(3, 0), 100, out result);
			Assert.Equal(AStar<Point2D>.SearchResult.SR_PathNotFound, result);
		}
	}
}
