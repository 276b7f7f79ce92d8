/*
 * Fallback processor built with no hero unit; it only reports the talent data it was given.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Battle
{
    public class GenericTalentProcessor : AbstractBattleTalentProcessor
    {
        private HeroTalentData talentData;

        public GenericTalentProcessor(HeroTalentData pTalentData)
            : base(null)
        {
            talentData = pTalentData;
        }

        /// <summary>
        /// Used when no talent data exists, so TalentData returns null.
        /// </summary>
        public GenericTalentProcessor()
            : base(null)
        {
            talentData = null;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }
    }
}
