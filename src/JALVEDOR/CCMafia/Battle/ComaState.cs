/*
 * Keeps a living unit idle for a set time, then returns it to Deployed so it picks a new target,
 * or sends it to Dying if it dies in the meantime.
 */
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.StateMachine;

namespace JALVEDOR.CCMafia.Battle
{
    public class ComaState : BattleState
    {
        #region Fields
        private float comaDuration;
        #endregion

        public ComaState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, global::JALVEDOR.StateMachine.StateMachine<int> pMachine) 
            : base(pController, pMobileUnit, pMachine)
        {
        }

        #region Properties
        /// <summary>
        /// Countdown length in seconds, copied into the timer on each entry. It must be set before
        /// the state is entered, and a change made mid-coma takes effect only on the next entry.
        /// </summary>
        public float MaxNextComaDuration { get; set; }
        #endregion

        public override void OnEnter()
        {
            Unit.MeshAnimator.Play("Idle", true);
            comaDuration = MaxNextComaDuration;
        }

        public override void OnProcess()
        {
            if (!Unit.IsAlive)
                OnUnitDead();
            else
            {
                // Frame time is subtracted on each process call. With 1.5 s at 60 frames per
                // second the unit leaves after about 90 calls, and a duration of 0 or less leaves
                // on the first call.
                comaDuration -= Time.deltaTime;
                if (comaDuration <= 0)
                {
                    Machine.ChangeToState((int)AttackerState.Deployed);
                }
            }
        }

        private void OnUnitDead()
        {
            Machine.ChangeToState((int)AttackerState.Dying);
        }

        public override void OnExit()
        {
        }

        #region debug
        public override void FillDebugStateData(StateDebugData pDebugData)
        {
        }
        #endregion
    }
}
