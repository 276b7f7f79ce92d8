/*
 * Picks the first target for an attacking hero as soon as it is deployed, then hands control to a
 * moving state, to Idle or to Dying. On entry, a living hero first looks for the nearest defending
 * unit or defensive building within the configured priority range. If nothing qualifies, it falls
 * back to the nearest defender building or unit at any distance. The chosen entity goes to the
 * base class helpers, which switch the shared state machine to MovingToBuilding or MovingToUnit
 * and initialise that state. Distances here are squared, so they are compared with each other and
 * the configured range is squared before it is used as a limit.
 */
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.StateMachine;

namespace JALVEDOR.CCMafia.Battle
{
    public class AttackingHeroDeployedState : BattleState
    {
        private enum TargetLevel
        {
            Favorite,
            RangeTarget,
            Any,

            Invalid
        }

        /// <summary>
        /// Shared battle settings loaded once per state instance; target selection here reads only
        /// HeroPriorityTargetRange from it.
        /// </summary>
        private BattleSettingsData settingsData;
        private BattleHeroMobileUnit heroUnit;

        /// <summary>
        /// Reported by the debug output; the constructor sets it to Favorite.
        /// </summary>
        private TargetLevel targetLevel;

        public AttackingHeroDeployedState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, global::JALVEDOR.StateMachine.StateMachine<int> pMachine) 
            : base(pController, pMobileUnit, pMachine)
        {
            heroUnit              = pMobileUnit as BattleHeroMobileUnit;

            targetLevel           = TargetLevel.Favorite;

            // Read from the global data center under the BATTLE_SETTINGS key when the state is
            // built, not on each entry.
            settingsData = global::JALVEDOR.DC.DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS).Data;
        }

        public override void OnEnter()
        {
            // A dead hero never selects a target and goes straight to Dying. For a living hero,
            // every outcome of SelectTarget requests a state change, so the transition is decided
            // entirely in OnEnter.
            if (Unit.IsAlive)
                SelectTarget();
            else
            {
                OnUnitDead();
                return;
            }
        }

        /// <summary>
        /// Empty because OnEnter has already requested a transition for every outcome.
        /// </summary>
        public override void OnProcess()
        {
        }

        public override void OnExit()
        {
        }

        
        #region Target Selection

        /// <summary>
        /// Runs in two passes: a nearby-threat check limited by HeroPriorityTargetRange, then the
        /// closest target at any range. The result is dispatched by its runtime type, and buildings
        /// are checked first. An entity that is neither a BattleBuildingEntity nor an
        /// AbstractBattleMobileUnit counts as no target and sends the hero to Idle. The returned
        /// flag is true only when a moving state was chosen.
        /// </summary>
        private bool SelectTarget()
        {
            IAttackableEntity target = CheckAttackerEntitiesInRange(settingsData.HeroPriorityTargetRange);
            bool             success = false;


            // Nothing was close enough, so take the nearest defender building or unit regardless
            // of distance.
            if (target == null)
            {
                float buildingDistance = 0;
                target = GetClosestTarget(out buildingDistance);
            }

            if (target != null)
            {
                // ok, we have a unit, but which type?
                BattleBuildingEntity buildingTarget = target as BattleBuildingEntity;
                if (buildingTarget != null)
                {
                    OnBuildingTargetSelected(buildingTarget);
                    success = true;
                }
                if (success == false)
                {
                    AbstractBattleMobileUnit unitTarget = target as AbstractBattleMobileUnit;
                    if (unitTarget != null)
                    {
                        OnMobileUnitTargetSelected(unitTarget);
                        success = true;
                    }
                }

                if (success == false)
                {
                    OnTargetNotFound();
                }
            }
            else
            {
                OnTargetNotFound();
            }
            
            return success;
        }

        /// <summary>
        /// Compares the nearest defending unit (soldier or hero, through the Any priority) with the
        /// nearest defensive building and keeps the closer one. On a tie the unit stays, because
        /// the test is strict. The winner is then dropped if its squared distance exceeds the
        /// squared range. Example: a range of 5 gives a limit of 25, so a building at 16 beats a
        /// unit at 20 and is accepted, while a lone unit at 30 yields null.
        /// </summary>
        private IAttackableEntity CheckAttackerEntitiesInRange(float pRange)
        {
            IAttackableEntity result = null;

            float distance = float.MaxValue;
            result = CheckUnitTargets(AttackPriority.Any, out distance);

            float buildingDistance = float.MaxValue;
            IAttackableEntity building = CheckBuildingTargets(AttackPriority.DefenceBuilding, out buildingDistance);

            if (buildingDistance < distance)
            {
                result = building;
                distance = buildingDistance;
            }

            // Also covers the case where neither lookup found anything, leaving the caller to fall
            // back to the unlimited search.
            if (result == null || distance > pRange * pRange)
            {
                distance = float.MaxValue;
                result = null;
            }

            return result;
        }

        private IAttackableEntity CheckTargetByPriority(AttackPriority pPriority)
        {
            IAttackableEntity result       = null;

            float distance = float.MaxValue;
            AbstractBattleMobileUnit unit = CheckUnitTargets(pPriority, out distance);
            if (unit != null)
            {
                result = unit;
            }  

            if(pPriority == AttackPriority.Any || pPriority == AttackPriority.AnyBuilding || pPriority == AttackPriority.DefenceBuilding)
            {
                float defensiveBuildingSquaredDistance = float.MaxValue;
                BattleBuildingEntity defensiveBuilding = CheckBuildingTargets(AttackPriority.DefenceBuilding, out defensiveBuildingSquaredDistance);

                if (defensiveBuildingSquaredDistance < distance)
                {
                    result = defensiveBuilding;
                }
            }

            if (result == null)
            {
                BattleBuildingEntity building = CheckBuildingTargets(pPriority, out distance);
                if (building != null)
                {
                    result = building;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a priority onto a BuildingManager lookup. Any and AnyBuilding share the general
        /// defender-building lookup. Unit priorities match no case and return null with the
        /// distance left at float.MaxValue, so they lose every distance comparison.
        /// </summary>
        private BattleBuildingEntity CheckBuildingTargets(AttackPriority pPriority, out float pDistanceToUnitSquared)
        {
            BattleBuildingEntity result = null;

            pDistanceToUnitSquared = float.MaxValue;

            switch (pPriority)
            {
                case AttackPriority.DefenceBuilding:
                    result = Controller.BuildingManager.GetClosestDefensiveBuilding(Unit.CurrentPosition, out pDistanceToUnitSquared);
                    break;
                case AttackPriority.ResourceBuilding:
                    result = Controller.BuildingManager.GetClosestResourcesBuilding(Unit.CurrentPosition, out pDistanceToUnitSquared);
                    break;
                case AttackPriority.Any:
                case AttackPriority.AnyBuilding:
                    {
                        result = Controller.BuildingManager.GetClosestDefenderBuilding(Unit.CurrentPosition, out pDistanceToUnitSquared);
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps a priority onto a MobileUnitManager lookup. The air and ground cases search only
        /// when the hero's AttackTargetType allows that kind of unit; otherwise they return null at
        /// float.MaxValue. Any combines soldiers and heroes through GetClosestUnit, and building
        /// priorities return null.
        /// </summary>
        private AbstractBattleMobileUnit CheckUnitTargets(AttackPriority pPriority, out float pDistanceToUnitSquared)
        {
            AbstractBattleMobileUnit result = null;

            pDistanceToUnitSquared = float.MaxValue;

            switch (pPriority)
            {
                case AttackPriority.AirUnit:
                    if (Unit.AttackTargetType == UnitType.Air || Unit.AttackTargetType == UnitType.Any)
                    {
                        result = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, UnitType.Air, out pDistanceToUnitSquared);
                    }
                    break;
                case AttackPriority.GroundSoldier:
                    if (Unit.AttackTargetType == UnitType.Ground || Unit.AttackTargetType == UnitType.Any)
                    {
                        result = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, UnitType.Ground, out pDistanceToUnitSquared);
                    }
                    break;
                case AttackPriority.Hero:
                    result = Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out pDistanceToUnitSquared);
                    break;
                case AttackPriority.Any:
                    result = GetClosestUnit(out pDistanceToUnitSquared);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Finds the closest target of any kind at any range. The nearest defender building is the
        /// default, and a unit replaces it only when it is non-null and strictly closer. Example: a
        /// building at squared distance 16 and a unit at 9 gives the unit; both at 16 gives the
        /// building. Despite its name, wallDistance holds whichever winner's squared distance is
        /// written to the out value.
        /// </summary>
        private IAttackableEntity GetClosestTarget(out float pDistanceSquared)
        {
            float wallDistance = float.MaxValue;
            IAttackableEntity result = null;
            
            result = GetClosestBuilding(out wallDistance);

            float unitDistance = float.MaxValue;
            AbstractBattleMobileUnit unit = GetClosestUnit(out unitDistance);

            if (unit != null && unitDistance < wallDistance)
            {
                wallDistance = unitDistance;
                result       = unit;
            }
            pDistanceSquared = wallDistance;
            return result;
        }

        private BattleBuildingEntity GetClosestBuilding(out float pDistanceSquared)
        {
            return Controller.BuildingManager.GetClosestDefenderBuilding(Unit.CurrentPosition, out pDistanceSquared);
        }

        /// <summary>
        /// Takes the nearest defender soldier the hero can attack and replaces it with the nearest
        /// defender hero only when that hero exists and is strictly closer. The out value is the
        /// squared distance of whichever unit is returned, so a soldier at 9 and a hero at 9 keep
        /// the soldier.
        /// </summary>
        private AbstractBattleMobileUnit GetClosestUnit(out float pDistanceSquared)
        {
            float minUnitDistanceSquared    = float.MaxValue;
            AbstractBattleMobileUnit target = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, Unit.AttackTargetType, out minUnitDistanceSquared);

            float minHeroDistanceSquared    = float.MaxValue;
            AbstractBattleMobileUnit heroTargetUnit = Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out minHeroDistanceSquared);
            AbstractBattleMobileUnit unitResult     = target;
            pDistanceSquared = minUnitDistanceSquared;
            if (heroTargetUnit != null && minHeroDistanceSquared < pDistanceSquared)
            {
                unitResult       = heroTargetUnit;
                pDistanceSquared = minHeroDistanceSquared;
            }
            return unitResult;
        }


        private AbstractBattleMobileUnit GetClosestSoldier(out float pDistanceSquared)
        {
            AbstractBattleMobileUnit result = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, Unit.AttackTargetType, out pDistanceSquared);
            return result;
        }

        private AbstractBattleMobileUnit GetClosestHero(out float pDistanceSquared)
        {
            AbstractBattleMobileUnit result = Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out pDistanceSquared);
            return result;
        }

        #endregion


        /// <summary>
        /// Both transitions use AttackerState keys, so the machine must have Dying and Idle
        /// registered for this unit.
        /// </summary>
        private void OnUnitDead()
        {
            Machine.ChangeToState((int)AttackerState.Dying);
        }

        private void OnTargetNotFound()
        {
            Machine.ChangeToState((int)AttackerState.Idle);
        }

        #region debug
        /// <summary>
        /// Adds the current target tier to the debug panel.
        /// </summary>
        public override void FillDebugStateData(StateDebugData pDebugData)
        {
            pDebugData.AddData("TargetLevel", targetLevel.ToString());
        }
        #endregion
    }
}
