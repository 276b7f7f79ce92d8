using JALVEDOR.CCMafia.Battle;

namespace JALVEDOR.CCMafia.Battle
{
    public enum UnitCategory
    {
        /// <summary>
        /// Soldier must stay first, so its value stays zero.
        /// </summary>
        Soldier, //keep soldier is always the first one
        Hero,
        DefenseBuilding
    }
}
