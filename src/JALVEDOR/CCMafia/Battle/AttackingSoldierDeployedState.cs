/*
 * Picks the first target for a deployed attacking soldier by walking a fixed cascade of
 * preferences read from its soldier data. The soldier tries its favourite attack priority, then
 * its range-target priority, then the closest building, soldier or hero at any distance. If all
 * three fail, it goes Idle. A success hands the target to the base class helpers, which move the
 * shared state machine to MovingToBuilding or MovingToUnit. A dead soldier skips selection and
 * goes to Dying, so every path through OnEnter ends in a state change request.
 */
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.StateMachine;

namespace JALVEDOR.CCMafia.Battle
{
    public class AttackingSoldierDeployedState : BattleState
    {
        private enum TargetLevel
        {
            Favorite,
            RangeTarget,
            Any,

            Invalid
        }

        /// <summary>
        /// Typed view of the unit whose SoldierData supplies the preferred priorities; it is null
        /// unless the unit passed in is a BattleSoldierMobileUnit.
        /// </summary>
        private BattleSoldierMobileUnit soldierUnit;
        /// <summary>
        /// Records the tier reached, for debug output only. It is set after each attempt, so a
        /// soldier that reaches the closest-target tier shows Any even if that tier also fails.
        /// </summary>
        private TargetLevel             targetLevelDebug;

        public AttackingSoldierDeployedState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, global::JALVEDOR.StateMachine.StateMachine<int> pMachine) 
            : base(pController, pMobileUnit, pMachine)
        {
            soldierUnit = pMobileUnit as BattleSoldierMobileUnit;

        }

        public override void OnEnter()
        {
            if (Unit.IsAlive)
                SelectTarget();
            else
            {
                OnUnitDead();
                return;
            }
        }

        /// <summary>
        /// Empty: OnEnter has already requested the transition.
        /// </summary>
        public override void OnProcess()
        {
        }

        public override void OnExit()
        {
        }

        
        #region Target Selection

        private void SelectTarget()
        {
            bool success = false;
            targetLevelDebug = TargetLevel.Favorite;

            // The favourite priority is tried first; each later tier runs only if every earlier
            // one failed.
            success = SelectTarget(soldierUnit.SoldierData.Attack_Favorite);

            if (success == false)
            {
                success = SelectTarget(soldierUnit.SoldierData.Range_Target);
                targetLevelDebug = TargetLevel.RangeTarget;
            }

            // if there is no single target on defenders base, we will just look for the closest area
            if (success == false)
            {
                success = SelectClosestTarget();
                targetLevelDebug = TargetLevel.Any;
            }

            if (success == false)
            {
                OnTargetNotFound();
            }
        }

        /// <summary>
        /// Buildings are checked before units, so a priority that could match both picks a
        /// building. A priority with no case in either helper, such as Any, yields no target and
        /// lets the cascade fall to the next tier.
        /// </summary>
        private bool SelectTarget(AttackPriority pPriority)
        {
            bool success = false;

            BattleBuildingEntity building = CheckBuildingTargets(pPriority);
            if (building != null)
            {
                success = true;
                OnBuildingTargetSelected(building);
            }
            else
            {
                AbstractBattleMobileUnit unit = CheckUnitTargets(pPriority);
                if (unit != null)
                {
                    success = true;
                    OnMobileUnitTargetSelected(unit);
                }
            }
            return success;
        }

