/*
 * Talent that applies a timed buffer either to the hero or to the unit it attacks, at
 * initialization, on attacking or on receiving damage. Every hook goes through ProcessTalent.
 * ProcessTalent holds back repeat firings on the same target until Duration has passed, then calls
 * HeroSkillBattleController.ProcessBufferOnUnit. A hook returns true only when the buffer was
 * actually applied.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Skill;

namespace JALVEDOR.CCMafia.Battle
{
    public class BufferTalentProcessor : AbstractBattleTalentProcessor
    {
        private BufferTalentData talentData;
        private float lastFiredTimestamp;
        /// <summary>
        /// Starts null, so the first call with a non-null target always fires whatever the
        /// timestamp says.
        /// </summary>
        private IAttackableEntity lastTarget;

        public BufferTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData)
            : base(pHeroUnit)
        {
            talentData = pTalentData as BufferTalentData;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }

        protected override bool ProcessOnInitialization()
        {
            return this.ProcessTalent(this.HeroUnit);
        }

        protected override bool ProcessOnAttacking(IAttackableEntity pAttackedEntity, ref Damage pInflictedDamage)
        {
            bool result = false;
            if (pAttackedEntity != null)
            {
                // A Target value other than these two fires nothing, and the hook returns false.
                switch (this.talentData.Target)
                {
                    case HeroTalentTarget.AttackingTarget:
                        result = this.ProcessTalent(pAttackedEntity);
                        break;

                    case HeroTalentTarget.Itself:
                        result = this.ProcessTalent(this.HeroUnit);
                        break;
                }
            }
            return result;
        }

        protected override bool ProcessOnReceivingDamage(ref Damage pReceivedDamage)
        {
            return this.ProcessTalent(this.HeroUnit);
        }

        private bool ProcessTalent(IAttackableEntity pTarget)
        {
            float now = Time.GetCurrentTimeStampSec();
            bool result = false;
            // Duration is in milliseconds and is converted to seconds for both the throttle and
            // the buff. A change
            // of target always fires at once.
            if (now - this.lastFiredTimestamp >= this.talentData.Duration * 0.001f || this.lastTarget != pTarget)
            {
                // Both fields are updated only when the talent fires, so blocked calls do not push
                // the window forward.
                this.lastFiredTimestamp = now;
                this.lastTarget = pTarget;
                // Example: Duration 3000 gives 3 seconds; after firing at t=10 on one unit, that
                // unit can be buffed again only from t=13.
                float duration = this.talentData.Duration * 0.001f;
                // Value is a percentage, so 25 becomes a modifier of 0.25.
                float bufferValue = this.talentData.Value * 0.01f;
                HeroSkillBattleController.ProcessBufferOnUnit(this.talentData.BufferType, pTarget, duration, bufferValue);

                if (BattleSettings.ShouldLogTalentRealTime)
                {
                    // A duration of zero or less is logged as infinite.
                    UnityEngine.Debug.Log(
                        this.HeroUnit.DebugName
                        + " is firing talent " + this.talentData.Name
                        + " on target " + BattleUtils.GetAttackableEntityDebugName(pTarget)
                        + ". Affecting attribute " + this.talentData.BufferType
                        + " by a percentage of " + this.talentData.Value
                        + " during " + (duration > 0f ? duration.ToString() : "infinite") + " seconds."
                        + " Moment is " + this.talentData.TriggerMoment);
                }
                result = true;
            }
            return result;
        }
    }
}
