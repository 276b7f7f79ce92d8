/*
 * Final state after death. After a wait of more than one second from entering, it hides the unit
 * if it is a soldier and then deactivates it through the controller's mobile unit manager. Units
 * of other types are only deactivated.
 */
using JALVEDOR.StateMachine;


namespace JALVEDOR.CCMafia.Battle
{
    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
    public class UnitDeadState : BattleState
    {
        // -----------------------------------------------------------------------------------------------------------------------
        private const float WAIT_TIME_BEFORE_DEACTIVATION = 1f; // In sec
        /// <summary>
        /// Set on each entry, so the one-second wait restarts if the state is entered again.
        /// </summary>
        private float stateEnteredTimestamp;
        /// <summary>
        /// Starts false in the constructor and gates the deactivation check in OnProcess.
        /// </summary>
        private bool wasUnitDeactivated;

        // -----------------------------------------------------------------------------------------------------------------------
        public UnitDeadState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
        {
            this.wasUnitDeactivated = false;
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnEnter()
        {
            this.stateEnteredTimestamp = Time.GetCurrentTimeStampSec();
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnProcess()
        {
            if (!this.wasUnitDeactivated)
            {
                float currentTimestamp = Time.GetCurrentTimeStampSec();
                // The comparison is strict, so deactivation happens on the first update after more
                // than one second has passed; exactly one second is not enough.
                if (currentTimestamp - this.stateEnteredTimestamp > WAIT_TIME_BEFORE_DEACTIVATION)
                {
                    DeactivateUnit();
                }
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void DeactivateUnit()
        {
            // Only soldier units are hidden before being deactivated.
            BattleSoldierMobileUnit soldierUnit = Unit as BattleSoldierMobileUnit;
            if (soldierUnit != null)
            {
                soldierUnit.HideUnit();
            }

            // Every unit type reaches this call, whatever the cast above gave.
            Controller.MobileUnitManager.DeactivateUnit(Unit);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnExit()
        {
        }

        // -----------------------------------------------------------------------------------------------------------------------
    }

    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
}
