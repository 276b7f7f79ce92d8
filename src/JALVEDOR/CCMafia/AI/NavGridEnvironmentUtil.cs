/*
 * Computes 8-bit neighbour masks for grid pathfinding, with one bit per compass direction, and
 * expands a mask into neighbour tiles and move costs. Callers start from 255 or from FilterBorders
 * or FilterParentOrigin. They narrow the mask by passing each result as pCurrentMask to
 * FilterBlocked, FilterRectangle and FilterNonWalkableDiagonals, then hand it to GetNeighbours.
 * North is +y and east is +x throughout, and bit i of a mask corresponds to entry i of
 * arrDirections. Wall and walkability tests go through the Grid and the building entity found on a
 * tile.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JALVEDOR.AI;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.AI
{
	public static class NavGridEnvironmentUtil
	{
		#region Enums

		/// <summary>
		/// Bit flags in clockwise order from north, so bit 0 is N and bit 7 is NW; All sets all
		/// eight bits.
		/// </summary>
		public enum Direction
		{
			None = 0,
			N = 1,
			NE = 2,
			E = 4,
			SE = 8,
			S = 16,
			SW = 32,
			W = 64,
			NW = 128,

			All = 255
		}

		/// <summary>
		/// Sequential ids where each id minus one is the bit index of the matching Direction flag;
		/// None is 0 and COUNT sizes the per-direction tables.
		/// </summary>
		private enum DirectionID
		{
			None = 0,
			N,
			NE,
			E,
			SE,
			S,
			SW,
			W,
			NW,

			COUNT
		}

		#endregion

		#region Structures

		/// <summary>
		/// Pairs a neighbour offset with the direction bits to clear when that neighbour is
		/// blocked.
		/// </summary>
		private struct BlockedInfo
		{
			public Point2D deltaMovement;
			public UInt16 mask;

			public BlockedInfo(Point2D pDeltaMovement, UInt16 pMask)
			{
				deltaMovement = pDeltaMovement;
				mask = pMask;
			}
		}

		/// <summary>
		/// Names the two orthogonal tiles that flank one diagonal move, together with that
		/// diagonal's bit.
		/// </summary>
		private struct DiagonalsFilterHelper
		{
			public Point2D delta1;
			public Point2D delta2;
			public int mask;

			public DiagonalsFilterHelper(Point2D pDelta1, Point2D pDelta2, Direction pMask)
			{
				delta1 = pDelta1;
				delta2 = pDelta2;
				mask = (int)pMask;
			}
		}

		/// <summary>
		/// Offset for one direction and whether a move that way is charged the diagonal cost.
		/// </summary>
		private struct DirectionInfo
		{
			public Point2D deltaMovement;
			public bool isDiagonalCost;

			public DirectionInfo(Point2D pDeltaMovement, bool pIsDiagonalCost)
			{
				deltaMovement = pDeltaMovement;
				isDiagonalCost = pIsDiagonalCost;
			}
		}

		#endregion

		#region Constants

		/// <summary>
		/// Each border mask keeps every bit except the three directions pointing off that edge; the
		/// north mask clears NW, N and NE, leaving 124.
		/// </summary>
		private const UInt16 NORD_BORDER_MASK = (UInt16)(255) & ~(UInt16)(Direction.NW | Direction.N | Direction.NE);
		private const UInt16 EAST_BORDER_MASK = (UInt16)(255) & ~(UInt16)(Direction.NE | Direction.E | Direction.SE);
		private const UInt16 SUD_BORDER_MASK = (UInt16)(255) & ~(UInt16)(Direction.SW | Direction.S | Direction.SE);
		private const UInt16 WEST_BORDER_MASK = (UInt16)(255) & ~(UInt16)(Direction.NW | Direction.W | Direction.SW);

		/// <summary>
		/// Indexed as [dy + 1][dx + 1], so the first row is dy = -1 (south) and the last is dy = 1
		/// (north); delta (1, -1) reads row 0, column 2, which is SE.
		/// </summary>
		private static readonly DirectionID[][] DELTA_MOV_TO_DIR_ID = new DirectionID[][]
		{
			new DirectionID[]
			{
				DirectionID.SW,		DirectionID.S,		DirectionID.SE
			},

			new DirectionID[]
			{
				DirectionID.W,		DirectionID.None,	DirectionID.E
			},

			new DirectionID[]
			{
				DirectionID.NW,		DirectionID.N,		DirectionID.NE
			}
		};

		/// <summary>
		/// Indexed by the DirectionID of the parent as seen from the node; each entry clears the
		/// parent's direction and the two directions beside it, while None keeps all 255.
		/// </summary>
		private static readonly UInt16[] PARENT_POSITION_MASK = new UInt16[(int)DirectionID.COUNT]
		{
			255,						// None
			NORD_BORDER_MASK,			// N
			(UInt16)(255 & ~(int)(Direction.N | Direction.NE | Direction.E)),	// NE
			EAST_BORDER_MASK,			// E
			(UInt16)(255 & ~(int)(Direction.E | Direction.SE | Direction.S)),	// SE
			SUD_BORDER_MASK,			// S
			(UInt16)(255 & ~(int)(Direction.S | Direction.SW | Direction.W)),	// SW
			WEST_BORDER_MASK,			// W
			(UInt16)(255 & ~(int)(Direction.W | Direction.NW | Direction.N)),	// NW
		};

		/// <summary>
		/// The four orthogonal entries come first, and each clears its own direction plus both
		/// adjacent diagonals, so a blocked side also blocks cutting its corners; diagonal entries
		/// clear only their own bit. Because the filters test the mask before looking at a tile, a
		/// diagonal already cleared by an orthogonal entry is never queried.
		/// </summary>
		private static readonly BlockedInfo[] BLOCKED_DIRECTION_TO_MASK = new BlockedInfo[8]
		{
			new BlockedInfo(new Point2D(0, 1), (UInt16)(Direction.NW | Direction.N | Direction.NE)),
			new BlockedInfo(new Point2D(0, -1), (UInt16)(Direction.SW | Direction.S | Direction.SE)),
			new BlockedInfo(new Point2D(1, 0), (UInt16)(Direction.NE | Direction.E | Direction.SE)),
			new BlockedInfo(new Point2D(-1, 0), (UInt16)(Direction.NW | Direction.W | Direction.SW)),

			new BlockedInfo(new Point2D(1, 1), (UInt16)Direction.NE),
			new BlockedInfo(new Point2D(1, -1), (UInt16)Direction.SE),
			new BlockedInfo(new Point2D(-1, -1), (UInt16)Direction.SW),
			new BlockedInfo(new Point2D(-1, 1), (UInt16)Direction.NW)
		};

		/// <summary>
		/// A diagonal is kept only if both of its flanking orthogonal tiles are walkable; see
		/// FilterNonWalkableDiagonals.
		/// </summary>
		private static DiagonalsFilterHelper[] diagonalsFilterHelperArray = new DiagonalsFilterHelper[4]
		{
			new DiagonalsFilterHelper(new Point2D(0, 1), new Point2D(1, 0), Direction.NE),
			new DiagonalsFilterHelper(new Point2D(0, 1), new Point2D(-1, 0), Direction.NW),
			new DiagonalsFilterHelper(new Point2D(0, -1), new Point2D(1, 0), Direction.SE),
			new DiagonalsFilterHelper(new Point2D(0, -1), new Point2D(-1, 0), Direction.SW)
		};

		/// <summary>
		/// Order matches the Direction bits, so GetNeighbours uses the bit index directly as the
		/// array index.
		/// </summary>
		private static readonly DirectionInfo[] arrDirections = new DirectionInfo[8]
		{
			new DirectionInfo(new Point2D(0, 1), false),	// North
			new DirectionInfo(new Point2D(1, 1), true),		// - North East
			new DirectionInfo(new Point2D(1, 0), false),	// East
			new DirectionInfo(new Point2D(1, -1), true),	// - South East
			new DirectionInfo(new Point2D(0, -1), false),	// South
			new DirectionInfo(new Point2D(-1, -1), true),	// - South West
			new DirectionInfo(new Point2D(-1, 0), false),	// West
			new DirectionInfo(new Point2D(-1, 1), true),	// - North West
		};


		#endregion


		/// <summary>
		/// Starts with all eight bits and clears the directions that would leave the grid; on a 10
		/// by 10 grid, node (0, 0) loses its west and south sides and keeps N, NE and E, returning
		/// 7.
		/// </summary>
		public static UInt16 FilterBorders(Point2D pNode, Point2D pGridSize)
		{
			UInt16 mask = 255;

			if (pNode.x <= 0)
				mask &= WEST_BORDER_MASK;

			if (pNode.x >= pGridSize.x - 1)
				mask &= EAST_BORDER_MASK;

			if (pNode.y <= 0)
				mask &= SUD_BORDER_MASK;

			if (pNode.y >= pGridSize.y - 1)
				mask &= NORD_BORDER_MASK;

			return mask;
		}

		// NOTE: The return value is the same as the movement values defined by DirectionID
		private static DirectionID DeltaMovmentToDirectionID(Point2D pDeltaMovement)
		{
			// add 1 to remap from [-1, 1] to [0, 2]
			pDeltaMovement.x = Mathf.Clamp(pDeltaMovement.x, -1, 1);
			pDeltaMovement.y = Mathf.Clamp(pDeltaMovement.y, -1, 1);
			pDeltaMovement.x++;
			pDeltaMovement.y++;
			// Clamping before the shift keeps both indices in 0..2, so a longer offset maps to the
			// direction of its signs: (5, -3) clamps to (1, -1), shifts to row 0, column 2, and
			// yields SE.
			return DELTA_MOV_TO_DIR_ID[pDeltaMovement.y][pDeltaMovement.x];
		}

		#region Neighbour Filtering

		/** Returns true if both node are directly next to each other, false otherwise. */
		public static bool AreNeighbors(Point2D pNode1, Point2D pNode2)
		{
			Point2D nodeDifference = pNode1 - pNode2;

			// True when the tiles differ by at most one on each axis and are not the same tile, so
			// diagonal contact counts.
			bool areNeighbors = ((Math.Abs(nodeDifference.x) <= 1) && (Math.Abs(nodeDifference.y) <= 1) && (pNode1 != pNode2));

			return areNeighbors;
		}

		public static bool AreNonDiagonalNeighbors(Point2D pNode1, Point2D pNode2)
		{
			Point2D nodeDifference = pNode1 - pNode2;

			// One axis must differ by exactly one and the other by zero; the inequality test rules
			// out the identical tile.
			bool areNonDiagonalNeighbors = (((Math.Abs(nodeDifference.x) <= 1) && (nodeDifference.y == 0))
			                                || ((Math.Abs(nodeDifference.y) <= 1) && (nodeDifference.x == 0)))
				&& (pNode1 != pNode2);

			return areNonDiagonalNeighbors;
		}

		public static UInt16 GetNeighborsMask(Point2D pStart, Point2D pEnd)
		{
			Point2D deltaMovement = pEnd - pStart;
			// The DirectionID minus one is the bit index: an end one tile east gives E (3), and
			// the mask 1 << 2 = 4.
			UInt16 directionType = (UInt16)DeltaMovmentToDirectionID(deltaMovement);
			return (UInt16)(1 << (directionType - 1));
		}

		/** Filters the given node {@link TileGraph.Node node} neighbours removing the ones that are the node's parent */
		public static UInt16 FilterParentOrigin(Point2D pNode, Point2D pParent)
		{
			UInt16 newMask;

			Point2D deltaMovement = pParent - pNode;

			// A parent that is not adjacent filters nothing, and all 255 bits are returned.
			if (deltaMovement.x < -1 || deltaMovement.x > 1 || deltaMovement.y < -1 || deltaMovement.y > 1)
				return 255;

			// Example: a parent one tile north gives delta (0, 1), which is N, whose entry clears
			// NW, N and NE, leaving 124; a parent on the node itself maps to None and gives 255.
			newMask = PARENT_POSITION_MASK[(int)DeltaMovmentToDirectionID(deltaMovement)];

			return newMask;
		}

		/** Filters the given node {@link TileGraph.Node} neighbours that are not walkable */
		public static UInt16 FilterBlocked(Point2D pNode, Grid pGrid, UInt16 pCurrentMask = 255)
		{
			// Each check is skipped when none of its bits remain in the mask, so only tiles that
			// could still be reached are queried on the grid.
			for (int iDirection = 0; iDirection < 8; ++iDirection)
			{
				if ((pCurrentMask & BLOCKED_DIRECTION_TO_MASK[iDirection].mask) != 0)
				{
					Point2D nodeToCheck = pNode + BLOCKED_DIRECTION_TO_MASK[iDirection].deltaMovement;
					bool isWalkable = pGrid.IsTileWalkable(nodeToCheck);
					bool isWall = NavGridEnvironmentUtil.IsWall(nodeToCheck, pGrid);
					// A tile that fails IsTileWalkable but holds a wall building is not counted as
					// blocked, so wall neighbours stay in the mask.
					bool isBlocked = !isWalkable && !isWall;

					if (isBlocked)
						pCurrentMask &= (UInt16)(~BLOCKED_DIRECTION_TO_MASK[iDirection].mask);
				}
			}

			return pCurrentMask;
		}

		/// <summary>
		/// Same walk as FilterBlocked, but a neighbour counts as blocked when it lies inside pRect,
		/// whatever the grid says about it.
		/// </summary>
		public static UInt16 FilterRectangle(Point2D pNode, Rectangle pRect, UInt16 pCurrentMask = 255)
		{
			for (int iDirection = 0; iDirection < 8; ++iDirection)
			{
				if ((pCurrentMask & BLOCKED_DIRECTION_TO_MASK[iDirection].mask) != 0)
				{
					Point2D nodeToCheck = pNode + BLOCKED_DIRECTION_TO_MASK[iDirection].deltaMovement;

					if (pRect.Contains(nodeToCheck))
						pCurrentMask &= (UInt16)(~BLOCKED_DIRECTION_TO_MASK[iDirection].mask);
				}
			}

			return pCurrentMask;
		}

		/// <summary>
		/// Drops a diagonal when either orthogonal tile beside it fails IsTileWalkable. Unlike
		/// FilterBlocked, a wall there is not excepted, and the diagonal tile itself is not tested.
		/// </summary>
		public static UInt16 FilterNonWalkableDiagonals(Point2D pNode, Grid pGrid, UInt16 pCurrentMask = 255)
		{
			int currentMask = pCurrentMask;

			for (int iDiagonal = 0; iDiagonal < diagonalsFilterHelperArray.Length; iDiagonal++)
			{
				DiagonalsFilterHelper helper = diagonalsFilterHelperArray[iDiagonal];

				Point2D nodeToCheck1 = pNode + helper.delta1;
				Point2D nodeToCheck2 = pNode + helper.delta2;

				if (!pGrid.IsTileWalkable(nodeToCheck1) || !pGrid.IsTileWalkable(nodeToCheck2))
				{
					currentMask &= ~helper.mask;
				}
			}

			return (UInt16)currentMask;
		}

		/// <summary>
		/// Tries the eight surrounding tiles in arrDirections order and stops at the first walkable
		/// one; neither grid bounds nor masks are considered.
		/// </summary>
		public static bool HasValidNeighbor(Point2D pPoint, Grid pGrid)
		{
			bool vResult = false;

			for (int i = 0; i < arrDirections.Length; i++)
			{
				Point2D neighbour = pPoint + arrDirections[i].deltaMovement;

				if (pGrid.IsTileWalkable(neighbour))
				{
					vResult = true;
					break;
				}
			}

			return vResult;
		}

		/// <summary>
		/// Only the four orthogonal tiles are tried, in the order north, south, east, west.
		/// </summary>
		public static bool HasValidNonDiagonalNeighbor(Point2D pPoint, Grid pGrid)
		{
			if (pGrid.IsTileWalkable(pPoint + new Point2D(0, 1)))
				return true;
			if (pGrid.IsTileWalkable(pPoint + new Point2D(0, -1)))
				return true;
			if (pGrid.IsTileWalkable(pPoint + new Point2D(1, 0)))
				return true;
			if (pGrid.IsTileWalkable(pPoint + new Point2D(-1, 0)))
				return true;

			return false;
		}

		#endregion

		#region Neighbours Query

		/// <summary>
		/// Appends to both collections without clearing them, one tile and one cost per set bit in
		/// bit order, so the i-th cost added belongs to the i-th tile added. Diagonal directions
		/// take diagonalCost and the others take linearCost.
		/// </summary>
		public static void GetNeighbours(Point2D p_node, UInt16 pCurrentMask, TileCostInfo pCostInfo,
		                                 ICollection<Point2D> p_NeighboursOUT, ICollection<float> p_CostsOUT)
		{
			for (int iDirection = 0; iDirection < 8; ++iDirection)
			{
				if ((pCurrentMask & (1 << iDirection)) != 0)
				{
					p_NeighboursOUT.Add(p_node + arrDirections[iDirection].deltaMovement);
					p_CostsOUT.Add(arrDirections[iDirection].isDiagonalCost ? pCostInfo.diagonalCost : pCostInfo.linearCost);
				}
			}
		}

		/// <summary>
		/// A tile is a wall only when its entity is a BuildingEntity whose data ID equals the Wall
		/// building type; an empty tile or any other entity gives false.
		/// </summary>
		public static bool IsWall(Point2D pTile, Grid pGrid)
		{
			bool isWall = false;

			IGridEntity entityBelow = pGrid.GetEntityAtPosition(pTile);

			if (entityBelow != null)
			{
				BuildingEntity buildingEntityBelow = entityBelow as BuildingEntity;

				if (buildingEntityBelow != null && buildingEntityBelow.EntityData.ID == (int)BuildingDataBag.BuildingType.Wall)
				{
					isWall = true;
				}
			}

			return isWall;
		}

		public static bool IsIntactBattleWall(Point2D pTile, Grid pGrid)
		{
			IGridEntity entityAt = pGrid.GetEntityAtPosition(pTile);
			// The as cast yields null for an empty tile or a non-building entity, and that value
			// is passed on unchanged.
			BuildingEntity building = entityAt as BuildingEntity;
			bool isWall = BattleBuildingEntity.IsIntactBattleWall(building);
			return isWall;
		}


		#endregion
	}
}
