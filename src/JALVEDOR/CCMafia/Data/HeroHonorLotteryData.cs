/*
 * Reads one honor-cost row from an XML element's attributes: a 1-based Number and the Honor cost
 * for that row.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroHonorLotteryData
	{
		public HeroHonorLotteryData()
		{
		}
		
		public int Number { get; protected set; }
		public int Honor { get; protected set; }
		
		
		public virtual void Load(XmlElement pXmlElem)
		{
			this.Number = XmlHelper.ReadIntegerAttribute(pXmlElem, "Number");
			this.Honor = XmlHelper.ReadIntegerAttribute(pXmlElem, "Honor");
		}
	}
}
