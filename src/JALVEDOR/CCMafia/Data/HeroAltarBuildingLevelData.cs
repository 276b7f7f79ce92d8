/*
 * Loads a hero altar level: the defense and general fields through the base loaders, then the
 * Hero_Max_Number and Resurrection attributes of the same element.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroAltarBuildingLevelData : DefendableBuildingLevelData
	{
		public int HeroMaxNumber
		{
			get;
			protected set;
		}
		
		public int Resurrection
		{
			get;
			protected set;
		}
		
		public override void Load (XmlElement pElem)
		{
			base.Load(pElem);

			this.HeroMaxNumber = XmlHelper.ReadIntegerAttribute(pElem, "Hero_Max_Number");
			this.Resurrection = XmlHelper.ReadIntegerAttribute(pElem, "Resurrection");
		}
	}
}
