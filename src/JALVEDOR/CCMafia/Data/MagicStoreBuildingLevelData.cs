/*
 * Loads a magic store level: the defense and general fields through the base loader, then
 * MaxBuyMagicKind.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class MagicStoreBuildingLevelData : DefendableBuildingLevelData
	{
		public int MaxBuyMagicKind
		{
			get;
			protected set;
		}
		
		public override void Load (XmlElement pElem)
		{
			base.Load(pElem);

			this.MaxBuyMagicKind = XmlHelper.ReadIntegerAttribute(pElem, "MaxBuyMagicKind");
		}
	}
}
