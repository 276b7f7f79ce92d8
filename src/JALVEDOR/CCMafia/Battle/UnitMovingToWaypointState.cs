/*
 * Moves the unit to a fixed grid point given by Initialize, using the base class's scheduled
 * pathfinding. It returns to IDLE when the path follower reports arrival, and also when the base
 * class gets an empty path and treats the target as reached. Initialize must run before OnEnter,
 * because OnEnter requests the path straight away.
 */
using JALVEDOR.StateMachine;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
    public class UnitMovingToWaypointState : UnitMovingToTargetState
    {
        // -----------------------------------------------------------------------------------------------------------------------
        private Point2D WaypointPosition;

        // -----------------------------------------------------------------------------------------------------------------------
        public UnitMovingToWaypointState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
        {
        }

        // -----------------------------------------------------------------------------------------------------------------------
        protected override void OnTargetReachedEventHandler()
        {
            // Waypoint reached, go back to idle
            Machine.ChangeToState(BattleStateID.IDLE);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public void Initialize(Point2D pWaypointPosition)
        {
            // Read only by OnEnter, so a new waypoint takes effect on the next entry.
            this.WaypointPosition = pWaypointPosition;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnEnter()
        {
            // Removed in OnExit. The base OnExit only stops the unit and the job.
            Unit.PathFollower.OnTargetReached += OnTargetReachedEventHandler;

            // Stops the unit and schedules a new path, cancelling any job still pending.
            RecalculatePathToTarget(WaypointPosition);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnExit()
        {
            // The handler is removed first so no arrival event can reach it while the base OnExit
            // stops the unit and cancels the job.
            Unit.PathFollower.OnTargetReached -= OnTargetReachedEventHandler;
            base.OnExit();
        }

        // -----------------------------------------------------------------------------------------------------------------------
    }

    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
}
