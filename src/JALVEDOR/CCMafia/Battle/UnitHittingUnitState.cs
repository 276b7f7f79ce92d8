/*
 * Attacks a target unit handed over by Initialize. On entry, the unit first turns to face the
 * target. Once facing is complete, each update attacks through the WeaponAttackSynchronizer, at
 * most once per AttackInterval, while the target is in range. If the target dies or leaves range,
 * the state waits until no "Attack" clip is playing and then goes to IDLE or FOLLOW_UNIT
 * respectively; a dead attacker goes to DYING. A finished "Attack" clip is replaced by "Idle".
 * OnExit clears the target on the state and on the synchronizer.
 */
using JALVEDOR.Animation;
using JALVEDOR.StateMachine;
using UnityEngine;


namespace JALVEDOR.CCMafia.Battle
{
    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
    public class UnitHittingUnitState : BattleState
    {
        // -----------------------------------------------------------------------------------------------------------------------
        private enum InternalState
        {
            None,
            FirstFocusTarget,
            KeepFocusingTarget,
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private float lastTimeHitTarget;
        /// <summary>
        /// While FirstFocusTarget, OnProcess only checks for deaths; attacks begin once the facing
        /// callback switches this to KeepFocusingTarget.
        /// </summary>
        private InternalState internalState;
        /// <summary>
        /// Owns the attack itself. Its target follows TargetUnit through Initialize and OnExit.
        /// </summary>
        private WeaponAttackSynchronizer weaponAttackSynchronizer;

        // -----------------------------------------------------------------------------------------------------------------------
        public UnitHittingUnitState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
        {
            // float.MinValue allows the first attack as soon as facing ends. It is not reset in
            // OnEnter, so on re-entry the next attack waits for whatever remains of the interval
            // since the last one.
            this.lastTimeHitTarget = float.MinValue;

            this.weaponAttackSynchronizer = new WeaponAttackSynchronizer(pMobileUnit);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public AbstractBattleMobileUnit TargetUnit { get; private set; }

        // -----------------------------------------------------------------------------------------------------------------------
        public void Initialize(AbstractBattleMobileUnit pTarget)
        {
            // Must run before OnEnter, because FirstFaceTarget reads the target's position.
            this.TargetUnit = pTarget;
            this.weaponAttackSynchronizer.SetTarget(pTarget);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnEnter()
        {
            // Part 1:  Face target until its in front of this unit to start attaking
            this.internalState = InternalState.FirstFocusTarget;

            // Listen to attack end event
            Unit.MeshAnimator.AnimationFinished += OnAnimationFinished;

            // Prepares the synchronizer on each entry after its target was set by Initialize.
            this.weaponAttackSynchronizer.Init();

            // First face the target to ensure the battle will start aligned
            FirstFaceTarget();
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
                // A dead target still lets a playing "Attack" clip finish before going to IDLE.
                if (this.weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation == null ||
                    this.weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation.Name.Equals("Attack") == false)
                {
                    // We need to finish the attack. We will transition whenever the mesh animation finishes its current custom attack clip
                    OnTargetKilled();
                }
            }
            else if (this.internalState == InternalState.KeepFocusingTarget)
            {
                // Range is checked every update; once the target leaves range, the state moves on
                // only after the current "Attack" clip has ended.
                if (IsTargetInRange())
                {
                    // Check if the hurt gesture is triggered. If so hit the target
                    CheckHittingTarget();
                }
                else if (this.weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation == null ||
                    this.weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation.Name.Equals("Attack") == false)
                {
                    // We need to finish the attack. We will transition whenever the mesh animation finishes its current custom attack clip
                    OnTargetMoved();
                }
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        public override void OnExit()
        {
            Unit.MeshAnimator.AnimationFinished -= OnAnimationFinished;

            // Clearing the target on both this state and the synchronizer leaves no reference to
            // the old target after leaving.
            this.TargetUnit = null;

            this.weaponAttackSynchronizer.SetTarget(null);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void CheckHittingTarget()
        {
            float currentTimestamp = UnityEngine.Time.realtimeSinceStartup;
            
            // With AttackInterval 1.5 and a hit at 10.0, the next hit comes on the first update
            // after 11.5.
            if (currentTimestamp - this.lastTimeHitTarget > Unit.AttackInterval)
            {
                this.lastTimeHitTarget = currentTimestamp;

                this.weaponAttackSynchronizer.PerformAttack();
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnUnitDead()
        {
            Machine.ChangeToState(BattleStateID.DYING);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnTargetKilled()
        {
            Machine.ChangeToState(BattleStateID.IDLE);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnTargetMoved()
        {
            Machine.ChangeToState(BattleStateID.FOLLOW_UNIT);

            // The follow state gets the same target through Initialize after the change is
            // requested.
            UnitMovingToUnitState followState = Machine.GetState(BattleStateID.FOLLOW_UNIT) as UnitMovingToUnitState;
            followState.Initialize(TargetUnit);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void FirstFaceTarget()
        {
            this.internalState = InternalState.FirstFocusTarget;
            // The callback only advances the state if it is still in FirstFocusTarget when facing
            // completes.
            Unit.FacePoint(TargetUnit.CurrentPosition, OnUnitFacingTarget);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnUnitFacingTarget()
        {
            if (this.internalState == InternalState.FirstFocusTarget)
            {
                this.internalState = InternalState.KeepFocusingTarget;
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private bool IsTargetInRange()
        {
            // Delegates to the shared range test also used by UnitMovingToUnitState's
            // target-reached handler.
            return BattleUtils.IsInRange(Unit, TargetUnit);
        }

        // -----------------------------------------------------------------------------------------------------------------------
        private void OnAnimationFinished(MeshAnimation animation)
        {
            if (animation.Name.Equals("Attack"))
            {
                // Returns the unit to "Idle" between attacks, so the "Attack" checks in OnProcess
                // see the swing as over.
                Unit.MeshAnimator.Play("Idle", false);
            }
        }

        // -----------------------------------------------------------------------------------------------------------------------
    }

    // -----------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------------------------------------------------------------------------------
}
