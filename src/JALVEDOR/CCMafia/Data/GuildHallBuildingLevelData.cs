/*
 * Loads a guild hall level: the magic store, defense and general fields through the base loaders,
 * then Soldiers_Total_Number.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class GuildHallBuildingLevelData: MagicStoreBuildingLevelData
	{
		public int SoldiersTotalNumber
		{
			get;
			protected set;
		}
		
		public override void Load (XmlElement pElem)
		{
			base.Load(pElem);
			
			this.SoldiersTotalNumber = XmlHelper.ReadIntegerAttribute(pElem, "Soldiers_Total_Number");
		}
	}
}
