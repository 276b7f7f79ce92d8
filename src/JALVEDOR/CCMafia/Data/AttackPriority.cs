/*
 * Target priorities 0 to 7, with Any as zero and default; AnyBuilding and AirUnit come last.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum AttackPriority
    {
        Any = 0,
        GroundSoldier = 1,
        Hero = 2,
        ResourceBuilding = 3,
        DefenceBuilding = 4,
        Wall = 5,
        AnyBuilding = 6,
        AirUnit = 7,
    }
}
