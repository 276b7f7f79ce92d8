using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
    /// <summary>
    /// The soldier types the player has unlocked with their levels (from 0), and the soldier
    /// being upgraded at the training center.
    /// </summary>
    public class TrainingCenterSharedData
    {
        public const string DATA_NAME = "JALVEDOR.SharedData.TrainingCenterSharedData.Data";

        /// <summary>
        /// Level of each available soldier type, keyed by soldier id.
        /// </summary>
        private Dictionary<int, int> availableSoldiersLevel;

        /// <summary>
        /// Gets the soldier id which is being upgraded, -1 if nothing is being upgraded.
        /// </summary>
        public int SoldierBeingUpgraded { get; private set; }

        /// <summary>
        /// Gets the timestamp when the current soldier upgrade will be finished.
        /// </summary>
        public int SoldierUpgradedTimestamp { get; private set; }

        public TrainingCenterSharedData()
        {
            availableSoldiersLevel = new Dictionary<int, int>();
            SoldierBeingUpgraded = -1;
            SoldierUpgradedTimestamp = 0;
        }

        public void Clear()
        {
            ResetAvailableSoldiersData();
            SoldierBeingUpgraded = -1;
            SoldierUpgradedTimestamp = 0;
        }

        public void ResetAvailableSoldiersData()
        {
            availableSoldiersLevel.Clear();
        }

        /// <summary>
        /// Sets the level of a soldier type and makes it available.
        /// </summary>
        public void SetSoldierLevel(int pSoldierId, int pLevel)
        {
            availableSoldiersLevel[pSoldierId] = pLevel;
        }

        public bool IsSoldierAvailable(int pSoldierId)
        {
            return availableSoldiersLevel.ContainsKey(pSoldierId);
        }

        /// <summary>
        /// The level from 0; a soldier type not yet available is at level 0.
        /// </summary>
        public int GetLevelForSoldier(int pSoldierId)
        {
            int level;
            if (availableSoldiersLevel.TryGetValue(pSoldierId, out level))
            {
                return level;
            }
            return 0;
        }

        /// <summary>
        /// Sets the soldier upgrading information; -1 and 0 when no upgrade runs.
        /// </summary>
        /// <param name="pSoldierId">Soldier identifier.</param>
        /// <param name="pUpgradeTimestamp">The timestamp when the upgrade will be finished.</param>
        public void SetSoldierUpgradingInfo(int pSoldierId, int pUpgradeTimestamp)
        {
            SoldierBeingUpgraded = pSoldierId;
            SoldierUpgradedTimestamp = pUpgradeTimestamp;
        }

        public string GetDebugString()
        {
            string ret = "Soldier [Id, Level]: ";
            foreach (KeyValuePair<int, int> kvp in availableSoldiersLevel)
            {
                ret += "[" + kvp.Key + ", " + kvp.Value + "], ";
            }
            if (SoldierBeingUpgraded >= 0)
            {
                ret += "\n Upgrading: " + SoldierBeingUpgraded + ". Finished at timestamp " + SoldierUpgradedTimestamp;
            }
            return ret;
        }
    }
}
