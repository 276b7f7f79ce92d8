/*
 * Walks an attacker to a building it has been told to attack and switches it to AttackingBuilding
 * on arrival. Initialize sets the building and, optionally, a fixed tile to aim at; otherwise
 * entry picks a random tile on the side of the building nearest the unit. Entry either attacks at
 * once, when that tile is already in range, or starts a path through the base class; the path
 * follower's target-reached event then completes the move. While moving, death sends the unit to
 * Dying and a destroyed building sends it back to Deployed.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.StateMachine;

namespace JALVEDOR.CCMafia.Battle
{
    public class UnitMovingToBuildingState : UnitMovingToTargetState
    {
        #region atributes
        public BattleBuildingEntity     BuildingTarget { get; protected set; }
        protected Point2D               aimedTile;
        /// <summary>
        /// When false, the aimed tile is recomputed on every call to RecalculatePathToBuilding;
        /// each Initialize overload resets it.
        /// </summary>
        private bool                   aimedTileProvided = false;
        #endregion
        
        public UnitMovingToBuildingState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, global::JALVEDOR.StateMachine.StateMachine<int> pMachine) 
            : base(pController, pMobileUnit, pMachine)
        {
        }

        #region init
        public void Initialize(BattleBuildingEntity pTarget)
        {
            BuildingTarget = pTarget;
            aimedTileProvided = false;
        }
        public void Initialize(BattleBuildingEntity pTarget, Point2D pAimedTile)
        {
            BuildingTarget    = pTarget;
            aimedTile       = pAimedTile;

            aimedTileProvided = true;
        }
        #endregion

        #region StateMachine

        public override void OnEnter()
        {
            // Subscribed on each entry and removed in OnExit, so handlers do not accumulate across
            // visits.
            Unit.PathFollower.OnTargetReached += OnTargetReachedEventHandler;

            RecalculatePathToBuilding(BuildingTarget);
        }

        public override void OnProcess()
        {
            if (!Unit.IsAlive)
            {
                OnUnitDead();
            }
            else if (BuildingTarget.IsDestroyed)
            {
                OnTargetDestroyed();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            Unit.PathFollower.OnTargetReached -= OnTargetReachedEventHandler;
        }
        #endregion

        #region events
        /// <summary>
        /// Hands both the building and the aimed tile to the hitting state, which uses the tile as
        /// its attack position.
        /// </summary>
        protected override void OnTargetReachedEventHandler()
        {
            if (Machine.IsChangingState == false)
            {
                Machine.ChangeToState((int)AttackerState.AttackingBuilding);
                UnitHittingBuildingState newState = Machine.GetState((int)AttackerState.AttackingBuilding) as UnitHittingBuildingState;
                newState.Initialize(BuildingTarget, aimedTile);
            }
        }

        protected void OnUnitDead()
        {
            Machine.ChangeToState((int)AttackerState.Dying);
        }

        protected void OnTargetDestroyed()
        {
            Machine.ChangeToState((int)AttackerState.Deployed);

        }

        #endregion

        protected void RecalculatePathToBuilding(BattleBuildingEntity pBuilding)
        {
            // parent method not used, we need to use a special algoritm, wall or tower, we know our destiny here
            Rectangle futureSpace = pBuilding.NonWalkableArea;
            // NonWalkableArea is relative to the building, so its corner is shifted by the
            // building's top-left coordinates to get map coordinates. Example: an area corner of
            // (1, 1) on a building at (20, 30) becomes (21, 31).
            futureSpace.TopLeft = futureSpace.TopLeft + pBuilding.TopLeftCoords;

            if (!aimedTileProvided)
            {
                aimedTile = BattleUtils.GetRandomTargetOnClosestSide(Unit.CurrentPosition, futureSpace);
            }

            // if the army is already close enough to target instead of our destiny, we will just hit from here instead of spending cpu in finding a path
            if (BattleUtils.IsInRange(Unit, aimedTile))
            {
                // Arriving without a path still goes through the normal arrival handler, so the
                // same transition is used either way.
                OnTargetReachedEventHandler();
            }
            else
            {
                RecalculatePathToTarget(aimedTile);
            }
        }

        /// <summary>
        /// Stops current movement before scheduling a new path to the given tile.
        /// </summary>
        protected void RecalculatePathToBuilding(Point2D pAimedTile)
        {
            Unit.Stop();

            SchedulePathToTarget(pAimedTile);
        }

        #region debug

        public override void FillDebugStateData(StateDebugData pDebugData)
        {
            pDebugData.AddData("Name", BuildingTarget.EntityData.Name);
            pDebugData.AddData("Target Health", BuildingTarget.CurrentHealth.ToString());
            pDebugData.AddData("Aiming tile ", aimedTile.ToString());
        }
        #endregion

        /// <summary>
        /// Each point is prefixed with a space, so an empty list gives an empty string and two
        /// points give a leading space before each.
        /// </summary>
        protected string GetPointListAsString(IList<Point2D> pPointList) 
        {
            string pointString = string.Empty;

            foreach(Point2D point in pPointList)
            {
                pointString += " " + point;
            }

            return pointString;
        }
    }
}
