/*
 * Holds one lazily created A* engine over a NavGridStorage and turns its last search into a path
 * trimmed at a range from a target. Init must run before FindPath, GetPath or AStarEngine are
 * used, because the constructor creates only the path cache. GetPath reuses and returns the same
 * list on every call.
 */
using System;

using JALVEDOR.AI;

namespace JALVEDOR.CCMafia.AI
{
	public class NavGridPathfinderManager
	{
		#region Singleton

		private static NavGridPathfinderManager instance;

		#endregion


		#region Fields

		private AStarList<Point2D> pathCache;

		private NavGridStorage aStarStorage;
		private AStar<Point2D> aStarEngine;

		#endregion


		#region Properties

		public static NavGridPathfinderManager Instance
		{
			get
			{
				if (instance == null)
					instance = new NavGridPathfinderManager();

				return instance;
			}
		}
		
		public AStar<Point2D> AStarEngine { get { return aStarEngine; } }

		#endregion


		#region Constructors

		private NavGridPathfinderManager()
		{
			pathCache = new AStarList<Point2D>();
			pathCache.Reserve(512);
		}

		#endregion


		#region Methods

		public void Init(Point2D pGridSize)
		{
			aStarStorage = new NavGridStorage(pGridSize);
			aStarEngine = new AStar<Point2D>(aStarStorage, 8, 256);
		}

		public AStar<Point2D>.SearchResult FindPath(Point2D pStart, Point2D pGoal, AStarEnvironment<Point2D> pEnvironment)
		{
			AStar<Point2D>.SearchResult searchResult = aStarEngine.SearchPath(pStart, pGoal, pEnvironment, 1024);

			return searchResult;
		}

		/// <summary>
		/// Scans from the last entry down to the highest index whose tile is strictly closer than
		/// pRange to pTarget and is not an intact battle wall, then drops entries 0 up to that
		/// index minus one. Example: with five entries and index 3 as the highest match, indices 3
		/// and 4 are kept. No match, or a match at index 0, leaves the list unchanged.
		/// </summary>
		public static void GetRangeBasedPath(AStarList<Point2D> pOutput, Single pRange, Point2D pTarget, Grid pGrid)
		{
			if (pOutput.Count <= 0)
				return;

			// Squaring once lets the loop compare against MagnitudeSquared without a square root;
			// a range of 3 compares against 9.
			pRange *= pRange;   // Use Squared Magnitude

			int i = pOutput.Count - 1;

			// Process only backward iteration: this makes harmless the removal operation
			for (; i >= 0; i--)
			{
				Point2D currentPoint = pOutput[i];
				Point2D dir = (pTarget - currentPoint);

				float squaredMagnitude = dir.MagnitudeSquared;
				bool isWall = NavGridEnvironmentUtil.IsIntactBattleWall(currentPoint, pGrid);

				if (squaredMagnitude < pRange && !isWall)
					break;
			}

			// Only perform this operation if we have actually gathered some valid nodes (the order is so messed up)
			if (i > 0)
			{
				pOutput.Reverse();

				// Remove invalid nodes
				int outputCount = pOutput.Count;

				// Runs i times; after the first Reverse the last i entries are the original first
				// i, and the second Reverse restores the kept entries to their original order.
				for (int j = outputCount - 1; j >= outputCount - i; j--)
				{
					pOutput.RemoveAt(pOutput.Count - 1);
				}

				pOutput.Reverse();
			}
		}

		public AStarList<Point2D> GetPath(Single pRange, Point2D pTarget, Grid pGrid)
		{
			pathCache.Clear();

			// Reads the engine's last search, so FindPath must have run first; the returned list
			// is overwritten by the next call.
			aStarEngine.GetPath(pathCache);

			GetRangeBasedPath(pathCache, pRange, pTarget, pGrid);

			return pathCache;
		}

		#endregion
	}
}
