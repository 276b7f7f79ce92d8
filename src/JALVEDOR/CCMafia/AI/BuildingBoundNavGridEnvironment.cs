/*
 * Narrows A* neighbour expansion around one grid entity. On top of the base border and parent
 * filters, a ground unit standing on a walkable tile also loses moves into blocked tiles, moves
 * across non-walkable corners, and moves into the entity's non-walkable rectangle.
 */
using UnityEngine;
using JALVEDOR.Core;

namespace JALVEDOR.CCMafia.AI
{
    public class BuildingBoundNavGridEnvironment : NavGridEnvironment
    {
        public IGridEntity gridEntity;
               
        public BuildingBoundNavGridEnvironment(Grid pGrid, IGridEntity pGridEntity, NavGridEnvironment.Mode pEnvMode, float pUnitSpeed)
            : base(pGrid, pEnvMode, pUnitSpeed)
        {
            gridEntity = pGridEntity;
        }

        public float Range
        {
            get;
            private set;
        }

        /// <summary>
        /// The three extra filters run only for non-flying modes and only when the node itself is
        /// walkable. A unit on a non-walkable tile therefore keeps just the border and parent
        /// filtering.
        /// </summary>
        protected override ushort GetDirectionMask(Point2D pNode, Point2D pParent, Point2D pGoal)
        {
            ushort directionMask = NavGridEnvironmentUtil.FilterBorders(pNode, Grid.Size);

            if (EnvMode != Mode.Flying && Grid.IsTileWalkable(pNode))
            {
                directionMask &= NavGridEnvironmentUtil.FilterBlocked(pNode, this.Grid, directionMask);
                directionMask = NavGridEnvironmentUtil.FilterNonWalkableDiagonals(pNode, this.Grid, directionMask);
                // The rectangle is tested in entity-local coordinates: node (12,8) with the
                // entity's top-left at (10,6) is checked as (2,2).
                directionMask = NavGridEnvironmentUtil.FilterRectangle(pNode - gridEntity.TopLeftCoords, gridEntity.NonWalkableArea, directionMask);
            }

            directionMask &= NavGridEnvironmentUtil.FilterParentOrigin(pNode, pParent);

            return directionMask;
        }
    }
}
