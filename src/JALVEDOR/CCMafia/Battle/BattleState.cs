/*
 * Base class for the per-unit battle states held in an integer-keyed state machine. It stores the
 * controller, unit and machine given at construction and exposes them to subclasses. It also
 * declares the enter, process and exit hooks and provides helpers that switch an attacker to a
 * moving state and pass it its target. The nested enums supply the integer keys, and states are
 * registered and fetched by casting these values to int.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.StateMachine;
using JALVEDOR.CCMafia.Buildings;

namespace JALVEDOR.CCMafia.Battle
{
    public abstract class BattleState : IDebugState, global::JALVEDOR.StateMachine.IState
    {
        #region Enums
        /// <summary>
        /// Keys for attacker states. Values repeat across the three enums, for example 0, 100, 200,
        /// 300, 400, 500 and 600, so a cast value reaches the same slot of a given machine
        /// whichever enum it came from.
        /// </summary>
        public enum AttackerState
        {
            //major states
            Deployed                = 0,
            MovingToBuilding        = 1,
            MovingToUnit            = 100,
            MovingToWaypoint        = 101,
            AttackingBuilding       = 102,
            AttackingUnit           = 200,
            Dying                   = 300,
            Dead                    = 400,
            Idle                    = 500,
            Coma                    = 600
        }

        public enum DefenderState
        {
            /// <summary>
            /// Occurs when the unit is defending a base and has no attackers near it.
            /// </summary>
            WaitingOrders           = 0,
            MovingToUnit            = 100,
            AttackingUnit           = 200,
            Dying                   = 300,
            Dead                    = 400,
            Idle                    = 500,
            Coma                    = 600
        }

        public enum GeneralState
        {
            /// <summary>
            /// Occurs when the unit is idle and has nothing to do.
            /// </summary>
            Waiting                 = 0,
            MovingToUnit            = 100,
            AttackingUnit           = 200,
            Dying                   = 300,
            Dead                    = 400,
            Idle                    = 500,
            Coma                    = 600
        }
        #endregion Enums

        #region constructor
        public BattleState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, global::JALVEDOR.StateMachine.StateMachine<int> pMachine)
        {
            Controller      = pController;
            Unit          = pMobileUnit;
            
            Machine           = pMachine;
        }
        #endregion constructor

        #region properties
        /// <summary>
        /// These three are set only by the constructor, so a state stays bound to one unit,
        /// controller and machine.
        /// </summary>
        protected AbstractBattleMobileUnit Unit { get; private set; }

        protected BattleController Controller { get; private set; }

        protected global::JALVEDOR.StateMachine.StateMachine<int> Machine { get; private set; }
        #endregion

        #region StateMachine
        public abstract void OnEnter();
        public abstract void OnProcess();
        public abstract void OnExit();

        
        #endregion

        #region public methods
        /// <summary>
        /// No-op by default; UnitHittingBuildingState overrides it to remove the hit subscription
        /// it adds in its constructor.
        /// </summary>
        public virtual void Dispose()
        {
        }
        #endregion
        
        /// <summary>
        /// With no aimed tile the flag is false and the default Point2D is never read; the moving
        /// state then picks its own tile on the building's closest side.
        /// </summary>
        protected void OnBuildingTargetSelected(BattleBuildingEntity pBuilding)
        {
            OnBuildingTargetSelected(pBuilding, default(Point2D), false);
        }

        protected void OnBuildingTargetSelected(BattleBuildingEntity pBuilding, Point2D pAimedTile)
        {
            OnBuildingTargetSelected(pBuilding, pAimedTile, true);
        }

        /// <summary>
        /// Requests MovingToBuilding, then fetches that state by the same key and initialises it
        /// with the target. The state registered under that key must be a UnitMovingToBuildingState
        /// or derive from it, because any other type makes the cast null.
        /// </summary>
        private void OnBuildingTargetSelected(BattleBuildingEntity pBuilding, Point2D pAimedTile, bool pUseAimedTile)
        {
            Machine.ChangeToState((int)AttackerState.MovingToBuilding);
            UnitMovingToBuildingState newState = Machine.GetState((int)AttackerState.MovingToBuilding) as UnitMovingToBuildingState;

            if (pUseAimedTile)
            {
                newState.Initialize(pBuilding, pAimedTile);
            }
            else
            {
                newState.Initialize(pBuilding);
            }
        }

        /// <summary>
        /// Same pattern for a unit target; the MovingToUnit slot must hold a UnitMovingToUnitState.
        /// </summary>
        protected void OnMobileUnitTargetSelected(AbstractBattleMobileUnit pUnit)
        {
            Machine.ChangeToState((int)AttackerState.MovingToUnit);
            UnitMovingToUnitState newState = Machine.GetState((int)AttackerState.MovingToUnit) as UnitMovingToUnitState;
            newState.Initialize(pUnit);
        }

        /// <summary>
        /// Same pattern for a waypoint; the MovingToWaypoint slot must hold a
        /// UnitMovingToWaypointState.
        /// </summary>
        protected void OnWaypointTargetSelected(Point2D pWaypoint)
        {
            Machine.ChangeToState((int)AttackerState.MovingToWaypoint);
            UnitMovingToWaypointState newState = Machine.GetState((int)AttackerState.MovingToWaypoint) as UnitMovingToWaypointState;
            newState.Initialize(pWaypoint);
        }


        #region debug
        public virtual void FillDebugStateData(StateDebugData pDebugData)
        {
        }
        #endregion
    }
}
