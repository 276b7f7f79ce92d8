/*
 * Unit domains as bit values; Any is Ground | Air, which is 3, so (t & Ground) != 0 holds for both
 * Ground and Any.
 */
namespace JALVEDOR.CCMafia.Data
{
    public enum UnitType
    {
        Ground = 1,
        Air = 2,
        Any = Ground | Air
    }
}
