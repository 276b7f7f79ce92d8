/*
 * Row orientation values; Invalid is zero, so an unset value reads as Invalid.
 */
namespace JALVEDOR.CCMafia.Buildings.Wall
{
    public enum RowDirection
    {
        Invalid = 0,
        Vertical = 1,
        Horizontal = 2,
    }
}
