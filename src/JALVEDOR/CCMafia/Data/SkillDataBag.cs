/*
 * Loads skill records from an XML string into a dictionary keyed by skill Id, taking each root
 * child whose name starts with "List". It then answers lookups by id, by mark and level together,
 * and by a count of entries that share a name id. LoadFromXML must run before any lookup, because
 * the map is created only there. The Obsolete attribute is set with error true, so any code that
 * uses this type fails to compile.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


namespace JALVEDOR.CCMafia.Data
{
    /// <summary>
    /// <strong>Obsolete and will be removed. You need to use HeroSkillDataBag instead.</strong>
    /// Bag for holding skills data
    /// </summary>
    [System.Obsolete("HeroSkillDataBag should be used. If you are looking for Talents data, check HeroTalentData", true)]
    public class SkillDataBag
    {
        public void LoadFromXML(string pXmlString)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the text
            // refers to.
            doc.XmlResolver = null;
            doc.LoadXml(pXmlString);
            XmlElement dataElem = doc.DocumentElement;
            // The map is rebuilt on each call, so loading again drops every skill loaded before.
            skillDataMap = new Dictionary<int, SkillData>();
            XmlNodeList children = dataElem.ChildNodes;
            foreach (XmlNode child in children)
            {
                if (child is XmlElement)
                {
                    XmlElement childElem = (XmlElement) child;
                    if (childElem.Name.StartsWith("List"))
                    {
                        SkillData data = new SkillData();
                        data.Load(childElem);
                        // A later element with the same Id overwrites the earlier one.
                        skillDataMap[data.Id] = data;
                        data.DebugPrint();
                    }
                }
            }


        }
        /// <summary>
        /// Checks every entry and keeps the Id of the last match. If nothing matches, it returns 0.
        /// Dictionary enumeration order is not defined, so when several skills share a mark and
        /// level, which Id is returned is not fixed.
        /// </summary>
        public int GetAttributeIDByMarkAndLevel(int nMark, int nLevel)
        {
            int ID = 0;
            Dictionary<int, SkillData>.Enumerator each = skillDataMap.GetEnumerator();
            while (each.MoveNext())
            {
                if(nMark == each.Current.Value.Mark)
                {
                    if (nLevel == each.Current.Value.Level)
                    {
                        ID = each.Current.Value.Id;
                    }
                }
            }
            return ID;
        }


        /// <summary>
        /// Despite the local name ID, this returns a count: the number of skills whose NameId
        /// equals nNameID, or 0 when there are none.
        /// </summary>
        public int GetAttributeCountByNameID(int nNameID)
        {
            int ID = 0;
            Dictionary<int, SkillData>.Enumerator each = skillDataMap.GetEnumerator();
            while (each.MoveNext())
            {
                if (nNameID == each.Current.Value.NameId)
                {
                    ID++;
                }
            }
            return ID;
        }

        /// <summary>
        /// Returns skilldata based upon pId
        /// </summary>
        /// <param name="pId">Identifiers to compare with</param>
        /// <returns><strong>Returns null if pId not found</strong> otherwise returns requested data</returns>
        public SkillData GetSkillData(int pId)
        {
            // Checking the key first gives null for an unknown id, instead of the
            // KeyNotFoundException the indexer would throw.
            if(skillDataMap.ContainsKey(pId))
            {
                return skillDataMap[pId];
            }
            return null;
        }

        Dictionary<int, SkillData> skillDataMap;


    }
}
