/*
 * At initialization, applies an attack-power buffer of Value percent to the hero with duration -1.
 * It also raises the hero's max health by the same percentage of its base HP.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Skill;

namespace JALVEDOR.CCMafia.Battle
{
    public class RoleModelTalentProcessor : AbstractBattleTalentProcessor
    {
        private RegularTalentData talentData;

        public RoleModelTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData)
            : base(pHeroUnit)
        {
            talentData = pTalentData as RegularTalentData;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }

        protected override bool ProcessOnInitialization()
        {
            float attackPowerModifier = this.talentData.Value * 0.01f;
            // A duration of -1 is at or below zero, which the buffer talent's log reports as
            // infinite.
            HeroSkillBattleController.ProcessBufferOnUnit(HeroSkillBufferData.BufferType.AttackPower, this.HeroUnit, -1f, attackPowerModifier);
            // Example: base HP 2000 and Value 10 give a modifier of 0.1, so 200 is passed to
            // UpdateMaxHealth.
            float maxHealthChange = this.HeroUnit.HeroData.HP * attackPowerModifier;
            this.HeroUnit.UpdateMaxHealth(maxHealthChange);

            if (BattleSettings.ShouldLogTalentRealTime)
            {
                UnityEngine.Debug.Log(
                    this.HeroUnit.DebugName
                    + " is firing talent " + this.talentData.Name
                    + ". Affecting AttackPower by a percentage of " + this.talentData.Value
                    + ". Also, increasing its MaxHealth by " + maxHealthChange
                    + ". Moment is " + this.talentData.TriggerMoment);
            }
            return true;
        }
    }
}
