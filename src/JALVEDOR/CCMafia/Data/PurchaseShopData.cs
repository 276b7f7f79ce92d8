/*
 * Turns one shop section of XML into a header (type, name id, text, image) plus an array of
 * purchasable items. Each child element whose name begins with "list" becomes one
 * PurchaseShopDataItem. Load counts the matching children to size the array, then walks the
 * children in document order and puts each loaded item in the next free slot. Each item picks its
 * BuyType from the first Buy_ attribute it finds in a fixed order, and fills Amount and Cost from
 * that attribute. The ToString methods render the loaded values for inspection.
 */
using System.Xml;
using JALVEDOR.Core.Speech;
using UnityEngine;
namespace JALVEDOR.CCMafia.Data
{
    public class PurchaseShopData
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
        public PurchaseShopDataItem [] ShopItems
        {
            get;
            protected set;
        }
        /// <summary>
        /// The array is sized and filled by the "list" prefix, so both rules must match the
        /// same children.
        /// </summary>
        public void Load(XmlElement pElem)
        {
            Type = XmlHelper.ReadIntegerAttribute(pElem, "Type"); Img1 = XmlHelper.ReadStringAttribute(pElem, "Img1");
            NameId = XmlHelper.ReadIntegerAttribute(pElem, "NameId"); Text = XmlHelper.ReadStringAttribute(pElem, "Text");
            XmlNodeList children = pElem.ChildNodes;
            int childReadCount = XmlHelper.CountChildElements(pElem, "list", XmlHelper.NameComparison.StartsWith);
            ShopItems = new PurchaseShopDataItem[childReadCount];
            // The slot index advances only when an element is loaded, so items keep their document
            // order with no gaps.
            int childConstructorIndex = 0;
            foreach(XmlNode child in children)
            {
                // ChildNodes also holds text, whitespace and comment nodes, and this test skips
                // them.
                if(child is XmlElement)
                {
                    XmlElement childElem = (XmlElement)child;
                    // The match is case-sensitive, so an element named "List1" is not loaded as an
                    // item here.
                    if(childElem.Name.StartsWith("list"))
                    {
                        PurchaseShopDataItem item = new PurchaseShopDataItem();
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
            // Load must have run first; otherwise ShopItems is null and the foreach throws.
            foreach(PurchaseShopDataItem dataItem in ShopItems) {
                str += "[ " + dataItem + " ], ";
            }
            str += " } }";
            return str;
        }
    }

    //Buy_Gem="5|0" Buy_Protect="60|0" TextId="35000" pc_id="0"
    //Buy_Crystal="10000" Buy_Protect="120|0" Icon="m1"
    public class PurchaseShopDataItem
    {
        /// <summary>
        /// Load sets this from the Buy_ attribute it finds; Mana is chosen by "Buy_Crystal". If no
        /// Buy_ attribute is present, the property keeps its default value 0, which is Gems.
        /// </summary>
        public enum BuyType
        {
            Gems     = 0,
            Gold     = 1,
            Mana     = 2,
            Shield   = 3,
            Builder  = 4
        }
        public int Id
        {
            get;
            protected set;
        }
        public int NameId2
        {
            get;
            protected set;
        }
        public int TextId
        {
            get;
            protected set;
        }
        public BuyType buyType
        {
            get;
            protected set;
        }
        public float Amount
        {
            get;
            protected set;
        }
        public float Cost
        {
            get;
            protected set;
        }
        public string Icon
        {
            get;
            protected set;
        }
        public int PC_ID
        {
            get;
            protected set;
        }
        /// <summary>
        /// Load never fills this, and it is the only property with a public setter, so callers
        /// assign it themselves.
        /// </summary>
        public string Value
        {
            get;
            set;
        }
        /// <summary>
        /// Id and PC_ID are read with -1 as the fallback argument, while the other fields use the
        /// helper's defaults.
        /// </summary>
        public void Load(XmlElement pXmlElem)
        {
            Id          = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id", -1);
            NameId2     = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId2");
            TextId      = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
            Icon        = XmlHelper.ReadStringAttribute(pXmlElem, "Icon");
            PC_ID       = XmlHelper.ReadIntegerAttribute(pXmlElem,"pc_id", -1);

            // The first attribute found in this chain wins. An element carrying both Buy_Gem and
            // Buy_Protect, like the sample above the class, becomes a Gems item, and its
            // Buy_Protect is ignored.
            if(pXmlElem.HasAttribute("Buy_Gem"))
            {
                buyType     = BuyType.Gems;
                float[] pBuyGem = XmlHelper.ReadFloatArrayAttribute(pXmlElem, "Buy_Gem");
                // Index 0 goes to Cost and index 1 to Amount, so the attribute must yield at least
                // two values or this indexing throws.
                Amount      = pBuyGem[1];
                Cost        = pBuyGem[0];
            }
            else if(pXmlElem.HasAttribute("Buy_Gold"))
            {
                buyType     = BuyType.Gold;
                Amount      = XmlHelper.ReadFloatAttribute(pXmlElem, "Buy_Gold");
                // Single-value kinds have no cost in the data, so Cost is set to -1.
                Cost        = -1;
            }
            else if(pXmlElem.HasAttribute("Buy_Crystal"))
            {
                buyType     = BuyType.Mana;
                Amount      = XmlHelper.ReadFloatAttribute(pXmlElem, "Buy_Crystal");
                Cost        = -1;
            }
            else if(pXmlElem.HasAttribute("Buy_Protect"))
            {
                buyType     = BuyType.Shield;
                float[] pBuyProtect = XmlHelper.ReadFloatArrayAttribute(pXmlElem, "Buy_Protect");
                Amount      = pBuyProtect[1];
                Cost        = pBuyProtect[0];
            }
            else if(pXmlElem.HasAttribute("Buy_Builder"))
            {
                // Builder follows the same single-value pattern as Gold and Mana: the attribute is
                // the amount and Cost is -1.
                Amount = XmlHelper.ReadFloatAttribute(pXmlElem, "Buy_Builder");
                Cost = -1;
                buyType = BuyType.Builder;
            }
        }
        /// <summary>
        /// Id, PC_ID and Value are not included in this text.
        /// </summary>
        public override string ToString()
        {
            string str = " { ";

            str += "[ NameId2 = " + NameId2 + " ], ";
            str += "[ TextId = " + TextId + " ], ";
            str += "[ buyType = " + buyType.ToString() + " ], ";
            str += "[ Amount = " + Amount + " ], ";
            str += "[ Cost = " + Cost + " ], ";
            str += "[ Icon = " + Icon + " ] }";
            return str;
        }
    }
}
