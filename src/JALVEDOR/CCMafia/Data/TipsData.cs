/*
 * Holds one tip row, its own id and the id of its text, read from the "ID" and "TxtID" attributes.
 * A missing or unparseable attribute reads as 0.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public class TipsData
    {
        public int ID
        {
            get;
            protected set;
        }

        public int TxtID
        {
            get;
            protected set;
        }

        public void Load(XmlElement pXmlElem)
        {
            ID      = XmlHelper.ReadIntegerAttribute(pXmlElem, "ID");
            TxtID   = XmlHelper.ReadIntegerAttribute(pXmlElem, "TxtID");
        }

        public override string ToString()
        {
            string str = "{ ";
            str += "[ ID = " + ID + " ], ";
            str += "[ TxtID = " + TxtID + " ] }";

            return str;
        }
    }
}
