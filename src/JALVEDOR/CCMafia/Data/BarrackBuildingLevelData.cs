/*
 * Reads one barrack level from XML: the general and defense fields through the base loader, then
 * the Soldiers_Total_Number attribute.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class BarrackBuildingLevelData : DefendableBuildingLevelData
	{
		public int SoldiersTotalNumber
		{
			get;
			protected set;
		}
		
		public override void Load(XmlElement pElem)
		{
			base.Load(pElem);

			this.SoldiersTotalNumber = XmlHelper.ReadIntegerAttribute(pElem, "Soldiers_Total_Number");
		}
	}
}
