/*
 * Holds DamageAbsorptionTalentData and exposes it through TalentData, overriding no trigger hooks,
 * so any firing comes from the base class.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Battle
{
    public class DamageAbsorptionTalentProcessor : AbstractBattleTalentProcessor
    {
        private DamageAbsorptionTalentData talentData;

        public DamageAbsorptionTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData)
            : base(pHeroUnit)
        {
            // The as cast leaves the field null if the data is of another type.
            talentData = pTalentData as DamageAbsorptionTalentData;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }
    }
}
