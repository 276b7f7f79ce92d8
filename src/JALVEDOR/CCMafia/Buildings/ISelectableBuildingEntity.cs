/*
 * Building selection hooks; selecting passes the BuildingManager plus a flag, while picking passes
 * only a flag.
 */
using JALVEDOR.CCMafia.Buildings;

namespace JALVEDOR.CCMafia.Buildings
{
    public interface ISelectableBuildingEntity
    {
        void BuildingSelected(BuildingManager pManager, bool pSelected);

        void BuildingPicked(bool pPicked);
    }
}
