/*
 * Target-picking modes; LowestHP and Closest take implicit values 2 and 3, and NotApplicable is
 * -1.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum HeroSkillTargetSelection
    {
        NotApplicable = -1,
        Any = 0,
        All = 1,
        LowestHP,
        Closest
    }
}
