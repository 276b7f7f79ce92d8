using System;
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.Animation;
using JALVEDOR.CCMafia.StateMachine;


namespace JALVEDOR.CCMafia.Battle
{
	/// <summary>
	/// Handles synchronization between weapon attacks and animations
	/// </summary>
    public class WeaponAttackSynchronizer
    {
        private MeshAnimator meshAnimator;
        private MeshAnimatorEvent meshAnimatorEvent;
        private bool isInitialized;
        private float animationSpeedFactor;
        private IAttackableEntity targetEntity;

        public WeaponAttackSynchronizer(AbstractBattleMobileUnit pMobileUnit)
        {
            MobileUnit = pMobileUnit;
            this.isInitialized = false;
            this.targetEntity = null;
        }

        public AbstractBattleMobileUnit MobileUnit
        {
            get; private set;
        }

        /// <summary>
        /// This method is called from outside of this object, usually during
        /// an HitTargetState, or AttackingXXX states, and its responsibility
        /// has it to make the instance moves.
        /// </summary>
        public void PerformAttack()
        {
            // Without sync, damage is applied right away on every call; with sync, only the
            // animation event applies it.
            if (MobileUnit.WeaponSync == WeaponFireSync.NonSynchronized)
            {
                // Optimization: If the animation was not already playing, trigger the animation.
                // otherwise, don't play the animation again. Just hit the target.
                PlayNonSynchronizedAnimation();
            }
            else
            {
                PlaySynchronizedAnimation();
            }
        }

        /// <summary>
        /// This method assumes that one TargetUnit is attacked at a time, what might not be the
        /// case when you're using "splash" attacks.
        /// </summary>
        private void PlaySynchronizedAnimation()
        {
            MobileUnit.MeshAnimator.Play("Attack", false);
        }

        private void PlayNonSynchronizedAnimation()
        {
            // The attack animation is not restarted while it is already playing, so rapid attacks
            // do not reset it.
            if (MobileUnit.MeshAnimator.CurrentAnimation == null || 
                (MobileUnit.MeshAnimator.CurrentAnimation != null && (!MobileUnit.MeshAnimator.CurrentAnimation.Name.Equals("Attack"))))
            {
                MobileUnit.MeshAnimator.Play("Attack", false);
            }
            if (targetEntity != null)
            {
                MobileUnit.HitTarget(targetEntity);
            }
        }

        /// <summary>
        /// You must call Init before using this class.
        /// </summary>
        public void Init()
        {
            if (this.isInitialized)
            {
                // Do not init twice
                return;
            }

            if (MobileUnit.WeaponSync == WeaponFireSync.Synchronized)
            {
                 // Takes the first animator and event component found in the children; the
                 // synchronized setup needs both to exist.
                 meshAnimator = MobileUnit.SceneObject.GetComponentsInChildren<MeshAnimator>()[0];
                 meshAnimatorEvent = MobileUnit.SceneObject.GetComponentsInChildren<MeshAnimatorEvent>()[0];
                 meshAnimatorEvent.RegisterEventCallback("Attack", AttackMeshAnimatorEventHandler);

                float animationLength = meshAnimator.AnimationGroup.GetAnimationLength("Attack");
                animationSpeedFactor = 1.0f;
                float attackInterval = MobileUnit.AttributeModifier.AttributeProvider.GetAttribute(Skill.AttributeType.AttackInterval);
                // The animation is only ever sped up, never slowed. E.g. a 2 s clip with a 1 s
                // interval plays twice as fast, so a hit lands each interval.
                if (attackInterval < animationLength)
                {
                    // Calculate how much the animation must be sped up to adapt to the attack interval
                    animationSpeedFactor = animationLength/attackInterval;
                    float originalSpeedFactor = meshAnimator.GetAnimationSpeedFactor("Attack");
                    // Scales any speed factor already set instead of replacing it.
                    meshAnimator.SetAnimationSpeedFactor("Attack", animationSpeedFactor*originalSpeedFactor);
                }
            }

            // Returns to Idle after each attack; Dispose must remove this subscription.
            MobileUnit.MeshAnimator.AnimationFinished += OnAnimationFinished;
            this.isInitialized = true;
        }

        /// <summary>
        /// This method is called when the animation reaches any event set with the name "Attack"
        /// </summary>
        private void AttackMeshAnimatorEventHandler(string pEventName, MeshAnimator pAnimator)
        {
            if (targetEntity != null)
            {
                MobileUnit.HitTarget(targetEntity);
            }
        }

        /// <summary>
        /// Store the Target Entity between the AttackingXXX/HittingXXX States.
        /// </summary>
        public void SetTarget(IAttackableEntity pTarget)
        {
            targetEntity = pTarget;
        }

        public void Dispose()
        {
            if (meshAnimatorEvent != null)
            {
                meshAnimatorEvent.UnregisterEventCallback("Attack", AttackMeshAnimatorEventHandler);
            }
            MobileUnit.MeshAnimator.AnimationFinished -= OnAnimationFinished;
        }

        /// <summary>
        /// Only the attack animation returns to Idle; other animations are left as they are.
        /// </summary>
        private void OnAnimationFinished(MeshAnimation animation)
        {
            if (animation.Name.Equals("Attack"))
            {
                MobileUnit.MeshAnimator.Play("Idle", false);
            }
        }
    }
}
