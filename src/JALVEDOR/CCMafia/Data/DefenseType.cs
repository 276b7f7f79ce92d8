/*
 * Defense classes numbered 1 to 5; zero, the default value, names no member.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum DefenseType
    {
        Thin = 1,
        Medium = 2,
        Heavy = 3,
        BuildingArmor = 4,
        Hero = 5
    }
}
