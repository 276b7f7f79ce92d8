/*
 * Eight talent kinds numbered 0 to 7, plus Unknown at -1; a default-initialized value is Revive,
 * not Unknown.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum HeroTalentType
    {
        Unknown = -1,
        Revive = 0,
        AttributeChange = 1,
        Buffer = 2,
        DamageAbsorption = 3,
        CauseDamage = 4,
        InflictedDamageEnhancement = 5,
        RoleModel = 6,
        OriginalGangsta = 7
    }
}
