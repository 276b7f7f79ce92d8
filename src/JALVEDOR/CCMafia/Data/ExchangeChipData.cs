/*
 * Reads one exchange entry's ID, Name and HeroChipNum from attributes of an XML element through
 * XmlHelper; Load is virtual, so a subclass can override it to read more attributes.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class ExchangeChipData
	{
		public ExchangeChipData()
		{
		}

		public string Name { get; protected set; }

		public int ID { get; protected set; }

		public int HeroChipNum { get; protected set; }
		
		public virtual void Load(XmlElement pXmlElem)
		{
			ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "ID");
			Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name");
			HeroChipNum = XmlHelper.ReadIntegerAttribute(pXmlElem, "HeroChipNum");
		}
	}
}
