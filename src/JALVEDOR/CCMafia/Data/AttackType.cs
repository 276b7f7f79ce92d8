/*
 * Attack kinds numbered from 1; zero, the default value, matches no member.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum AttackType
    {
        Melee = 1,
        Ranged = 2,
        Magic = 3,
        Destructive = 4,
        Hero = 5
    }
}
