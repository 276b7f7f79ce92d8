/*
 * Chases a mobile target unit using the base class's scheduled pathfinding. Each update does one
 * of the following: a dead unit goes to DYING and a dead target to IDLE. A target within range
 * stops the unit and switches it to ATTACKING_UNIT. A regular hit since the last update (with
 * retaliation on and no earlier switch) retargets the attacker once and re-evaluates. Otherwise
 * the path is recomputed at most once per second, and only when the target has moved and is near
 * or has moved far. The path follower's target-reached event either re-paths or starts the attack.
 * The hit handler lives until Dispose; the path-end handler lives from OnEnter to OnExit.
 */
using UnityEngine;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.StateMachine;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.Battle
{
    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
    public class UnitMovingToUnitState : UnitMovingToTargetState
    {
        // -----------------------------------------------------------------------------------------------------------------------
        private const float PATH_RECALCULATION_INTERVAL = 1f;

        // -----------------------------------------------------------------------------------------------------------------------
        private Point2D lastKnownTargetPosition;
        /// <summary>
        /// Time of the last path request; it throttles recalculation to once per
        /// PATH_RECALCULATION_INTERVAL.
        /// </summary>
        private float lastPositionTimestamp;
        /// <summary>
        /// Written by the hit event, then consumed and reset by each OnProcess.
        /// </summary>
        private AbstractBattleMobileUnit attackerSinceLastUpdate;
        /// <summary>
        /// After one switch to an attacker, further attackers are ignored until the next OnEnter.
        /// </summary>
        private bool lockedOnTarget;

        private SharedData.BattleSettingsData battleSettingsData;

        // -----------------------------------------------------------------------------------------------------------------------
        public UnitMovingToUnitState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
        {
            // Stays subscribed across enters and exits until Dispose.
            Unit.entityWasHitEvent += OnBeingHit;

            DC.DataContainer<SharedData.BattleSettingsData> battleSettingsContainer = DC.DataCenter.
                Instance.GetData<SharedData.BattleSettingsData>(SharedData.BattleSettingsData.BATTLE_SETTINGS);
            this.battleSettingsData = battleSettingsContainer.Data;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public AbstractBattleMobileUnit TargetUnit { get; private set; }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void Dispose()
        {
            // Stop receiving events
            Unit.entityWasHitEvent -= OnBeingHit;

            base.Dispose();
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnBeingHit(Damage pDamage)
        {
            // Only regular damage from a mobile unit is recorded.
            if (pDamage.IsRegularDamage())
            {
                this.attackerSinceLastUpdate = pDamage.AttackerEntity as AbstractBattleMobileUnit;
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public void Initialize(AbstractBattleMobileUnit pTarget)
        {
            // Must be called before OnEnter, which starts a path to this unit's position at once.
            TargetUnit = pTarget;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnEnter()
        {
            this.attackerSinceLastUpdate = null;
            // Each entry resets retaliation, so one switch to an attacker is allowed per entry.
            this.lockedOnTarget = false;

            // Removed in OnExit after the base OnExit has run.
            Unit.PathFollower.OnTargetReached += OnTargetReachedEventHandler;

            RecalculatePathToMobileUnit();
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnProcess()
        {
            if (!Unit.IsAlive)
            {
                OnUnitDead();
            }
            else if (!TargetUnit.IsAlive)
            {
                OnTargetDestroyed();
            }
            else if (IsTargetInRange())
            {
                // Stops movement before requesting the attack state.
                Unit.PathFollower.Stop();
                PrepareToAttackTarget();
            }
            else if (this.attackerSinceLastUpdate != null && !this.lockedOnTarget && this.battleSettingsData.DoUnitsRetaliate)
            {
                // The recursion is one level deep: lockedOnTarget is now true, so the nested call
                // cannot take this branch again. It re-runs the death and range checks against the
                // new target.
                TargetUnit = this.attackerSinceLastUpdate;
                this.attackerSinceLastUpdate = null;
                this.lockedOnTarget = true;
                OnProcess();
            }
            else
            {
                // A target that is far away and has moved little triggers no re-path; the current
                // path is kept.
                if (CheckDistanceToTarget())
                {
                    float currentTimestamp = UnityEngine.Time.realtimeSinceStartup;
                    if (currentTimestamp - this.lastPositionTimestamp > PATH_RECALCULATION_INTERVAL)
                    {
                        this.lastPositionTimestamp = currentTimestamp;

                        // Find path only if targets position did change and we are close enough from target to re-calculate.
                        // If distance is still far away from target, we can leave the enemy move and recalculate when we need to
                        if (TargetUnit.CurrentPosition != this.lastKnownTargetPosition)
                        {
                            // Re-paths only if the target has left the tile recorded at the last
                            // request.
                            RecalculatePathToMobileUnit();
                        }
                    }
                }
            }

            // Cleared on every update, so a hit counts only on the update right after it.
            this.attackerSinceLastUpdate = null;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private bool CheckDistanceToTarget()
        {
            Point2D distanceToTargeCurrentPosition = TargetUnit.CurrentPosition - Unit.CurrentPosition;
            float distanceToTargetCurrentPositionSqr = distanceToTargeCurrentPosition.MagnitudeSquared;

            // With Range 3 the squared range is 9, so "near" means a squared distance under 45,
            // about 6.7 tiles. "Moved far" means the target moved more than 6 tiles (squared 36)
            // since the last path request.
            float allowedRangeSqr = this.Unit.Range * this.Unit.Range;

            Point2D distanceMoved = this.lastKnownTargetPosition - TargetUnit.CurrentPosition;
            float distanceMovedSqr = distanceMoved.MagnitudeSquared;

            // Check if enemy is within 5 times the squared attack range, or moved more than 6 units from its last known position
            return (distanceToTargetCurrentPositionSqr < allowedRangeSqr * 5 ||
                distanceMovedSqr > 6 * 6);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private bool IsTargetInRange()
        {
            Point2D distanceToTargeCurrentPosition = TargetUnit.CurrentPosition - Unit.CurrentPosition;
            float distanceToTargetCurrentPositionSqr = distanceToTargeCurrentPosition.MagnitudeSquared;

            float allowedRangeSqr = this.Unit.Range * this.Unit.Range;

            // The comparison is strict: with Range 3, a target exactly 3 tiles straight away gives
            // 9 < 9, which is false, so the chase goes on.
            return distanceToTargetCurrentPositionSqr < allowedRangeSqr;
        }

        /// <summary>
        /// True only when this tile holds a wall building that IsIntactBattleWall also accepts.
        /// </summary>
        private bool IsCurrentPositionOnWall()
        {
            bool result = false;
            IGridEntity entityAtThisTile = Unit.PathFollower.Grid.GetEntityAtPosition(Unit.CurrentPosition);
            BuildingEntity building = entityAtThisTile as BuildingEntity;
            if (building != null && building.IsWall())
            {
                result = BattleBuildingEntity.IsIntactBattleWall(building);
            }
            return result;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void PrintIfKeyPressed(KeyCode pKey, string pMessage)
        {
            // Logs only while the given key is held down.
            if (Input.GetKey(pKey))
                Debug.Log(pMessage);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnExit()
        {
            // The base OnExit clears the cached path, stops the unit and cancels any pending path
            // job before the event is removed.
            base.OnExit();
            Unit.PathFollower.OnTargetReached -= OnTargetReachedEventHandler;

            TargetUnit = null;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        protected override void OnTargetReachedEventHandler()
        {
            // Uses BattleUtils.IsInRange, not the squared-range test that OnProcess uses.
            bool inRange = BattleUtils.IsInRange(Unit, TargetUnit);
            if (inRange == false)
            {
                // The base class also calls this handler when a search returns an empty path,
                // which leads straight back into a new path request.
                RecalculatePathToMobileUnit();
            }
            else
            {
                PrepareToAttackTarget();
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void PrepareToAttackTarget()
        {
            // Prevents a second change request while one is already in progress, for example when
            // this is reached from a path callback.
            if (Machine.IsChangingState == false)
            {
                Machine.ChangeToState(BattleStateID.ATTACKING_UNIT);
                UnitHittingUnitState hittingState = Machine.GetState(BattleStateID.ATTACKING_UNIT) as UnitHittingUnitState;
                hittingState.Initialize(TargetUnit);
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        protected override void PathfindingSchedulerCallback(PathFinderScheduler.ScheduledPathFindingResult pResult)
        {
            // Only forwards to the base handling.
            base.PathfindingSchedulerCallback(pResult);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnUnitDead()
        {
            Machine.ChangeToState(BattleStateID.DYING);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnTargetDestroyed()
        {
            // A dead target sends the unit back to IDLE.
            Machine.ChangeToState(BattleStateID.IDLE);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        int times = 0;
        private void RecalculatePathToMobileUnit()
        {
            // Records the target's tile so that CheckDistanceToTarget and OnProcess can measure
            // how far it has moved since.
            this.lastKnownTargetPosition = TargetUnit.CurrentPosition;
            this.lastPositionTimestamp = UnityEngine.Time.realtimeSinceStartup;

            times++;
            // A depth of 3 or more only happens when requests nest, and then only logs a message.
            if (times >= 3)
            {
                Debug.Log("Stack Overflow in progress. Unit " + Unit.DebugName + " at " + Unit.CurrentPosition + 
                    " is trying to go to unit " + TargetUnit.DebugName + " at position " + this.lastKnownTargetPosition );
            }

            RecalculatePathToTarget(this.lastKnownTargetPosition);
            times--;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private string GetBuildingDebugStringAtPosition(Point2D pPosition)
        {
            string result = "unknown location";

            // Returns the building's name, or "unknown location" when the tile holds no battle
            // building.
            BattleBuildingEntity building = Unit.NavEnvironment.Grid.GetEntityAtPosition(pPosition) as BattleBuildingEntity;
            if (building != null)
            {
                result = building.EntityData.Name;
            }

            return result;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private string GetPointListAsString(IList<Point2D> pPointList)
        {
            // Each point is added after a space, so a non-empty result starts with a space.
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
