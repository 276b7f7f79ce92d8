/*
 * Talent targets: Itself (0, the default), AttackingTarget (1) and Attacker (2).
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum HeroTalentTarget
    {
        Itself = 0,
        AttackingTarget = 1,
        Attacker = 2
    }
}
