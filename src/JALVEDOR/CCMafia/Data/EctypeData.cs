/*
 * Holds one dungeon read from an XML element: its identity and display attributes, plus each child
 * element whose name starts with List, loaded as an EctypeItemData keyed by the item's ID. The
 * accessors expose that dictionary directly or through its key and value views, and DungenDataBag
 * copies its entries into a map that spans all dungeons. Load must run before any accessor, since
 * the dictionary is created there.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public class EctypeData
    {
        private Dictionary<int, EctypeItemData> ectypeItemsData;

        public string Name
        {
            get;
            protected set;
        }

        public string Icon
        {
            get;
            protected set;
        }

        public int KindID
        {
            get;
            protected set;
        }

        public int NameID
        {
            get;
            protected set;
        }

        public void Load(XmlElement pXmlElem)
        {
            KindID = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindID");
            this.NameID = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameID");
            this.Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name", string.Empty);
            this.Icon = XmlHelper.ReadStringAttribute(pXmlElem, "Icon", string.Empty);
            ectypeItemsData = new Dictionary<int, EctypeItemData>();
            var childNodes = pXmlElem.ChildNodes;
            foreach (XmlNode childNode in childNodes)
            {
                if (childNode is XmlElement)
                {


                    if (childNode is XmlElement)
                    {
                        var childElement = (XmlElement)childNode;
                        // A prefix match, so any element name beginning with List counts as a
                        // battle.
                        if (childElement.Name.StartsWith("List"))
                        {
                            var ectypeItemData = new EctypeItemData();

                            ectypeItemData.Load(childElement);
                            // A repeated battle ID replaces the earlier item.
                            ectypeItemsData[ectypeItemData.ID] = ectypeItemData;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the internal dictionary itself, so changes a caller makes show up through every
        /// other accessor.
        /// </summary>
        public Dictionary<int, EctypeItemData> GetData()
        {
            return ectypeItemsData;
        }

        public ICollection<EctypeItemData> GetDungeonBattles()
        {
            // Values and Keys are views of the dictionary, not copies.
            return ectypeItemsData.Values;
        }

        public EctypeItemData GetDungeonBattle(int pId)
        {
            // Returns null, not an exception, for an unknown battle ID.
            if (this.ectypeItemsData.ContainsKey(pId))
                return this.ectypeItemsData[pId];
            return null;
        }

        public ICollection<int> GetDungeonBattleIds()
        {
            return ectypeItemsData.Keys;
        }

    }
}
