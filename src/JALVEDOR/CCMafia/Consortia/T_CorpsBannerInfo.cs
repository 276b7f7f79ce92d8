/*
 * Holds one banner record. Cash stays 0 when the item has no Cash attribute, and a null item
 * yields null.
 */
using System;
using JALVEDOR.CCMafia.Data;
namespace JALVEDOR.CCMafia.Consortia
{
	public class T_CorpsBannerInfo
	{
		public int BannerID;
		public int Cash;
		public string ImageIcon;

		public T_CorpsBannerInfo()
		{
		}

		public static T_CorpsBannerInfo CreateWithData(CorpsDataItem data)
		{
			if(data == null)
			{
				return null;
			}
			T_CorpsBannerInfo info = new T_CorpsBannerInfo();
			info.Cash = 0;
			info.BannerID = data.GetAttribute(CorpsDataItem.Attribute.ID);
			if(data.HasAttribute(CorpsDataItem.Attribute.Cash))
			{
				info.Cash = data.GetAttribute(CorpsDataItem.Attribute.Cash);
			}
			info.ImageIcon = data.ImageIcon;
			return info;
		}
	}
}
