/*
 * Maps a building id to its stored amount. Setting a value overwrites any earlier one, and
 * ResetData empties the map.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
    public class ResourcesBuildingSharedData
    {
        public const string SHARED_DATA = "JALVEDOR.SharedData.ResourcesBuildingSharedData.Data";

        private Dictionary<int, int> storedAmount;

        public ResourcesBuildingSharedData()
        {
            storedAmount = new Dictionary<int, int>();
        }

        public bool HasBuildingStoredAmount(int pBuildingId)
        {
            return storedAmount.ContainsKey(pBuildingId);
        }

        public int GetBuildingStoredAmount(int pBuildingId)
        {
            // Throws KeyNotFoundException for an unknown id, so call HasBuildingStoredAmount
            // first.
            return storedAmount[pBuildingId];
        }

        public void SetBuildingStoredAmount(int pBuildingId, int pStoredAmount)
        {
            storedAmount[pBuildingId] = pStoredAmount;
        }

        public void ResetData()
        {
            storedAmount.Clear();
        }

        public string GetDebugString()
        {
            // Produces text such as "Building Storage [Id, Stored]: [5, 120], ", with a trailing
            // separator.
            string ret = "Building Storage [Id, Stored]: ";
            foreach (KeyValuePair<int, int> kvp in storedAmount)
            {
                ret += "[" + kvp.Key + ", " + kvp.Value + "], ";
            }
            return ret;
        }
    }
}
