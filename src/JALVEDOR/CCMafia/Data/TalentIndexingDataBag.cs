using System.Collections.Generic;
using System.Xml;
using UnityEngine;
namespace JALVEDOR.CCMafia.Data
{
    /// <summary>
    /// Indexing data bag that holds partial data about talents
    /// Created from TalentIndex.xml and holds data about first index and max index of talents
    /// Used on server and inherited on client to expand information about talents
    /// </summary>
    public class TalentIndexingDataBag
    {
        /// <summary>
        /// Collection of <c>TalentIndexingData</c>
        /// <value>Elements</value>
        /// </summary>
        public TalentIndexingData [] TalentData
        {
            get;
            protected set;
        }
        /// <summary>
        /// Returns TalentIndexingData based on id provided.
        /// <value>TalentIndexingData object</value>
        /// </summary>
        public TalentIndexingData GetTalentData(int pId)
        {
            // Ids are 1-based. For 3 talents, ids 1 to 3 map to slots 0 to 2, and any other id
            // returns null.
            if(pId <= TalentData.Length && pId >= 1)
            {
                return TalentData[pId-1];
            }
            return null;
        }
        /// <summary>
        /// Cash purchase for resseting talent points
        /// </summary>
        public int Cash
        {
            get;
            protected set;
        }
        /// <summary>
        /// Loads indexing data from XML check sample folder for more details
        /// </summary>
        /// <param name="pXmlString"></param>
        public void LoadFromXML(string pXmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(pXmlString);
            XmlElement dataElem = doc.DocumentElement;
            // Here the count and the loop both use the exact name "List", so they always agree.
            int childReadCount = XmlHelper.CountChildElements(dataElem, "List", XmlHelper.NameComparison.Equals);
            TalentData = new TalentIndexingData[childReadCount];
            Cash = XmlHelper.ReadIntegerAttribute(dataElem, "Cash");
            XmlNodeList children = dataElem.ChildNodes;
            foreach (XmlNode child in children)
            {
                if (child is XmlElement)
                {
                    XmlElement childElem = (XmlElement)child;
                    if (childElem.Name.Equals("List"))
                    {
                        TalentIndexingData item    = new TalentIndexingData();
                        item.Load(childElem);
                        // Talent Ids must run from 1 up to the count with no gaps. Any other Id
                        // throws, and a duplicate overwrites an earlier talent.
                        TalentData[item.Id - 1]    = item;
                    }
                }
            }
        }
    }
}
