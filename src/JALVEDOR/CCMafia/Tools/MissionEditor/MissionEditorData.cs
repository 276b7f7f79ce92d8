/*
 * Plain data classes for an editable dungeon: DungenData holds MissionGroupData entries, each
 * holding MissionData entries, each holding BuildingData entries. Lookups use List.Find, which
 * returns the first match or null. The lists are public fields with no initialiser, so they must
 * be assigned before any lookup or edit.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.Tools.MissionEditor
{
    public class BuildingData
    {
        public int Storage;
        public int BuildingId;
        public int Level;
        public int IndexId;
        public string Soldier;
        public string Hero;
        public ushort PosX;
        public ushort PosY;

        public void SetPosition(ushort pPosX, ushort pPosY)
        {
            PosX = pPosX;
            PosY = pPosY;
        }
    }

    public class DungenData
    {
        public int DungenNum;
        public string Name;
        public int CD;
        public int Cash;

        public List<MissionGroupData> groupDatas;

        public MissionGroupData GetMissionGroupDataById(int pKindId)
        {
            return groupDatas.Find(d => d.KindID == pKindId);
        }

        /// <summary>
        /// An unknown pKindId makes groupData null, and the next call then throws
        /// NullReferenceException, so the group must be known to exist.
        /// </summary>
        public MissionData GetMissionDataById(int pKindId, int pMissionId)
        {
            MissionGroupData groupData = GetMissionGroupDataById(pKindId);
            return groupData.GetMissionDataById(pMissionId);
        }
    }

    public class MissionData
    {
        public int ID;
        public string Name;
        public int Type;
        public string LimitID;
        public string LimitID1;
        public int Fighting_PowerNum;
        public int Honor;
        public int HeroChip;
        public float ProbabilityChip;
        public int Gold;
        public int Crystal;

        public List<BuildingData> buildingDatas;

        public BuildingData GetBuildingDataByIndex(int pBuildingIndexId)
        {
            return buildingDatas.Find(d => d.IndexId == pBuildingIndexId);
        }

        /// <summary>
        /// Does nothing when no building has that IndexId.
        /// </summary>
        public void DeleteBuildingDataByIndex(int pBuildingIndexId)
        {
            BuildingData data = GetBuildingDataByIndex(pBuildingIndexId);
            if (data != null)
            {
                DeleteBuildingData(data);
            }
        }

        public void DeleteBuildingData(BuildingData pBuildingData)
        {
            // Removes by reference, so pBuildingData must be the very instance held in the list.
            buildingDatas.Remove(pBuildingData);
        }

        public void AddBuildingData(BuildingData pBuildingData)
        {
            buildingDatas.Add(pBuildingData);
        }

        public BuildingData CreateBuildingData(int pBuildingId, int pBuildingLevel)
        {
            // IndexId is one past the highest existing IndexId and the new building is not added
            // to the list.
            int indexId = 0;
            // For example, IndexIds 0, 3, 1 give 1 after the first, 4 after the second and stay at
            // 4 for the third, so the new IndexId is 4. An empty list gives 0, and the order of
            // the list does not matter.
            foreach (BuildingData data in buildingDatas)
            {
                if (data.IndexId >= indexId)
                {
                    indexId = data.IndexId + 1;
                }
            }
            return new BuildingData() {BuildingId = pBuildingId, Level = pBuildingLevel, IndexId = indexId};
        }
    }

    public class MissionGroupData
    {
        public int KindID;
        public string Name;
        public int NameID;
        public string Icon;

        public List<MissionData> missionDatas;

        public MissionData GetMissionDataById(int pMissionId)
        {
            return missionDatas.Find(d => d.ID == pMissionId);
        }
    }
}
