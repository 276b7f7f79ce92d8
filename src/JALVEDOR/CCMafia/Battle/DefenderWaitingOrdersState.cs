/*
 * State for a unit bound to a defensive building while it waits. It alternates between standing
 * for 2.5 s and walking to a random walkable tile of that building. It leaves for FOLLOW_UNIT when
 * the building reports an attacker in sight or when the unit was hit (if retaliation is enabled),
 * and for DYING once the unit is dead. The hit handler stays subscribed from construction until
 * Dispose, while the building-sight and path-end handlers are added in OnEnter and removed in
 * OnExit. Hits are only recorded in OnBeingHit; OnProcess acts on them on the next update and then
 * clears them.
 */
using JALVEDOR.AI;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.StateMachine;
using JALVEDOR.StateMachine;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
    public class DefenderWaitingOrdersState : BattleState
    {
        // -----------------------------------------------------------------------------------------------------------------------
        private enum InternalState
        {
            Idling,
            Walking
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private const float IDLE_DURATION = 2.5f;

        /// <summary>
        /// Last attacker list reported by the building. It is used only for debug output.
        /// </summary>
        private ICollection<AbstractBattleMobileUnit> debugEnemySoldiers;
        private float idlingStartTimestamp;
        /// <summary>
        /// Idling means waiting for the timer; Walking means waiting for the path follower's
        /// target-reached event.
        /// </summary>
        private InternalState internalState;
        /// <summary>
        /// Written by the hit event and consumed and reset by each OnProcess, so only a hit since
        /// the previous update can trigger retaliation.
        /// </summary>
        private AbstractBattleMobileUnit attackerSinceLastUpdate;
        private SharedData.BattleSettingsData battleSettingsData;

        // -----------------------------------------------------------------------------------------------------------------------
        public DefenderWaitingOrdersState(BattleDefensiveBuildingEntity pBuildingBase, BattleController pController, AbstractBattleMobileUnit pMobileUnit,
            StateMachine<int> pMachine) : base(pController, pMobileUnit, pMachine)
        {
            this.BaseBuilding = pBuildingBase;
            // Stays subscribed across enters and exits until Dispose. OnEnter discards anything
            // recorded while the state was inactive.
            Unit.entityWasHitEvent += OnBeingHit;

            // A separate nav environment built from the unit's grid, mode and speed.
            // MoveToRandomTileInBuildingArea uses it for the random-walk searches.
            DefensiveNavEnvironment = new NavGridEnvironment(pMobileUnit.NavEnvironment.Grid, pMobileUnit.NavEnvironment.EnvMode, pMobileUnit.NavEnvironment.MoveSpeed, 100f);

            DC.DataContainer<SharedData.BattleSettingsData> battleSettingsContainer = DC.DataCenter.Instance.GetData<SharedData.BattleSettingsData>(SharedData.BattleSettingsData.BATTLE_SETTINGS);
            this.battleSettingsData = battleSettingsContainer.Data;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public BattleDefensiveBuildingEntity BaseBuilding { get; private set; }
        public NavGridEnvironment DefensiveNavEnvironment { get; private set; }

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
            // Only regular damage counts. An attacker that is not a mobile unit yields null and is
            // ignored.
            if (pDamage.IsRegularDamage())
            {
                this.attackerSinceLastUpdate = pDamage.AttackerEntity as AbstractBattleMobileUnit;
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnEnter()
        {
            // Drops hits recorded while other states were active.
            this.attackerSinceLastUpdate = null;

            // A unit that is already dead goes straight to DYING without subscribing. OnExit's
            // removals are then no-ops, as removing an absent delegate is in C#.
            if (!Unit.IsAlive)
            {
                OnUnitDead();
            }
            else
            {
                this.BaseBuilding.AttackersOnSightChanged += this.AttackerOnSightChangedEventHandler;

                // Clear path and stop
                Unit.PathFollower.Stop();

                // Listen to unit finished its random walking
                Unit.PathFollower.OnTargetReached += this.OnUnitRandomWalkFinished;

                // Start idle stand for a while
                this.internalState = InternalState.Idling;
                // float.MinValue makes the first idle check pass at once, so the first walk starts
                // on the first update instead of after 2.5 s.
                this.idlingStartTimestamp = float.MinValue;
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnProcess()
        {
            // Death is checked first, then retaliation, then the idle timer. While Walking, only
            // the first two checks matter.
            if (!Unit.IsAlive)
            {
                OnUnitDead();
            }
            else if (this.attackerSinceLastUpdate != null && this.battleSettingsData.DoUnitsRetaliate)
            {
                OnTargetFound(this.attackerSinceLastUpdate);
            }
            else if (this.internalState == InternalState.Idling)
            {
                // Keep idling until the time passes
                float currentTimestamp = UnityEngine.Time.realtimeSinceStartup;
                // realtimeSinceStartup is not affected by Unity's time scale. For example, idling
                // that started at 10.0 ends on the first update after 12.5.
                if (currentTimestamp - this.idlingStartTimestamp > IDLE_DURATION)
                {
                    MoveToRandomTileInBuildingArea();
                }
            }

            // Cleared every update, whichever branch ran.
            this.attackerSinceLastUpdate = null;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnExit()
        {
            // Must mirror OnEnter's subscriptions so a state that is not active reacts to neither
            // event.
            this.BaseBuilding.AttackersOnSightChanged -= this.AttackerOnSightChangedEventHandler;

            Unit.PathFollower.OnTargetReached -= this.OnUnitRandomWalkFinished;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void AttackerOnSightChangedEventHandler(ICollection<AbstractBattleMobileUnit> pAttackers)
        {
            // Kept only for FillDebugStateData.
            this.debugEnemySoldiers = pAttackers;

            // A null result leaves the state as it is. A non-null one switches state directly from
            // inside this event handler, outside OnProcess.
            AbstractBattleMobileUnit closestUnit = BattleUtils.GetClosestUnit(pAttackers, Unit.CurrentPosition, Unit.AttackTargetType, -1f);

            // Only change state if there is a soldier in range
            if (closestUnit != null)
            {
                OnTargetFound(closestUnit);
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnUnitRandomWalkFinished()
        {
            // Restarts the 2.5 s idle period after every walk, successful or not.
            this.idlingStartTimestamp = UnityEngine.Time.realtimeSinceStartup;
            this.internalState = InternalState.Idling;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void MoveToRandomTileInBuildingArea()
        {
            // Find random tile
            Point2D randomWalkingTile = GridUtil.GetRandomBuildingWalkableTile(this.BaseBuilding);

            // Clear path
            Unit.PathFollower.Stop();

            // Try to find path to that point
            bool walkableLocation = false;
            // If the tile is not walkable or no path is found, the walk is treated as finished at
            // once, so the next try comes after another 2.5 s.
            if (Unit.PathFollower.Grid.IsTileWalkable(randomWalkingTile))
            {
                // FindPath must succeed before GetPath reads the result back from the manager into
                // the path follower.
                AStar<Point2D>.SearchResult searchResult = NavGridPathfinderManager.Instance.FindPath(Unit.PathFollower.CurrentTile, randomWalkingTile, this.DefensiveNavEnvironment);
                if (searchResult == AStar<Point2D>.SearchResult.SR_PathFound)
                {
                    this.internalState = InternalState.Walking;
                    Unit.PathFollower.Path = NavGridPathfinderManager.Instance.GetPath(0f, randomWalkingTile, Unit.PathFollower.Grid);
                    walkableLocation = true;
                }
            }

            // If there is no path available end
            if (walkableLocation == false)
            {
                // Handle Failure
                this.internalState = InternalState.Walking; // Force it to call the callback and to go back to idling
                // Failure is handled like a finished walk: internalState goes back to Idling and
                // the idle timer restarts from now.
                OnUnitRandomWalkFinished();
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnUnitDead()
        {
            Machine.ChangeToState(BattleStateID.DYING);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnTargetFound(AbstractBattleMobileUnit pTargetUnit)
        {
            // The target is handed to the follow state through Initialize after the change has
            // been requested.
            Machine.ChangeToState(BattleStateID.FOLLOW_UNIT);

            UnitMovingToUnitState followState = Machine.GetState(BattleStateID.FOLLOW_UNIT) as UnitMovingToUnitState;
            followState.Initialize(pTargetUnit);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void FillDebugStateData(StateDebugData pDebugData)
        {
            // Lists the base building, the number of attackers last reported, and each attacker
            // numbered from 1.
            pDebugData.AddData("Base", this.BaseBuilding.EntityData.Name + "_" + this.BaseBuilding.IndexId);

            int enemiesCount = this.debugEnemySoldiers != null ? this.debugEnemySoldiers.Count : 0; 
            pDebugData.AddData("Attackers", enemiesCount.ToString());
            if (this.debugEnemySoldiers != null)
            {
                int counter = 1;
                foreach (AbstractBattleMobileUnit soldier in this.debugEnemySoldiers)
                {
                    pDebugData.AddData("  " + counter, soldier.DebugName + "_" + soldier.DebugId);
                    counter++;
                }
            }
        }
        // -----------------------------------------------------------------------------------------------------------------------
    }
}
