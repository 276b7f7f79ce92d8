/*
 * Four compass sides numbered 0 to 3, with East and West before North and South.
 */
namespace JALVEDOR.CCMafia.Buildings.Wall
{
    public enum WallAdjacency
    {
        East = 0,
        West = 1,
        North = 2,
        South = 3,
    }
}
