/*
 * Loads one typed group of text entries from an XML element, keyed by entry id. Every entry is
 * also registered in a dictionary shared with the other groups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
    public class TextData
    {
        private Dictionary<int, TextDataEntry> textEntryData;

        public int Type
        {
            get;
            protected set;
        }

        public string TypeTxt
        {
            get;
            protected set;
        }

        /// <summary>
        /// Each call starts a fresh per-group dictionary. Only "List" children with an "Id"
        /// attribute are read. An id seen twice keeps the later entry in both dictionaries, so
        /// across groups the shared dictionary holds the entry from whichever group loaded last.
        /// </summary>
        public void Load(XmlElement pXmlElem, Dictionary<int, TextDataEntry> pGlobalEntryData)
        {
            this.Type = XmlHelper.ReadIntegerAttribute(pXmlElem, "Type");
            this.TypeTxt = XmlHelper.ReadStringAttribute(pXmlElem, "TypeTxt", string.Empty);

            this.textEntryData = new Dictionary<int, TextDataEntry>();

            foreach (XmlNode childNode in pXmlElem.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    XmlElement childElem = childNode as XmlElement;

                    if (childElem.Name.Equals("List") && childElem.HasAttribute("Id"))
                    {
                        TextDataEntry textEntry = new TextDataEntry();
                        textEntry.Load(childElem);

                        if (!this.textEntryData.ContainsKey(textEntry.Id) && pGlobalEntryData.ContainsKey(textEntry.Id))
                        { 
                        }

                        this.textEntryData[textEntry.Id] = textEntry;
                        pGlobalEntryData[textEntry.Id] = textEntry;
                    }
                }
            }
        }
    }
}
