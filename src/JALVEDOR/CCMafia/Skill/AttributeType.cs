/*
 * Modifiable attributes numbered 0 to 3, plus None at -1; the default value is AttackingPower.
 */
using JALVEDOR.CCMafia.Skill;

namespace JALVEDOR.CCMafia.Skill
{
    public enum AttributeType
    {
        None = -1,
        AttackingPower = 0,
        AttackInterval = 1,
        MovingSpeed = 2,
        DamageAbsorption = 3
    }
}
