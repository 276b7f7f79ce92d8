/*
 * Keeps achievement progress keyed by achievement id. Each stored AchievementTask is turned into
 * an AchievementProgressData, which readers look up by id or dump as one debug line.
 */
using System.Collections.Generic;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.SharedData
{
    public class AchievementSharedData
    {
        public const string SHARED_DATA = "JALVEDOR.SharedData.AchievementSharedData.Data";

        Dictionary<int, AchievementProgressData> achievementDataMap;

        public AchievementSharedData ()
        {
            achievementDataMap = new Dictionary<int, AchievementProgressData>();
        }

        public void Clear()
        {
            ResetData ();
        }
        
        public void ResetData()
        {
            // Clear dictionary
            achievementDataMap.Clear ();
        }

        /// <summary>
        /// Replaces any record already stored under the id, so a repeated id keeps only the latest
        /// task.
        /// </summary>
        public void SetAchievementInfo(int pAchievementID, AchievementTask pInfo)
        {
            achievementDataMap [pAchievementID] = new AchievementProgressData(pInfo);
        }

        /// <summary>
        /// Returns null, not an exception, for an id that was never set or has been cleared.
        /// </summary>
        public AchievementProgressData GetAchievementInfo(int pAchievementID)
        {
            if (achievementDataMap.ContainsKey (pAchievementID)) {
                return achievementDataMap [pAchievementID];
            }
            return null;
        }

        /// <summary>
        /// Each entry ends with ", ", so the result has a trailing separator; an empty map gives
        /// only the header.
        /// </summary>
        public string GetDebugString()
        {
            string debugString = "Achievement [Id, (level,num,gain,complete)]: ";
            foreach(KeyValuePair<int, JALVEDOR.CCMafia.SharedData.AchievementProgressData> arg in achievementDataMap)
            {
                debugString += "[" + arg.Key + ", (" + arg.Value.Level + ","
                        + arg.Value.progressAmount + ","
                        + arg.Value.isCompleted + ","
                        + arg.Value.isGained + ")], ";
            }
            return debugString;
        }
    }
    
    public class AchievementProgressData
    {
        public int AchievementID;
        public int Level;
        public uint progressAmount;
        public bool isCompleted;
        public bool isGained;

        public AchievementProgressData(AchievementTask pData)
        {
            AchievementID = pData.TaskId;
            // Level is one higher than LevelId; for example, LevelId 0 is stored as Level 1.
            Level = pData.LevelId + 1;
            progressAmount = pData.Num;
            // Only a flag above zero counts as set; 0 and negative values give false.
            isCompleted = pData.CompleteFlag > 0;
            isGained = pData.GainFlag > 0;
        }
    }
}
