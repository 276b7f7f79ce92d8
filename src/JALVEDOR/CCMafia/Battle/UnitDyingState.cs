/*
 * Plays the "Die" animation and decides between revival and death when it ends. If the hero's
 * talent controller reports a revive talent, the unit goes to IDLE; otherwise it is grounded and
 * moves to DEAD. In both cases the hero's on-dying talent is checked right after the state change
 * is requested. The animation handler is added in OnEnter and removed in OnExit.
 */
using JALVEDOR.Animation;
using JALVEDOR.StateMachine;

namespace JALVEDOR.CCMafia.Battle
{
    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
    public class UnitDyingState : BattleState
    {
        // -----------------------------------------------------------------------------------------------------------------------
        public UnitDyingState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
        {
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnEnter()
        {
            Unit.MeshAnimator.Play("Die", false);
            // Subscribing only after starting "Die" means the handler reacts to this clip's end.
            // It filters by name anyway.
            Unit.MeshAnimator.AnimationFinished += OnDyingAnimationFinishedEventHandler;

            // Animation effects still running are stopped when dying starts; units without this
            // component skip the step.
            MeshAnimatorEffectPlayer animEffectPlayer = Unit.SceneObject.GetComponent<MeshAnimatorEffectPlayer>();
            if (animEffectPlayer != null)
            {
                animEffectPlayer.StopAllEffects();
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnDyingAnimationFinishedEventHandler(MeshAnimation pAnimation)
        {
            // The end of any other clip is ignored.
            if (pAnimation.Name.Equals("Die"))
            {
                // The revive check runs before CheckOnDying, so the decision is made before the
                // talent's own chance roll.
                if (this.WillTalentReviveUnit())
                {
                    // Wait until hp up event from talent to leave this state
                    Machine.ChangeToState(BattleStateID.IDLE);
                }
                else
                {
                    // Death confirmed
                    Unit.WarpToGround();
                    // Grounding happens only on confirmed death, before entering DEAD.
                    Machine.ChangeToState(BattleStateID.DEAD);
                }

                // Now play the on dying talent if any. If the play talent revive, we need the talent to be played before the revive
                PlayOnDyingTalent();
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void PlayOnDyingTalent()
        {
            BattleHeroMobileUnit heroUnit = Unit as BattleHeroMobileUnit;
            if (heroUnit != null)
            {
                // CheckOnDying still applies the base checks (uses left, Dying moment, chance), so
                // a hero may fire nothing here.
                heroUnit.TalentController.TalentProcessor.CheckOnDying();
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private bool WillTalentReviveUnit()
        {
            BattleHeroMobileUnit heroUnit = Unit as BattleHeroMobileUnit;
            // Units that are not heroes never revive.
            return heroUnit != null && heroUnit.TalentController.WillPlayReviveTalent();
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnProcess()
        {
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnExit()
        {
            // Without this removal, a later "Die" clip would trigger a second revive-or-death
            // decision.
            Unit.MeshAnimator.AnimationFinished -= OnDyingAnimationFinishedEventHandler;
        }

        // -----------------------------------------------------------------------------------------------------------------------
    }

    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
}