        /// <summary>
        /// The distance is discarded because only the nearest match for the priority matters at
        /// this stage. Unit priorities return null.
        /// </summary>
        private BattleBuildingEntity CheckBuildingTargets(AttackPriority pPriority)
        {
            BattleBuildingEntity result = null;

            float distance = 0.0f;
            switch (pPriority)
            {
                case AttackPriority.DefenceBuilding:
                    result = Controller.BuildingManager.GetClosestDefensiveBuilding(Unit.CurrentPosition, out distance);
                    break;
                case AttackPriority.ResourceBuilding:
                    result = Controller.BuildingManager.GetClosestResourcesBuilding(Unit.CurrentPosition, out distance);
                    break;
                case AttackPriority.AnyBuilding:
                    {
                        result = Controller.BuildingManager.GetClosestDefenderBuilding(Unit.CurrentPosition, out distance);
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Air and ground searches run only when AttackTargetType allows that kind of unit.
        /// Building priorities and Any return null.
        /// </summary>
        private AbstractBattleMobileUnit CheckUnitTargets(AttackPriority pPriority)
        {
            AbstractBattleMobileUnit result = null;

            float distance = 0.0f;
            switch (pPriority)
            {
                case AttackPriority.AirUnit:
                    if(Unit.AttackTargetType == UnitType.Air || Unit.AttackTargetType == UnitType.Any)
                        result = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, UnitType.Air, out distance);
                    break;
                case AttackPriority.GroundSoldier:
                    if(Unit.AttackTargetType == UnitType.Ground || Unit.AttackTargetType == UnitType.Any)
                        result = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, UnitType.Ground, out distance);
                    break;
                case AttackPriority.Hero:
                    result = Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out distance);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Picks the strictly nearest of three candidates, checking units first. Ties therefore
        /// favour the soldier over the hero, and either unit over the building. Example: a soldier
        /// at squared distance 9, a hero at 4 and a building at 4 picks the hero, since 4 is not
        /// less than 4. A null candidate is skipped whatever distance it reports.
        /// </summary>
        private bool SelectClosestTarget()
        {
            float buildingDistance    = float.MaxValue;
            float unitDistance        = float.MaxValue;
            float heroDistance        = float.MaxValue;

            bool  success              = false;


            BattleBuildingEntity building = GetClosestBuilding(out buildingDistance);
            AbstractBattleMobileUnit unit = GetClosestUnit(out unitDistance);
            AbstractBattleMobileUnit hero = GetClosestHero(out heroDistance);
            
            // figure out, wha is closer, a unit or a wall? we want go after the closer one
            float finaltargetDistance = float.MaxValue;
            AbstractBattleMobileUnit finalUnitTarget = null;

            if (unitDistance < finaltargetDistance && unit != null)
            {
                finalUnitTarget = unit;
                finaltargetDistance = unitDistance;
            }

            if (heroDistance < finaltargetDistance && hero != null)
            {
                finalUnitTarget = hero;
                finaltargetDistance = heroDistance;
            }

            if (buildingDistance < finaltargetDistance && building != null)
            {
                OnBuildingTargetSelected(building);
                success = true;
            }
            else if(finalUnitTarget != null)
            {
                OnMobileUnitTargetSelected(finalUnitTarget);
                success = true;
            }
            
            return success;
        }
        
        /// <summary>
        /// Nearest defender building of any kind; the unit and hero lookups below are filtered by
        /// the soldier's AttackTargetType.
        /// </summary>
        private BattleBuildingEntity GetClosestBuilding(out float pDistance)
        {
            BattleBuildingEntity result = Controller.BuildingManager.GetClosestDefenderBuilding(Unit.CurrentPosition, out pDistance);
            return result;
        }

        private AbstractBattleMobileUnit GetClosestUnit(out float pDistance)
        {
            AbstractBattleMobileUnit result = Controller.MobileUnitManager.GetClosestDefenderSoldier(Unit.CurrentPosition, Unit.AttackTargetType, out pDistance);
            return result;
        }

        private AbstractBattleMobileUnit GetClosestHero(out float pDistance)
        {
            AbstractBattleMobileUnit result = Controller.MobileUnitManager.GetClosestDefenderHero(Unit.CurrentPosition, Unit.AttackTargetType, out pDistance);
            return result;
        }

        #endregion


        private void OnUnitDead()
        {
            Machine.ChangeToState((int)AttackerState.Dying);
        }

        private void OnTargetNotFound()
        {
            Machine.ChangeToState((int)AttackerState.Idle);
        }

        #region debug
        public override void FillDebugStateData(StateDebugData pDebugData)
        {
            pDebugData.AddData("TargetLevel", targetLevelDebug.ToString());
        }
        #endregion
    }
}
