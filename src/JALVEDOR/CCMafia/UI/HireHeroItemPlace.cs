/*
 * Three slot positions with lowercase names: left (0), center (1) and right (2).
 */
using JALVEDOR.CCMafia.UI;

namespace JALVEDOR.CCMafia.UI
{
    public enum HireHeroItemPlace
    {
        left=0,
        center=1,
        right=2
    }
}
