namespace JALVEDOR.AI
{
	/// <summary>
	/// A* search over any node type. The environment gives costs and neighbours, the storage keeps
	/// the search data of each node. After a search, GetPath gives the path to the goal, or to the
	/// node that came closest to it.
	/// </summary>
	public class AStar<NodeType>
	{
		#region Enums

		public enum SearchResult
		{
			SR_PathFound,
			/// <summary>
			/// The node limit was reached first; GetPath gives the path to the closest node.
			/// </summary>
			SR_PartialPath,
			SR_PathNotFound
		}

		#endregion


		#region Fields

		protected AStarStorage<NodeType> storage;

		/// <summary>
		/// Kept sorted by F from highest to lowest, so the next node to expand is the last one.
		/// </summary>
		protected AStarList<AStarNode> openlist;

		protected AStarList<NodeType> neighboursCache;
		protected AStarList<float> costsCache;

		#endregion


		#region Constructors

		/// <summary>
		/// pNeighboursMax and pOpenListSize are the starting capacities of the neighbour and open
		/// lists.
		/// </summary>
		public AStar(AStarStorage<NodeType> pStorage, int pNeighboursMax, int pOpenListSize)
		{
			storage = pStorage;

			openlist = new AStarList<AStarNode>();
			openlist.Reserve(pOpenListSize);

			neighboursCache = new AStarList<NodeType>();
			neighboursCache.Reserve(pNeighboursMax);
			costsCache = new AStarList<float>();
			costsCache.Reserve(pNeighboursMax);
		}

		#endregion


		#region Properties

		/// <summary>
		/// The goal once found; otherwise the visited node with the lowest estimate to the goal.
		/// </summary>
		public AStarNode BestNode { get; protected set; }

		/// <summary>
		/// Nodes expanded in the last search.
		/// </summary>
		public int NodeClosedNum { get; protected set; }

		/// <summary>
		/// Nodes reached for the first time in the last search, the start not counted.
		/// </summary>
		public int NodeVisitedNum { get; protected set; }

		#endregion


		#region Methods

		/// <summary>
		/// Searches from pStart to pGoal, expanding at most pNodesMax nodes.
		/// </summary>
		public virtual SearchResult SearchPath(NodeType pStart, NodeType pGoal, AStarEnvironment<NodeType> pEnvironment, int pNodesMax)
		{
			openlist.Clear();
			NodeClosedNum = 0;
			NodeVisitedNum = 0;

			storage.BeginNewQuery();
			neighboursCache.Clear();
			costsCache.Clear();

			float heuristics = pEnvironment.HeuristicCost(pStart, pGoal);
			AStarNode startNode = storage.AddAStarNode(pStart, null, 0, heuristics, heuristics, true);
			PushInOpenList(startNode);
			BestNode = startNode;

			StepState stepState = StepState.ST_Searching;
			while (stepState == StepState.ST_Searching && NodeClosedNum < pNodesMax)
			{
				stepState = SearchStep(pEnvironment, pGoal, neighboursCache, costsCache);
				++NodeClosedNum;
			}

			if (stepState == StepState.ST_Found)
			{
				return SearchResult.SR_PathFound;
			}
			return stepState == StepState.ST_Searching ? SearchResult.SR_PartialPath : SearchResult.SR_PathNotFound;
		}

		/// <summary>
		/// Adds the path of the last search to pOutput, from its end back to the start: the last
		/// entry is the start.
		/// </summary>
		public void GetPath(AStarList<NodeType> pOutput)
		{
			for (AStarNode node = BestNode; node != null; node = node.Parent)
			{
				pOutput.Add(storage.GetMapNode(node));
			}
		}

		/// <summary>
		/// Expands the open node with the lowest F: stops if it is the goal, else opens or improves
		/// its neighbours.
		/// </summary>
		protected StepState SearchStep(AStarEnvironment<NodeType> pEnvironment, NodeType pGoal, AStarList<NodeType> pNeighbours, AStarList<float> pCosts)
		{
			if (openlist.Count == 0)
			{
				return StepState.ST_NotFound;
			}

			AStarNode node = openlist.Pop();
			node.Open = false;

			NodeType mapNode = storage.GetMapNode(node);
			if (pEnvironment.GoalReached(mapNode, pGoal))
			{
				BestNode = node;
				return StepState.ST_Found;
			}

			// The start has no parent and passes itself.
			NodeType parentMapNode = (node.Parent != null) ? storage.GetMapNode(node.Parent) : mapNode;
			pEnvironment.GetNeighbours(mapNode, parentMapNode, pGoal, pNeighbours, pCosts);

			for (int i = 0; i < pNeighbours.Count; i++)
			{
				NodeType neighbour = pNeighbours[i];
				float g = node.G + pCosts[i];
				AStarNode known = storage.GetAStarNode(neighbour);

				if (known == null)
				{
					float h = pEnvironment.HeuristicCost(neighbour, pGoal);
					AStarNode added = storage.AddAStarNode(neighbour, node, g, h, g + h, true);
					PushInOpenList(added);
					++NodeVisitedNum;

					if (h < BestNode.H)
					{
						BestNode = added;
					}
				}
				else if (g < known.G)
				{
					if (known.Open)
					{
						openlist.Remove(known);
					}
					known.Parent = node;
					known.G = g;
					known.F = g + known.H;
					known.Open = true;
					PushInOpenList(known);
				}
			}

			return StepState.ST_Searching;
		}

		/// <summary>
		/// Inserts pNode in F order; among equal F the newest is expanded first.
		/// </summary>
		protected void PushInOpenList(AStarNode pNode)
		{
			int low = 0;
			int high = openlist.Count;
			while (low < high)
			{
				int middle = (low + high) >> 1;
				if (openlist[middle].F < pNode.F)
				{
					high = middle;
				}
				else
				{
					low = middle + 1;
				}
			}
			openlist.Insert(low, pNode);
		}

		#endregion
	}
}
