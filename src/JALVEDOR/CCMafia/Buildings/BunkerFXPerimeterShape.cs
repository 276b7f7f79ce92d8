/*
 * Two perimeter shapes: Circle, which is zero and the default, and Square, which is 1.
 */
using JALVEDOR.CCMafia.Buildings;

namespace JALVEDOR.CCMafia.Buildings
{
    public enum BunkerFXPerimeterShape
    {
        Circle,
        Square
    }
}
