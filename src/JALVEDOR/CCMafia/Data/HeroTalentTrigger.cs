/*
 * Talent triggers numbered 0 to 3, plus NotApplicable at -1; the default value is Initialization.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum HeroTalentTrigger
    {
        NotApplicable = -1,
        Initialization = 0,
        ReceivingDamage = 1,
        Attacking = 2,
        Dying = 3
    }
}
