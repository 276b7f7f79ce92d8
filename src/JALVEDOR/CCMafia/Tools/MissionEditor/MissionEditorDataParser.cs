/*
 * Reads a dungeon XML asset into DungenData, MissionGroupData, MissionData and BuildingData
 * objects, and writes that tree back out as XML. Parsing walks from the root to groups, missions
 * and buildings, and accepts a child only when its element name starts with the expected prefix.
 * Saving rebuilds the same nesting with indexed element names, writes optional values only when
 * they are set, and saves the file under the streaming assets folder. missionCount keeps a running
 * count across all groups during one save, so each save has to go through SaveDungenData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Tools.MissionEditor
{
    public class MissionEditorDataParser
    {
        /// <summary>
        /// Full XML text of the asset, read once in the constructor and parsed on each
        /// ParseDungenData call.
        /// </summary>
        private string xmlText;
        /// <summary>
        /// Number of missions written so far in the current save. SaveDungenData resets it, and it
        /// is used to name mission elements.
        /// </summary>
        private int missionCount;

        public MissionEditorDataParser(TextAsset xmlFile)
        {
            xmlText = xmlFile.text;
        }

        public DungenData ParseDungenData()
        {
            XmlTextReader reader = new XmlTextReader(new StringReader(xmlText));
            // No external resources such as DTDs are fetched while reading.
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            reader.Read();
            doc.Load(reader);

            DungenData dungenData = null;
            // Returns null when the root name does not start with "Dungen". The four root
            // attributes are required, and reading Value on a missing one throws.
            if (doc.DocumentElement.Name.StartsWith("Dungen"))
            {
                dungenData = new DungenData();

                dungenData.DungenNum = Convert.ToInt32(doc.DocumentElement.Attributes["DungenNum"].Value);
                dungenData.Name = doc.DocumentElement.Attributes["Name"].Value;
                dungenData.CD = Convert.ToInt32(doc.DocumentElement.Attributes["CD"].Value);
                dungenData.Cash = Convert.ToInt32(doc.DocumentElement.Attributes["Cash"].Value);

                dungenData.groupDatas = new List<MissionGroupData>();

                foreach (XmlNode groupNode in doc.DocumentElement.ChildNodes)
                {
                    // Children whose names do not start with "Ectype" return null and are left
                    // out.
                    MissionGroupData groupData = ParseMissionGroupData(groupNode);
                    if (groupData != null)
                    {
                        dungenData.groupDatas.Add(groupData);
                    }
                }
            }
            return dungenData;
        }

        public MissionGroupData ParseMissionGroupData(XmlNode pGroup)
        {
            MissionGroupData groupData = null;
            if (pGroup.Name.StartsWith("Ectype"))
            {
                groupData = new MissionGroupData();

                groupData.KindID = Convert.ToInt32(pGroup.Attributes["KindID"].Value);
                groupData.Name = pGroup.Attributes["Name"].Value;
                groupData.NameID = Convert.ToInt32(pGroup.Attributes["NameID"].Value);
                groupData.Icon = pGroup.Attributes["Icon"].Value;
                groupData.missionDatas = new List<MissionData>();

                foreach (XmlNode missionNode in pGroup.ChildNodes)
                {
                    MissionData missionData = ParseMissionData(missionNode);
                    if (missionData != null)
                    {
                        groupData.missionDatas.Add(missionData);
                    }
                }
            }
            return groupData;
        }

        public MissionData ParseMissionData(XmlNode pMission)
        {
            MissionData missionData = null;
            // Missions match by the "List" prefix, which also covers the numbered names that
            // SaveMissionData writes.
            if (pMission.Name.StartsWith("List"))
            {
                missionData = new MissionData();

                missionData.ID = Convert.ToInt32(pMission.Attributes["ID"].Value);
                missionData.Name = pMission.Attributes["Name"].Value;
                missionData.Type = Convert.ToInt32(pMission.Attributes["Type"].Value);
                missionData.LimitID = pMission.Attributes["LimitID"].Value;
                missionData.LimitID1 = pMission.Attributes["LimitID1"].Value;

                // The reward attributes have to be present but may be empty. TryParse fails on an
                // empty value and leaves 0, which matches the empty string SaveMissionData writes
                // for values of 0 or less.
                missionData.Fighting_PowerNum = 0;
                int.TryParse(pMission.Attributes["Fighting_PowerNum"].Value, out missionData.Fighting_PowerNum);

                missionData.Honor = 0;
                int.TryParse(pMission.Attributes["Honor"].Value, out missionData.Honor);

                missionData.HeroChip = 0;
                int.TryParse(pMission.Attributes["HeroChip"].Value, out missionData.HeroChip);

                missionData.ProbabilityChip = 0f;
                float.TryParse(pMission.Attributes["ProbabilityChip"].Value, out missionData.ProbabilityChip);

                missionData.Gold = 0;
                int.TryParse(pMission.Attributes["Gold"].Value, out missionData.Gold);

                missionData.Crystal = 0;
                int.TryParse(pMission.Attributes["Crystal"].Value, out missionData.Crystal);

                missionData.buildingDatas = new List<BuildingData>();
                for (int i = 0; i < pMission.ChildNodes.Count; i++)
                {
                    // The index is the child's position among all child nodes, so a child that
                    // gets skipped still uses up an index number.
                    BuildingData buildingData = ParseBuildingData(pMission.ChildNodes[i], i);
                    if (buildingData != null)
                    {
                        missionData.buildingDatas.Add(buildingData);
                    }
                }
            }
            return missionData;
        }

        public BuildingData ParseBuildingData(XmlNode pBuilding, int buildingIndex)
        {
            BuildingData buildingData = null;
            if (pBuilding.Name.StartsWith("List"))
            {
                buildingData = new BuildingData();

                // IndexId is not stored in the XML. It comes from the element's position each time
                // the file is read.
                buildingData.IndexId = buildingIndex;
                buildingData.BuildingId = Convert.ToInt32(pBuilding.Attributes["BuildingID"].Value);
                buildingData.Level = Convert.ToInt32(pBuilding.Attributes["Level"].Value);
                // Convert.ToUInt16 throws on text that is not a number or falls outside 0 to
                // 65535.
                buildingData.PosX = Convert.ToUInt16(pBuilding.Attributes["PosX"].Value);
                buildingData.PosY = Convert.ToUInt16(pBuilding.Attributes["PosY"].Value);

                // Optional attributes come with Null Checking
                buildingData.Storage = 0;
                if (pBuilding.Attributes["Storage"] != null)
                {
                    int.TryParse(pBuilding.Attributes["Storage"].Value, out buildingData.Storage);
                }

                buildingData.Soldier = string.Empty;
                if (pBuilding.Attributes["Soldier"] != null)
                {
                    buildingData.Soldier = pBuilding.Attributes["Soldier"].Value;
                }

                buildingData.Hero = string.Empty;
                if (pBuilding.Attributes["Hero"] != null)
                {
                    buildingData.Hero = pBuilding.Attributes["Hero"].Value;
                }
            }
            return buildingData;
        }

        /// <summary>
        /// Builds the whole document and writes it over the dungeon XML's file in the game data.
        /// </summary>
        public void SaveDungenData(DungenData pDungenData, TextAsset pDungenXml)
        {
            // Resetting here restarts mission element numbering for every save.
            missionCount = 0;
            XmlDocument doc = new XmlDocument();
            XmlElement dungenParent = doc.CreateElement("Dungen");
            dungenParent.SetAttribute("Name", pDungenData.Name);
            dungenParent.SetAttribute("DungenNum", pDungenData.DungenNum.ToString());
            dungenParent.SetAttribute("CD", pDungenData.CD.ToString());
            dungenParent.SetAttribute("Cash", pDungenData.Cash.ToString());

            // Group elements are named "Ectype" plus their position, such as "Ectype0" and
            // "Ectype1", which the parser's prefix check accepts.
            for (int i = 0; i < pDungenData.groupDatas.Count; i++)
            {
                SaveMissionGroupData(pDungenData.groupDatas[i], i, dungenParent, doc);
            }
            doc.AppendChild(dungenParent);
            // The path uses the TextAsset's name plus ".xml", so saving with the asset that was
            // parsed writes to that file. XmlDocument.Save replaces an existing file.
            doc.Save(Application.streamingAssetsPath + "/GameData/Xmls/" + pDungenXml.name + ".xml");
        }

        public void SaveMissionGroupData(MissionGroupData pGroupData, int pIndex, XmlElement pDungenParent, XmlDocument pXmlDoc)
        {
            XmlElement groupParent = pXmlDoc.CreateElement("Ectype" + pIndex);
            groupParent.SetAttribute("KindID", pGroupData.KindID.ToString());
            groupParent.SetAttribute("Name", pGroupData.Name);
            groupParent.SetAttribute("NameID", pGroupData.NameID.ToString());
            groupParent.SetAttribute("Icon", pGroupData.Icon.ToString());

            for (int i = 0; i < pGroupData.missionDatas.Count; i++)
            {
                SaveMissionData(pGroupData.missionDatas[i], i, groupParent, pXmlDoc);
            }

            pDungenParent.AppendChild(groupParent);
        }

        public void SaveMissionData(MissionData pMissionData, int pIndex, XmlElement pGroupParent, XmlDocument pXmlDoc)
        {
            // Numbering runs across every group in one save: the first mission is "List", the
            // second "List0", the third "List1", and so on.
            XmlElement missionParent = pXmlDoc.CreateElement("List" + (missionCount > 0 ? (missionCount - 1).ToString() : string.Empty));
            missionParent.SetAttribute("ID", pMissionData.ID.ToString());
            missionParent.SetAttribute("Name", pMissionData.Name);
            missionParent.SetAttribute("Type", pMissionData.Type.ToString());
            missionParent.SetAttribute("LimitID", pMissionData.LimitID);
            missionParent.SetAttribute("LimitID1", pMissionData.LimitID1);

            // Values of 0 or below are written as empty attributes, and the parser reads these
            // back as 0.
            missionParent.SetAttribute("Fighting_PowerNum", pMissionData.Fighting_PowerNum > 0 ? pMissionData.Fighting_PowerNum.ToString() : string.Empty);
            missionParent.SetAttribute("Honor", pMissionData.Honor > 0 ? pMissionData.Honor.ToString() : string.Empty);
            missionParent.SetAttribute("HeroChip", pMissionData.HeroChip > 0 ? pMissionData.HeroChip.ToString() : string.Empty);
            missionParent.SetAttribute("ProbabilityChip", pMissionData.ProbabilityChip > 0 ? pMissionData.ProbabilityChip.ToString() : string.Empty);
            missionParent.SetAttribute("Gold", pMissionData.Gold > 0 ? pMissionData.Gold.ToString() : string.Empty);
            missionParent.SetAttribute("Crystal", pMissionData.Crystal > 0 ? pMissionData.Crystal.ToString() : string.Empty);

            for (int i = 0; i < pMissionData.buildingDatas.Count; i++)
            {
                SaveBuildingData(pMissionData.buildingDatas[i], i, missionParent, pXmlDoc);
            }

            pGroupParent.AppendChild(missionParent);

            // Incremented only after the element is named, which gives the numbering that is one
            // behind shown above.
            missionCount++;
        }

        public void SaveBuildingData(BuildingData pBuildingData, int pIndex, XmlElement pMissionParent, XmlDocument pXmlDoc)
        {
            // Building elements are always a plain "List", and pIndex is not written, because the
            // reader takes IndexId from position.
            XmlElement buildingParent = pXmlDoc.CreateElement("List");
            buildingParent.SetAttribute("BuildingID", pBuildingData.BuildingId.ToString());
            buildingParent.SetAttribute("PosX", pBuildingData.PosX.ToString());
            buildingParent.SetAttribute("PosY", pBuildingData.PosY.ToString());
            buildingParent.SetAttribute("Level", pBuildingData.Level.ToString());

            if (!string.IsNullOrEmpty(pBuildingData.Soldier))
            {
                buildingParent.SetAttribute("Soldier", pBuildingData.Soldier);
            }

            if (!string.IsNullOrEmpty(pBuildingData.Hero))
            {
                buildingParent.SetAttribute("Hero", pBuildingData.Hero);
            }

            // Storage, Soldier and Hero are left out when zero or empty. The parser then defaults
            // them to 0 and the empty string.
            if (pBuildingData.Storage > 0)
            {
                buildingParent.SetAttribute("Storage", pBuildingData.Storage.ToString());
            }

            pMissionParent.AppendChild(buildingParent);
        }
    }
}
