/*
 * Runs a hero's battle talent at four battle moments: initialization, attacking, receiving damage
 * and dying. Each public Check method first calls CanFireTalent, which requires uses left, a
 * matching trigger moment and a successful random roll. Only then does it call the matching
 * protected Process hook, and it counts a use and raises HeroTalentFired only when that hook
 * returns true. Subclasses supply TalentData and override the hooks, whose default bodies report
 * success without doing anything. Battle settings are read from the data center once, in the
 * constructor.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using System;

namespace JALVEDOR.CCMafia.Battle
{
    public abstract class AbstractBattleTalentProcessor
    {
        /// <summary>
        /// Raised after a use has been counted. It receives this processor and the moment that
        /// fired.
        /// </summary>
        public event Action<AbstractBattleTalentProcessor, HeroTalentTrigger> HeroTalentFired;
        
        public abstract HeroTalentData TalentData { get; }

        protected BattleSettingsData BattleSettings { get; private set; }

        /// <summary>
        /// Rises by one per successful fire. IsUsageExpired compares it with TalentData.Count.
        /// </summary>
        public int UsageCount { get; protected set; }

        public BattleHeroMobileUnit HeroUnit { get; protected set; }

        public AbstractBattleTalentProcessor(BattleHeroMobileUnit pHeroUnit)
        {
            this.UsageCount = 0;

            this.HeroUnit = pHeroUnit;

            DataContainer<BattleSettingsData> battleSettingsContainer = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            this.BattleSettings = battleSettingsContainer.Data;
        }

        protected void OnHeroTalentFired(HeroTalentTrigger pMoment)
        {
            if (this.HeroTalentFired != null)
            {
                this.HeroTalentFired(this, pMoment);
            }
        }

        /// <summary>
        /// With no talent data the roll always fails.
        /// </summary>
        protected virtual bool IsTalentLucky()
        {
            if (this.TalentData == null)
            {
                return false;
            }

            // The integer Range excludes its upper bound, so the roll is 0 to 99. A Chance of 30
            // passes on 30 of the 100 values, a Chance of 0 never passes, and a Chance of 100 or
            // more always passes.
            int result = UnityEngine.Random.Range(0, 100);
            return result < this.TalentData.Chance;
        }

        protected virtual bool IsTalentValidForMoment(HeroTalentTrigger pMoment)
        {
            if (this.TalentData == null)
            {
                return false;
            }

            return this.TalentData.TriggerMoment == pMoment;
        }

        public virtual bool IsUsageExpired()
        {
            // Missing data counts as expired. With a Count of 2 the talent expires once UsageCount
            // reaches 2, and a Count of 0 or less means it is expired from the start.
            return this.TalentData == null || !(this.UsageCount < this.TalentData.Count);
        }

        public virtual bool CanFireTalent(HeroTalentTrigger pMoment)
        {
            // The && chain short-circuits, so the random roll is only drawn when the talent still
            // has uses and the moment matches.
            return !IsUsageExpired() && IsTalentValidForMoment(pMoment) && IsTalentLucky();
        }

        /// <summary>
        /// The hook runs only after every check has passed, and a hook returning false leaves
        /// UsageCount and the event untouched.
        /// </summary>
        public virtual void CheckOnInitialization()
        {
            if (CanFireTalent(HeroTalentTrigger.Initialization) && ProcessOnInitialization())
            {
                this.UsageCount++;
                OnHeroTalentFired(HeroTalentTrigger.Initialization);
            }
        }
        protected virtual bool ProcessOnInitialization()
        {
            return true;
        }

        /// <summary>
        /// The damage is passed by ref so a hook can change it in place. Such a change stays even
        /// if the hook then returns false.
        /// </summary>
        public virtual void CheckOnAttacking(IAttackableEntity pAttackedTarget, ref Damage pInflictedDamage)
        {
            if (CanFireTalent(HeroTalentTrigger.Attacking) && ProcessOnAttacking(pAttackedTarget, ref pInflictedDamage))
            {
                this.UsageCount++;
                OnHeroTalentFired(HeroTalentTrigger.Attacking);
            }
        }

        protected virtual bool ProcessOnAttacking(IAttackableEntity pAttackedTarget, ref Damage pInflictedDamage)
        {
            return true;
        }
        
        /// <summary>
        /// Follows the same pattern as CheckOnAttacking, but for damage this hero receives.
        /// </summary>
        public virtual void CheckOnReceivingDamage(ref Damage pReceivedDamage)
        {
            if (CanFireTalent(HeroTalentTrigger.ReceivingDamage) && ProcessOnReceivingDamage(ref pReceivedDamage))
            {
                this.UsageCount++;
                OnHeroTalentFired(HeroTalentTrigger.ReceivingDamage);
            }
        }

        protected virtual bool ProcessOnReceivingDamage(ref Damage pReceivedDamage)
        {
            return true;
        }
        /// <summary>
        /// Runs without arguments. UnitDyingState calls it once the death animation has ended.
        /// </summary>
        public virtual void CheckOnDying()
        {
            if (CanFireTalent(HeroTalentTrigger.Dying) && ProcessOnDying())
            {
                this.UsageCount++;
                OnHeroTalentFired(HeroTalentTrigger.Dying);
            }
        }

        protected virtual bool ProcessOnDying()
        {
            return true;
        }

        private string GetTalentDebugName()
        {
            if (this.TalentData != null)
            {
                return this.TalentData.Name;
            }

            return "None";
        }
    }
}
