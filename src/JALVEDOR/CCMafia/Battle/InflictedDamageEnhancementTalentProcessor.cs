/*
 * Stores the talent data as InflictedDamageModifierTalentData and returns it through TalentData;
 * no trigger hooks are overridden here.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Battle
{
	public class InflictedDamageEnhancementTalentProcessor : AbstractBattleTalentProcessor
    {
        private InflictedDamageModifierTalentData talentData;

        public InflictedDamageEnhancementTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData)
            : base(pHeroUnit)
        {
            // Null if the data is of another type.
            talentData = pTalentData as InflictedDamageModifierTalentData;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }
    }
}
