/*
 * Holds one corps level record. CreateWithData returns null for a null item and otherwise copies
 * five attributes and the icon name.
 */
using System;
using JALVEDOR.CCMafia.Data;
namespace JALVEDOR.CCMafia.Consortia
{
	public class T_ConsortiaLevelInfo
	{
		public int LeaguerNum;
		public int UpgradeMoney;
		public int Level;
		public int NameID;
		public int CommentID;
		public string ImageIcon;

		public T_ConsortiaLevelInfo()
		{
		}

		public static T_ConsortiaLevelInfo CreateWithData(CorpsDataItem data)
		{
			if(data == null)
			{
				return null;
			}
			T_ConsortiaLevelInfo info = new T_ConsortiaLevelInfo();
			info.NameID = data.GetAttribute(CorpsDataItem.Attribute.NameId);
			// CommentID is read from the TextId attribute.
			info.CommentID = data.GetAttribute(CorpsDataItem.Attribute.TextId);
			info.Level = data.GetAttribute(CorpsDataItem.Attribute.Level);
			info.UpgradeMoney = data.GetAttribute(CorpsDataItem.Attribute.UpgradeMoney);
			info.LeaguerNum = data.GetAttribute(CorpsDataItem.Attribute.LeaguerNum);
			info.ImageIcon = data.ImageIcon;
			return info;
		}
	}
}
