using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
    /// <summary>
    /// Mission shared data between the server and the client.
    /// </summary>
    public class MissionSharedData
    {
        public const string SHARED_DATA = "JALVEDOR.SharedData.MissionSharedData.Data";

        /// <summary>
        /// A Dictionary contains all missions.
        /// The key is the mission ID, the value is the star count. If the star count is 0 or the entry doesn't exist,
        /// that means this mission is not passed.
        /// </summary>
        private Dictionary<int, int> passedMissions;

        /// <summary>
        /// Gets the total mission count.
        /// </summary>
        /// <value>The mission count.</value>
        public int MissionCount { get; private set; }

        /// <summary>
        /// Gets the next refresh time stamp.
        /// </summary>
        /// <value>The next refresh update.</value>
        public int NextRefreshUpdate { get; private set; }

        public MissionSharedData()
        {
            passedMissions = new Dictionary<int, int>();
        }

        public ICollection<int> GetPassedMissions()
        {
            // This is a live view of the keys: it changes when missions are set or reset, and it
            // may include missions stored with 0 stars.
            return passedMissions.Keys;
        }

        public void Clear()
        {
            ResetPassedMissionInfo();
            MissionCount = 0;
            NextRefreshUpdate = 0;
        }

        public int GetStarCount(int pMissionId)
        {
            // Missions that are not stored report 0 stars, the same as missions that have not been
            // passed.
            if (passedMissions.ContainsKey(pMissionId))
            {
                return passedMissions[pMissionId];
            }
            return 0;
        }

        /// <summary>
        /// Sets the mission count information.
        /// </summary>
        /// <param name="pCount">Mission count.</param>
        /// <param name="pNextRefreshTime">Next refresh time stamp.</param>
        public void SetMissionCountInfo(int pCount, int pNextRefreshTime)
        {
            MissionCount = pCount;
            NextRefreshUpdate = pNextRefreshTime;
        }

        public void ResetPassedMissionInfo()
        {
            passedMissions.Clear();
        }

        public void SetPassedMissionInfo(int pMissionId, int pStars)
        {
            // Overwrites any earlier star count, so a later result replaces the old one, even if
            // the new count is lower.
            passedMissions[pMissionId] = pStars;
        }

        public string GetDebugString()
        {
            string ret = string.Empty;
            ret += "Mission Count: " + MissionCount;
            ret += "\nMission Refresh Time: " + NextRefreshUpdate;
            ret += "\nPassed Missions: ";
            foreach (KeyValuePair<int, int> kvp in passedMissions)
            {
                ret += "[" + kvp.Key + ", " + kvp.Value + "], ";
            }
            return ret;
        }
    }
}
