using System.Collections;
using System.Collections.Generic;
namespace JALVEDOR.AI
{
	/// <summary>
	/// Runs the search as a coroutine so a long search is spread across frames instead of stalling
	/// one.
	/// </summary>
	public class AsyncAStar<NodeType> : AStar<NodeType>
	{
        #region Constructors

		/**	@brief	constructor from shared storage of known nodes and result.
		 *
		 *		Constructs astar object using the provided storage.
		 *	The environment can be set per-searchPath call. The neighboursMax is the
		 *	maximum neighbours that can be allocated per node.
		 */
		public AsyncAStar(
                          AStarStorage< NodeType > pStorage,
                          int pNeighboursMax = 8,
                          int pOpenListSize = 256
                          ) : base(pStorage, pNeighboursMax, pOpenListSize)
		{
            IsProcessing = false;
		}

        #endregion Constructors

        #region Accessors
		public SearchResult LastSearchResult
        {
            get;
			protected set;
        }

		public bool IsProcessing
        {
            get;
            protected set;
        }

        public int NodesExpandedInLastFrameSearch
        {
            get;
            protected set;
        }

        #endregion Accessors

        #region AStar SearchPath Interfaces

        // Synchronous version, disabled to avoid future mistakes
		public override SearchResult SearchPath(
            NodeType                    p_start,
            NodeType                    p_goal,
            AStarEnvironment<NodeType>  p_environment,
            int                         p_nodesMax
            )
		{
            // Always reports no path without searching; use the IEnumerator overload.
            return SearchResult.SR_PathNotFound;
		}

		/**	@brief	find an apparently optimal path from start to goal
		 *
		 *		Completely recomputes the graph using heuristics and the virtual 
		 *	environment.  Uses OpenList to store member waiting to be processed.
		 *	Expands at most pNodesMaxPerFrame nodes per frame and stores the
		 *	outcome in LastSearchResult once the search is over.
		 */
        public IEnumerator SearchPath(
            NodeType                    p_start,
            NodeType                    p_goal,
            AStarEnvironment<NodeType>  p_environment,
            int                         pNodesMaxPerFrame,  // Max node expanded per frame.
            int                         p_nodesMax
            )
		{
            ////////////////////////////////////////////////////////////////////////
            // prepare all the variables and collections necessary for the search
            ////////////////////////////////////////////////////////////////////////
            IsProcessing = true;
			// The open list, counters and caches are instance fields, so only one search per
			// instance may run at a time.
			openlist.Clear();			// insure we're working with empty open list
			NodeClosedNum   = 0;		// reset the closed counter
			NodeVisitedNum  = 0;		// reset the visited counter

			// define storage for this query
			storage.BeginNewQuery();

			// cache stuff from neighbour generations
			neighboursCache.Clear();
			costsCache.Clear();
			
			// create initial node.
			float heuristics = p_environment.HeuristicCost(p_start, p_goal);
			AStarNode nodeAStar = storage.AddAStarNode(p_start, null, 0, heuristics, heuristics, true);
			PushInOpenList(nodeAStar);

			BestNode = nodeAStar;

			////////////////////////////////////////////////////////////////////////
			// iterate until we're done with the operation
			////////////////////////////////////////////////////////////////////////
		
			StepState step_state = StepState.ST_Searching;
            // Counts expansions since the last yield.
            NodesExpandedInLastFrameSearch = 0;
			// p_nodesMax caps total expansions over all frames, not per frame.
			while (step_state == StepState.ST_Searching && NodeClosedNum < p_nodesMax) 
			{
				step_state = SearchStep(p_environment, p_goal, neighboursCache, costsCache);
                ++NodeClosedNum;
                ++NodesExpandedInLastFrameSearch;

                // Yields after pNodesMaxPerFrame steps, e.g. 50 per frame with a cap of 500 gives
                // 10 yields. A value of 0 or less yields after every step.
                if (NodesExpandedInLastFrameSearch >= pNodesMaxPerFrame)
                {
                    // Yield coroutine to the next frame
                    yield return null;
                    NodesExpandedInLastFrameSearch = 0;
                }
			}
			
			// the search is not complete, so we stopped by reaching the maximum
			// allowed number of visited nodes. Return 'partial path' if any.
			if (step_state == StepState. ST_Searching)
			{
				// Cap reached while still searching, so the best node so far stands in as a
				// partial path.
				LastSearchResult = SearchResult.SR_PartialPath;
			}                
			else if(step_state == StepState.ST_Found)
			{
				LastSearchResult = SearchResult.SR_PathFound;
			}
			else
			{
				LastSearchResult = SearchResult.SR_PathNotFound;
			}

            // LastSearchResult is meaningful only once IsProcessing is false; a coroutine stopped
            // early leaves it true.
            IsProcessing = false;
		}
        #endregion AStar SearchPath Interfaces

	}
}
