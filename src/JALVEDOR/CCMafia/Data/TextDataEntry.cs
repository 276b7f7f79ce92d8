/*
 * An id and text pair read from an XML element, plus a shared sentinel returned when a lookup
 * finds nothing.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public class TextDataEntry
    {
        /// <summary>
        /// Sentinel with id -1; all callers share this one instance.
        /// </summary>
        static public readonly TextDataEntry NotFound = new TextDataEntry(-1, "## Not found ##");

        public int Id
        {
            get;
            protected set;
        }

        public string Text
        {
            get;
            protected set;
        }

        public TextDataEntry()
        { 
        }

        private TextDataEntry(int pId, string pText)
        { 
            this.Id     = pId;
            this.Text   = pText;
        }

        /// <summary>
        /// Reads "Id" and "Txt"; a missing Txt leaves the text empty. The public parameterless
        /// constructor serves this loading path.
        /// </summary>
        public void Load(XmlElement pXmlElem)
        {
            Id      = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id");
            Text    = XmlHelper.ReadStringAttribute(pXmlElem, "Txt", string.Empty);
        }

        public override string ToString()
        {
            string str = " { ";
            str += "[ Id = " + Id + " ], ";
            str += "[ Text = " + Text + " ] }";

            return str;
        }
    }
}
