/*
 * Supplies the grid world to a generic A* search: start and goal validity, neighbour generation
 * with per-tile move costs, an octile-distance heuristic and a goal test. Costs are time per tile,
 * the inverse of unit speed, and wall tiles cost more. In Attack mode a battle wall's cost grows
 * with the time needed to destroy it, capped by a battle setting. Flying mode ignores blocked
 * tiles, and Defence mode also accepts wall tiles as endpoints. Subclasses narrow movement by
 * overriding GetDirectionMask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.AI;
using JALVEDOR.Core;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.AI
{
    /// <summary>
    /// Step costs for one tile, all derived from a single linear cost. For linear 1, the diagonal
    /// is about 1.4142 and heuristicCoef about -0.5858, which is what is saved when two straight
    /// steps become one diagonal.
    /// </summary>
    public struct TileCostInfo
    {
        public float linearCost;
        public float diagonalCost;
        public float heuristicCoef;

        public TileCostInfo(float pLinearCost)
        {
            linearCost      = pLinearCost;
            diagonalCost    = pLinearCost * Mathf.Sqrt(2.0f);
            heuristicCoef   = (diagonalCost - linearCost * 2.0f);
        }
    }

    public class NavGridEnvironment : AStarEnvironment<Point2D>
    {
        public enum Mode
        {
            Defence,
            Attack,
            Flying,
            COUNT,
        }

        private enum TileType
        {
            Empty,
            Wall,
            COUNT,
        }

        readonly float invertedDamagePerSecond;
        readonly float moveSpeed;

        readonly TileCostInfo BASIC_TILE_COST;
        private BattleSettingsData battleSettingsData;

        /// <summary>
        /// The linear cost is 1 / unitSpeed, so speed 2 gives 0.5 per tile. Battle settings are
        /// read from the data center here, so they must be loaded before an environment is created.
        /// </summary>
        public NavGridEnvironment(Grid pGrid, Mode pEnvMode, float unitSpeed, float pUnitDPS = 100f)
        {
            this.Grid       = pGrid;
            this.EnvMode    = pEnvMode;
            this.moveSpeed  = unitSpeed;

            invertedDamagePerSecond = 1.0f / pUnitDPS;

            this.BASIC_TILE_COST = new TileCostInfo(1.0f / moveSpeed);

            DataContainer<BattleSettingsData> battleSettingsWrapper = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            this.battleSettingsData = battleSettingsWrapper.Data;
        }

        public Grid Grid { get; set; }
        public Mode EnvMode { get; set; }
        public float MoveSpeed { get { return moveSpeed; } }

        /// <summary>
        /// Walls cost 1.5 times a normal tile, except battle walls in Attack mode, which add half
        /// of min(health / DPS, WallCostCap). For health 500, DPS 100 and speed 2 this gives 0.5 +
        /// 0.5 * min(5, cap), which is 3.0 when the cap is at least 5.
        /// </summary>
        private TileCostInfo GetTileNavCost(Point2D pTile)
        {
            TileCostInfo navCost = BASIC_TILE_COST;

            BuildingEntity buildingEntity = this.Grid.GetEntityAtPosition(pTile) as BuildingEntity;
            if (buildingEntity != null && buildingEntity.IsWall())
            {
                float basicCost = BASIC_TILE_COST.linearCost;
                if (buildingEntity is BattleBuildingEntity && EnvMode == Mode.Attack)
                {
                    BattleBuildingEntity battleBuildingEntity = ((BattleBuildingEntity)buildingEntity);
                    float cost = battleBuildingEntity.CurrentHealth * invertedDamagePerSecond;
                    cost = Mathf.Min(cost, battleSettingsData.WallCostCap) * 0.5f;

                    basicCost += cost;
                }
                else
                {
                    basicCost *= 1.5f;
                }

                navCost = new TileCostInfo(basicCost);

            }

            
            

            return navCost;
        }

        /// <summary>
        /// Octile distance in time units. With dx 3, dy 1 and linear cost 0.5 it gives 0.5*4 -
        /// 0.2929*1 = 1.7071, the cost of two straight steps plus one diagonal.
        /// </summary>
        public float HeuristicCost(Point2D pNode, Point2D pGoal)
        {
            float deltaX            = Mathf.Abs(pNode.x - pGoal.x);
            float deltaY            = Mathf.Abs(pNode.y - pGoal.y);
            float heuristicCost     = (BASIC_TILE_COST.linearCost * (deltaX + deltaY)) + (BASIC_TILE_COST.heuristicCoef * Mathf.Min(deltaX, deltaY));

            return heuristicCost * 1.0001f;  // to get the shortest parth
        }

        public virtual bool GoalReached(Point2D pNode, Point2D pGoal)
        {
            return pNode == pGoal;
        }

        /// <summary>
        /// Both output collections are cleared first so callers can reuse them. A node outside the
        /// grid yields no neighbours; otherwise the allowed direction mask is passed on with the
        /// cost info of the node being expanded.
        /// </summary>
        public void GetNeighbours(Point2D pNode, Point2D pParent, Point2D pGoal, ICollection<Point2D> pNeighboursOUT, ICollection<float> pCostsOUT)
        {
            pNeighboursOUT.Clear();
            pCostsOUT.Clear();

            if (pNode.x < 0 || pNode.x >= Grid.Size.x || pNode.y < 0 || pNode.y >= Grid.Size.y)
            {
                return;
            }

            ushort directionMask = GetDirectionMask(pNode, pParent, pGoal);
            NavGridEnvironmentUtil.GetNeighbours(pNode, directionMask, GetTileNavCost(pNode), pNeighboursOUT, pCostsOUT);
            
        }

        /// <summary>
        /// Filters are combined with AND, so a direction survives only if every filter keeps it.
        /// Flying mode skips the blocked-tile filter.
        /// </summary>
        protected virtual ushort GetDirectionMask(Point2D pNode, Point2D pParent, Point2D pGoal)
        {
            ushort directionMask = NavGridEnvironmentUtil.FilterBorders(pNode, Grid.Size);
            directionMask &= NavGridEnvironmentUtil.FilterParentOrigin(pNode, pParent);

            if (this.EnvMode != Mode.Flying)
            {
                directionMask &= NavGridEnvironmentUtil.FilterBlocked(pNode, this.Grid, directionMask);
            }

            return directionMask;
        }

        public virtual bool IsValidGoal(Point2D pGoal)
        {
            return IsValidPoint(pGoal);
        }
        
        public virtual bool IsValidStart(Point2D pStart)
        {
            return IsValidPoint(pStart);
        }

        /// <summary>
        /// A point is usable if it is walkable, if it lies inside the grid in Flying mode, or if it
        /// is a wall tile in Defence mode.
        /// </summary>
        public virtual bool IsValidPoint(Point2D pPoint)
        {
            bool isWalkable = this.Grid.IsTileWalkable(pPoint) || (EnvMode == Mode.Flying && this.Grid.IsInsideGrid(pPoint));

            return isWalkable || (EnvMode == Mode.Defence && NavGridEnvironmentUtil.IsWall(pPoint, this.Grid));
        }

        public static string GetTileDebugInfo(Point2D pPoint, NavGridEnvironment pEnvironment)
        {
            bool walkable = pEnvironment.Grid.IsTileWalkable(pPoint);
            return pPoint.ToString() + (walkable ? "(walkable)" : "(non-walkable)");
        }
    }
}
