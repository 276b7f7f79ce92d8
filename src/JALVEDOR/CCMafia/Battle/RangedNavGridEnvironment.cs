using System;
using UnityEngine;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.Util;
using JALVEDOR.CCMafia.Buildings;

namespace JALVEDOR.CCMafia.Battle
{
    /// <summary>
    /// Navigation whose goal is any tile within attack range of the target, not the target tile
    /// itself.
    /// </summary>
    public class RangedNavGridEnvironment : NavGridEnvironment
    {
        public RangedNavGridEnvironment(Grid pGrid, Mode pEnvMode, float pUnitSpeed, float pRange, float pUnitDPS = 100f) 
            : base(pGrid, pEnvMode, pUnitSpeed, pUnitDPS)
        {
			Range = pRange;
        }
    
        public float Range
        {
            get; private set;
        }

        // ------------------------------------------------------------------------------
        // Parameter overrides

        //What is the condition to stop the search?
        public override bool GoalReached(Point2D pNode, Point2D pGoal)
        {
            // Compares squared distances to avoid a square root; with Range 3 this means squared
            // distance below 9, strict. Ground units must also stop on a walkable tile.
            return (pNode - pGoal).MagnitudeSquared < (Range * Range) &&
                   (EnvMode == Mode.Flying || Grid.IsTileWalkable(pNode));
        }

        //What are the valid directions to take for this node given the search goal and parent?
        protected override ushort GetDirectionMask(Point2D pNode, Point2D pParent, Point2D pGoal)
        {

            // We dissallow exploring borders
            UInt16 mask = NavGridEnvironmentUtil.FilterBorders(pNode, Grid.Size);

            if (EnvMode != Mode.Flying)
            {
                // We don't allow step on any blocked tile
                mask &= NavGridEnvironmentUtil.FilterBlocked(pNode, Grid, mask);
                // We don't allow diagonal jumps between walkable tiles
                mask = NavGridEnvironmentUtil.FilterNonWalkableDiagonals(pNode, Grid, mask);
            }
            // Orthogonal steps onto the goal are put back even when blocked, so a path can end
            // next to a building.
            if (NavGridEnvironmentUtil.AreNonDiagonalNeighbors(pNode, pGoal))
            {
                UInt16 alwaysAllowedMask = NavGridEnvironmentUtil.GetNeighborsMask(pNode, pGoal);
                mask |= alwaysAllowedMask;
            }

            // We don't allow to go back to the node we came from
            mask &= NavGridEnvironmentUtil.FilterParentOrigin(pNode, pParent);

            return mask;
        }

        public override bool IsValidGoal(Point2D pGoal)
        {
            return (Grid.IsTileWalkable(pGoal) || EnvMode == Mode.Flying);
        }

        public override bool IsValidStart(Point2D pStart)
        {
            // Flying units may start on any tile in the grid; every other unit needs a walkable
            // start tile.
            return (EnvMode == Mode.Flying && Grid.IsInsideGrid(pStart) || Grid.IsTileWalkable(pStart));
        }

    }


}
