/*
 * Moves a defending unit toward an attacker while the defensive building it belongs to still
 * reports that attacker in sight. It subscribes to the building's sight-change event on entry and
 * unsubscribes on exit. When the building's current list no longer contains the target, the unit
 * drops the chase and returns to WaitingOrders.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Buildings;

namespace JALVEDOR.CCMafia.Battle
{
    public class DefenderMovingToUnitState : UnitMovingToUnitState
    {
        private BattleDefensiveBuildingEntity    unitBaseBuilding;

        public DefenderMovingToUnitState(BattleDefensiveBuildingEntity pUnitBaseBuilding, BattleController pController, AbstractBattleMobileUnit pMobileUnit, global::JALVEDOR.StateMachine.StateMachine<int> pMachine) 
            : base(pController, pMobileUnit, pMachine)
        {
            unitBaseBuilding = pUnitBaseBuilding;
        }

        #region StateMachine
        public override void OnEnter()
        {
            base.OnEnter();

            unitBaseBuilding.AttackersOnSightChanged += OnAttackersOnSightChangedEventHandler;
        }


        public override void OnProcess()
        {
            base.OnProcess();
        }

        public override void OnExit()
        {
            // Removed on every exit to balance the subscription added in OnEnter; without this,
            // each re-entry would add another handler.
            unitBaseBuilding.AttackersOnSightChanged -= OnAttackersOnSightChangedEventHandler;
            base.OnExit();
        }
        #endregion

        /// <summary>
        /// Reports false to the base class's wall check.
        /// </summary>
        protected override bool IsAffectedByWalls()
        {
            return false;
        }

        #region events
        private void OnAttackersOnSightChangedEventHandler(ICollection<AbstractBattleMobileUnit> pAttackers)
        {
            // Only the target's absence from the list matters; other attackers appearing or
            // leaving are ignored.
            if (!pAttackers.Contains(TargetUnit))
            {
                OnTargetHasRunAway();
            }
        }

        private void OnTargetHasRunAway()
        {
            DefenderWaitingOrdersState waitingState = Machine.GetState((int)DefenderState.WaitingOrders) as DefenderWaitingOrdersState;
            Machine.ChangeToState((int)DefenderState.WaitingOrders);
        }


        #endregion
    }
}
