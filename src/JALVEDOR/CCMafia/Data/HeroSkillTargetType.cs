/*
 * Six target groups for hero skills, numbered 0 to 5, with Itself as zero and default.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum HeroSkillTargetType
    {
        Itself = 0,
        Allies = 1,
        Enemies = 2,
        ActualTarget = 3,
        EnhancementTargets = 4,
        BufferTargets = 5
    }
}
