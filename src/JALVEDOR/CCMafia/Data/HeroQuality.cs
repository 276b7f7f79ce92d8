/*
 * Three hero quality tiers: Green (0, the default), Blue (1) and Purple (2).
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum HeroQuality
    {
        Green = 0,
        Blue = 1,
        Purple = 2,
    }
}
