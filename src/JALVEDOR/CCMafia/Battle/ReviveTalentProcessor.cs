/*
 * On the hero's death, passes RevivalHP percent of its MaxHealth to UpdateHealth and reports the
 * talent as fired.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Battle
{
	public class ReviveTalentProcessor : AbstractBattleTalentProcessor
	{
		public ReviveTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData) : base(pHeroUnit)
		{
            this.talentData = pTalentData as ReviveTalentData;
            // Keeps its own typed reference to the hero for use in ProcessOnDying.
            this.heroUnit = pHeroUnit;
		}

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }

        protected override bool ProcessOnDying()
        {
            // Example: MaxHealth 1000 with RevivalHP 30 passes 1000 * 30 * 0.01 = 300 to
            // UpdateHealth.
            this.heroUnit.UpdateHealth(this.heroUnit.MaxHealth * this.talentData.RevivalHP * 0.01f);
            if (BattleSettings.ShouldLogTalentRealTime)
            {
                UnityEngine.Debug.Log(
                    this.heroUnit.DebugName
                    + " is firing talent " + this.talentData.Name
                    + ", and reviving with health " + this.heroUnit.MaxHealth * this.talentData.RevivalHP * 0.01f
                    + ". Moment is " + this.talentData.TriggerMoment);
            }
            return true;
        }
        private ReviveTalentData talentData;
        private BattleHeroMobileUnit heroUnit;
	}
}
