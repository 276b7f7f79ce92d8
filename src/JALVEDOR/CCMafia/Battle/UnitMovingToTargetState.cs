using JALVEDOR.AI;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;

using JALVEDOR.StateMachine;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.Battle
{
    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
    public abstract class UnitMovingToTargetState : BattleState
    {
        // -----------------------------------------------------------------------------------------------------------------------
        private AStarList<Point2D> cachedPath;
        /// <summary>
        /// -1 means no job is pending. Only one job is kept at a time.
        /// </summary>
        private int lastPathFindingJobId;

        // -----------------------------------------------------------------------------------------------------------------------
        protected abstract void OnTargetReachedEventHandler();

        // -----------------------------------------------------------------------------------------------------------------------
        public UnitMovingToTargetState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
        {
            this.cachedPath = new AStarList<Point2D>();
            this.lastPathFindingJobId = -1;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnEnter()
        {
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnProcess()
        {
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnExit()
        {
            this.cachedPath.Clear();

            // The unit is stopped and the pending job cancelled, so a late result cannot move a
            // unit that has already left the state.
            Unit.Stop();
            CancelPathFindingJob();
        }

        // -----------------------------------------------------------------------------------------------------------------------
        protected virtual bool IsAffectedByWalls()
        {
            // Only ground units are affected by walls
            return Unit.MoveType == UnitType.Ground;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        protected virtual void CancelPathFindingJob()
        {
            if (this.lastPathFindingJobId >= 0)
            {
                PathFinderScheduler.CancelJob(this.lastPathFindingJobId);
                this.lastPathFindingJobId = -1;
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        protected virtual void SchedulePathToTarget(Point2D pTargetTile)
        {
            // Any pending job is cancelled first. This keeps at most one callback in flight per
            // state.
            CancelPathFindingJob();

            // Find the path in separate thread
            this.lastPathFindingJobId = PathFinderScheduler.SchedulePathFinding(Unit.CurrentPosition, pTargetTile, 
                Unit.NavEnvironment, PathfindingSchedulerCallback);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        protected virtual void RecalculatePathToTarget(Point2D pTargetTile)
        {
            Unit.Stop();

            SchedulePathToTarget(pTargetTile);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        protected virtual void PathfindingSchedulerCallback(PathFinderScheduler.ScheduledPathFindingResult pResult)
        {
            // Reset before anything else, because this job has finished and must not be cancelled
            // later.
            this.lastPathFindingJobId = -1;

            // Ensure PathFollower is valid and can be accessed - Instances could have 'died' 
            if (Machine == null ||
                Unit == null ||
                Unit.PathFollower == null)
            {
                return;
            }

            // Results that arrive during a state change are dropped, so a new state's path is not
            // overwritten.
            if (Machine.IsChangingState == false)
            {
                this.cachedPath = pResult.Path;

                // An empty path counts as reached. Subclasses decide what that means, such as
                // attacking or going idle.
                if (this.cachedPath.Count > 0)
                {
                    // Result might success when there is no path to destination but a partial path to closest tile found.
                    // Accept this partial path only if it is not the same tile as the starting point. (i.e. there is no path at all to dest point)
                    bool result = IsAcceptablePath(pResult.Result, this.cachedPath);

                    if (result)
                    {
                        // There is a partial path or a full path. Check for walls
                        if (IsAffectedByWalls())
                        {
                            // CheckForWall may clear cachedPath and switch target, so the
                            // assignment below can then set an empty path.
                            CheckForWall();
                        }

                        // Be affected by walls but there is a full path (without a wall) to destination. Go.
                        Unit.PathFollower.Path = this.cachedPath;
                    }
                }
                else
                {
                    // No path at all. Treat the target as reached
                    OnTargetReachedEventHandler();
                }
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private bool IsAcceptablePath(AStar<Point2D>.SearchResult result, AStarList<Point2D> path)
        {
            // A single-tile path at the unit's own position is only accepted when the search truly
            // found the path. Otherwise it means the target is unreachable.
            bool isExactPath = path.Count == 1 && path[0] == Unit.CurrentPosition;
            bool acceptable = isExactPath == false || result == AStar<Point2D>.SearchResult.SR_PathFound;

            return acceptable;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void CheckForWall()
        {
            int indexOfWall = IndexOfWall(this.cachedPath, Unit.NavEnvironment.Grid);
            // The path runs from the target back to the unit, so index 0 is the target's tile: a wall
            // that is the target itself does not divert the unit.
            if (indexOfWall > 0)
            {
                BattleBuildingEntity wallBuilding = Unit.NavEnvironment.Grid.GetEntityAtPosition(this.cachedPath[indexOfWall]) as BattleBuildingEntity;
                Point2D wallPosition = this.cachedPath[indexOfWall];
                // The path is cleared before the handoff so the unit does not walk through the
                // wall.
                this.cachedPath.Clear();

                // Focus on the wall until it destroys
                OnBuildingTargetSelected(wallBuilding, wallPosition);
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private int IndexOfWall(IList<Point2D> pPath, Grid pGrid)
        {
            int result = -1;
            // Scans from the end, the unit's tile, so the wall found is the first one on its way.
            for (int i = pPath.Count - 1; i >= 0; i--)
            {
                Point2D pathPoint = pPath[i];
                IGridEntity entity = pGrid.GetEntityAtPosition(pathPoint);
                if (entity != null)
                {
                    BattleBuildingEntity building = entity as BattleBuildingEntity;
                    if (building != null && building.EntityData.ID == (int)BuildingDataBag.BuildingType.Wall)
                    {
                        result = i;
                        break;
                    }
                }
            }

            return result; // -1 when there is no wall on the path
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private string GetPointListAsString(IList<Point2D> pPointList)
        {
            string result = string.Empty;
            foreach (Point2D point in pPointList)
            {
                result = result + " " + point;
            }

            return result;
        }

        // -----------------------------------------------------------------------------------------------------------------------
    }

    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
}
