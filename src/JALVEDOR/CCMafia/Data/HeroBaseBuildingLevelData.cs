/*
 * Loads a hero base level: the defense and general fields through the base loader, then the
 * HeroAddin attribute.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroBaseBuildingLevelData : DefendableBuildingLevelData
	{
		public int HeroAddin
		{
			get;
			protected set;
		}
		
		public override void Load (XmlElement pElem)
		{
			base.Load(pElem);
			this.HeroAddin = XmlHelper.ReadIntegerAttribute(pElem, "HeroAddin");
		}
	}
}
