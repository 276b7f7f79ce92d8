/*
 * Talent that changes one attribute (energy, health or max health) of a target picked by the
 * talent's Target setting. On initialization it always acts on its own hero. When attacking, the
 * target is the attacked entity or itself; when receiving damage, it is the attacker or itself.
 * ProcessTalent turns the configured Value (a percentage) into a share of the matching maximum,
 * adds FixedValue and applies the result. Its true/false return tells the base class whether to
 * count a use. Dying keeps the base hook.
 */
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
    public class AttributeChangeTalentProcessor : AbstractBattleTalentProcessor
    {
        /// <summary>
        /// Set to null by the constructor's cast when the data is of another kind.
        /// </summary>
        private AttributeChangeTalentData talentData;

        public AttributeChangeTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData) : base(pHeroUnit)
        {
            // If the cast fails, TalentData is null, so the base class treats the talent as
            // expired and never calls these hooks.
            this.talentData = pTalentData as AttributeChangeTalentData;
        }

        public override HeroTalentData TalentData { get { return this.talentData; } }

        protected override bool ProcessOnInitialization()
        {
            return ProcessTalent(this.HeroUnit);
        }

        protected override bool ProcessOnAttacking(IAttackableEntity pAttackedTarget, ref Damage pInflictedDamage)
        {
            // The attacker argument is null here, so a talent aimed at the Attacker picks no
            // target and does not fire on this moment.
            IAttackableEntity target = ChooseTarget(pAttackedTarget, null);
            return ProcessTalent(target);
        }

        protected override bool ProcessOnReceivingDamage(ref Damage pReceivedDamage)
        {
            // The attacked-target argument is null here, so an AttackingTarget talent cannot fire
            // when receiving damage.
            IAttackableEntity target = ChooseTarget(null, pReceivedDamage.AttackerEntity);
            return ProcessTalent(target);
        }

        private bool ProcessTalent(IAttackableEntity pTarget)
        {
            // This flag is returned to the base class; it counts a use only when the flag is true.
            bool fired = false;
            
            if (pTarget == null)
            {
                return fired;
            }

            // Value is a percentage: 20 becomes 0.2. For example, MaxEnergy 100 with Value 20 and
            // FixedValue 5 gives 25.
            float value = this.talentData.Value * 0.01f;
            float fixedValue = this.talentData.FixedValue;
             
            float appliedValue = 0f;

            switch (this.talentData.Attribute)
            {
                case AttributeChangeTalentData.AttributeType.Energy:
                    // Energy only applies to hero targets; any other target leaves fired false.
                    BattleHeroMobileUnit heroUnit = pTarget as BattleHeroMobileUnit;
                    if (heroUnit != null)
                    {
                        appliedValue = heroUnit.MaxEnergy * value + fixedValue;
                        // The cast to int truncates, so 25.9 becomes 25.
                        heroUnit.UpdateEnergy((int) appliedValue);
                        fired = true;
                    }
                    break;

                case AttributeChangeTalentData.AttributeType.Health:
                    // Scales by BaseMaxHealth, not by the current MaxHealth.
                    appliedValue = pTarget.BaseMaxHealth * value + fixedValue;
                    pTarget.UpdateHealth(appliedValue);
                    fired = true;
                    break;

                case AttributeChangeTalentData.AttributeType.MaxHealth:
                    // MaxHealth 500 with Value 10 and FixedValue 0 gives 50: the maximum rises by
                    // 50 and current health by 50. A negative result lowers the maximum without
                    // touching current health here.
                    appliedValue = pTarget.MaxHealth * value + fixedValue;
                    pTarget.UpdateMaxHealth(appliedValue);
                    if (appliedValue > 0f)
                    {
                        // Heal character if health increase
                        pTarget.UpdateHealth(appliedValue);
                    }
                    fired = true;
                    break;

                // An unsupported attribute returns false, so no use is counted.
                default:
                    // Attribute not supported
                    break;
            }

            // Logs only when the talent applied and the setting asks for real-time logging.
            if (fired && BattleSettings.ShouldLogTalentRealTime)
            {
                Debug.Log(this.HeroUnit.DebugName + " is firing talent " + this.talentData.Name + 
                    " on target " + BattleUtils.GetAttackableEntityDebugName(pTarget) +
                    ". Changing " + this.talentData.Attribute + 
                    " by a value of " + appliedValue + ". Moment is " + this.talentData.TriggerMoment);
            }

            return fired;
        }

        private IAttackableEntity ChooseTarget(IAttackableEntity pTarget, IAttackerEntity pAttacker)
        {
            // Stays null for any target kind not listed, and also when the attacker is not an
            // IAttackableEntity.
            IAttackableEntity result = null;

            switch (this.talentData.Target)
            {
                case HeroTalentTarget.AttackingTarget:
                    result = pTarget;

                    break;

                case HeroTalentTarget.Itself:
                    result = this.HeroUnit;

                    break;

                case HeroTalentTarget.Attacker:
                    result = pAttacker as IAttackableEntity;

                    break;

                default:
                    break;
            }

            return result;
        }
    }
}
