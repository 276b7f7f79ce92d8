/*
 * Loads storage levels and, by inheritance, mine levels. Each Load runs its base first, so a mine
 * reads the general, defense and storage fields, then productivity and resource type, all from one
 * element.
 */
using System;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class StorageBuildingLevelData : DefendableBuildingLevelData
	{
		public int StorageAmount
		{
			get;
			protected set;
		}
		
		public override void Load(XmlElement pElem)
		{
			base.Load(pElem);

			this.StorageAmount = XmlHelper.ReadIntegerAttribute(pElem, "Resources_Stored");
		}
	}

	public class MineBuildingLevelData: StorageBuildingLevelData
	{
		public ResourceType Type
		{
			get;
			protected set;
		}
		
		public int Productivity
		{
			get;
			protected set;
		}

		public override void Load(XmlElement pElem)
		{
			base.Load(pElem);
			this.Productivity = XmlHelper.ReadIntegerAttribute(pElem, "Resource_Productivity");
			int t = XmlHelper.ReadIntegerAttribute(pElem, "Resource_Type");
			// Resource_Type 0 maps to Gold and 1 to Crystal; any other number gives Unknown
			// instead of failing.
			switch(t)
			{
			case 0:
				this.Type = ResourceType.Gold;
				break;
			case 1:
				this.Type = ResourceType.Crystal;
				break;
			default:
				this.Type = ResourceType.Unknown;
				break;
			}
		}
	}
}
