/*
 * Parses a regular shop section from XML, with the same header fields and item loading as
 * PurchaseShopData. The items here carry only an Id and an Icon. Load counts the children whose
 * names begin with "list", sizes the item array to that count, then loads those children in
 * document order into consecutive slots. ToString lists the header and then every item.
 */
using System.Xml;
using JALVEDOR.Core.Speech;
using UnityEngine;
namespace JALVEDOR.CCMafia.Data
{
    public class ShopData
    {
        public int Type
        {
            get;
            protected set;
        }
        public int NameId
        {
            get;
            protected set;
        }
        public string Text
        {
            get;
            protected set;
        }
        public string Img1
        {
            get;
            protected set;
        }
        public RegularShopDataItem [] ShopItems
        {
            get;
            protected set;
        }
        /// <summary>
        /// Sizes and fills the item array from the children whose names start with "list".
        /// </summary>
        public void Load(XmlElement pElem)
        {
            Type = XmlHelper.ReadIntegerAttribute(pElem, "Type"); Img1 = XmlHelper.ReadStringAttribute(pElem, "Img1");
            NameId = XmlHelper.ReadIntegerAttribute(pElem, "NameId"); Text = XmlHelper.ReadStringAttribute(pElem, "Text");
            XmlNodeList children = pElem.ChildNodes;
            int childReadCount = XmlHelper.CountChildElements(pElem, "list", XmlHelper.NameComparison.StartsWith);
            ShopItems = new RegularShopDataItem[childReadCount];
            // The index advances only for matching elements, so the array fills from slot 0 in
            // document order.
            int childConstructorIndex = 0;
            foreach(XmlNode child in children)
            {
                if(child is XmlElement)
                {
                    XmlElement childElem = (XmlElement)child;
                    // StartsWith is case-sensitive, so only lowercase "list…" names become items.
                    if(childElem.Name.StartsWith("list"))
                    {
                        RegularShopDataItem item = new RegularShopDataItem();
                        item.Load(childElem);
                        ShopItems[childConstructorIndex] = item;
                        childConstructorIndex += 1;
                    }
                }
            }
        }
        public override string ToString()
        {
            string str = " { ";

            str += "[ Type = " + Type + " ], ";
            str += "[ NameId = " + NameId + " ], ";
            str += "[ Text = " + Text + " ], ";
            str += "[ NameId = " + Img1 + " ], { ";
            // If Load has not run, ShopItems is null and this loop throws.
            foreach(RegularShopDataItem dataItem in ShopItems) {
                str += "[ " + dataItem + " ], ";
            }
            str += " } }";
            return str;
        }
    }
    /// <summary>
    /// Holds one regular shop entry; Load reads only its Id and Icon attributes.
    /// </summary>
    public class RegularShopDataItem
    {
        public int Id
        {
            get;
            protected set;
        }
        public string Icon
        {
            get;
            protected set;
        }
        public void Load(XmlElement pXmlElem)
        {
            Id = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id");
            Icon = XmlHelper.ReadStringAttribute(pXmlElem, "Icon");
        }
        public override string ToString()
        {
            string str = " { ";

            str += "[ Id = " + Id + " ], ";
            str += "[ Icon = " + Icon + " ] }";
            return str;
        }
    }
}
