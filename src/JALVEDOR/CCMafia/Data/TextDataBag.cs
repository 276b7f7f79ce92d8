/*
 * Parses a text XML document into groups keyed by their Type attribute, plus a flat id-to-entry
 * lookup that the groups fill as they load. LoadFromXML must run before either lookup, since both
 * dictionaries are created there, and each call discards earlier data.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public class TextDataBag
    {
        /// <summary>
        /// Values start at 1 and match the integer Type attribute of each Text element, which is
        /// how GetTextGroup finds a group.
        /// </summary>
        public enum TextType : int
        {
            Universal = 1,
            Building,
            BuildingDescription,
            Magic,
            MagicDescription,
            JobTitle,
            TaskDescription,
            CardName,
            ArmsDescription,
            HeroName,   //10
            HeroSkills, //11
            SkillDescription,//12
            Name,   //13
            NewBattery, //14
            Association,    //15

        }

        private Dictionary<int, TextDataEntry> textEntryData;
        private Dictionary<int, TextData> textDataMap;

        /// <summary>
        /// A miss returns the shared NotFound entry rather than null, so callers can read its text
        /// directly.
        /// </summary>
        public TextDataEntry GetTextEntry(int pId)
        {
            if (textEntryData.ContainsKey(pId))
            {
                return textEntryData[pId];
            }

            return TextDataEntry.NotFound;
        }

        /// <summary>
        /// Unlike entry lookup, a missing group yields null.
        /// </summary>
        public TextData GetTextGroup(TextType pType)
        {
            if (textDataMap.ContainsKey((int)pType))
            {
                return textDataMap[(int)pType];
            }

            return null;
        }

        public void LoadFromXML(string pXmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(pXmlString);

            XmlElement rootElem = doc.DocumentElement;

            this.textDataMap = new Dictionary<int, TextData>();
            this.textEntryData = new Dictionary<int, TextDataEntry>();

            foreach (XmlNode childNode in rootElem.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElem = childNode as XmlElement;

                    if (childElem.Name.Equals("Text"))
                    {
                        TextData textData = new TextData();
                        // Each group receives the bag's entry dictionary and adds its entries to
                        // it. A later Text element with the same Type replaces the earlier group,
                        // but that group's entries stay in the flat lookup.
                        textData.Load(childElem, this.textEntryData);
                        
                        if (this.textDataMap.ContainsKey(textData.Type))
                        { 
                        }
                        this.textDataMap[textData.Type] = textData;                       
                    }
                }
            }
        }
    }
}
