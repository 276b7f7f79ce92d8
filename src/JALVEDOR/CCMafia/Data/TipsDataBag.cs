/*
 * Loads all tips from an XML document into an array indexed by tip id minus one.
 */
using System;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public class TipsDataBag
    {
        public TipsData[] Tips
        {
            get;
            protected set;
        }

        public void LoadFromXML(string pXmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(pXmlString);

            XmlElement rootElem = doc.DocumentElement;

            // The array is sized by the number of List children, so ids must run from 1 to that
            // count. Three tips with ids 1, 2 and 3 fill slots 0, 1 and 2; an id of 4 would fall
            // outside the array.
            int numChildren = XmlHelper.CountChildElements(rootElem, "List", XmlHelper.NameComparison.Equals);

            this.Tips = new TipsData[numChildren];

            foreach (XmlNode childNode in rootElem.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElem = childNode as XmlElement;

                    if (childElem.Name.Equals("List"))
                    {
                        TipsData tipData = new TipsData();
                        tipData.Load(childElem);

                        this.Tips[tipData.ID - 1] = tipData;
                    }
                }
            }
        }
    }
}
