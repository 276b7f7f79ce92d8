/*
 * Holds one corps buff record copied from a CorpsDataItem, plus two values that can be stored with
 * a random offset. The Set methods add a freshly drawn offset to the given value and remember it,
 * and the Get methods subtract it again, so a Get returns what the last Set received. Records made
 * by CreateWithData carry a zero offset, so Get returns the raw attribute.
 */
using System;
using JALVEDOR.CCMafia.Data;
namespace JALVEDOR.CCMafia.Consortia
{
	public class T_ConsortiaBuffInfo
	{
		public int BuffID;
		public int Level;
		public int GroupID;
		public int FrontID;
		public int MagicID;
		public int UpgradeMoney;
		public int CostMoney;
		public int Num;
		public int Buy_PersonalMoney;
		public int NameID;
		public int CommentID;
		public int ResourcesAddition;
		public int LowerHurt;
		public string ImageIcon;
		/// <summary>
		/// Holds the offset last added by SetResourcesAddition; it stays zero until that method is
		/// called.
		/// </summary>
		public int nRandomResourcesAddition;
		public int nRandomLowerHurt;
		public int CheckNum;

		/// <summary>
		/// Private, so only CreateWithData builds records.
		/// </summary>
		private T_ConsortiaBuffInfo()
		{
			Level = 1;
		}

		public static T_ConsortiaBuffInfo CreateWithData(CorpsDataItem data)
		{
			if(data == null)
			{
				return null;
			}
			T_ConsortiaBuffInfo info = new T_ConsortiaBuffInfo();
			// BuffID is read from the generic ID attribute, and CommentID below is read from
			// TextId.
			info.BuffID = data.GetAttribute(CorpsDataItem.Attribute.ID);
			info.Level = data.GetAttribute(CorpsDataItem.Attribute.Level);
			info.GroupID = data.GetAttribute(CorpsDataItem.Attribute.GroupID);
			info.FrontID = data.GetAttribute(CorpsDataItem.Attribute.FrontID);
			info.MagicID = data.GetAttribute(CorpsDataItem.Attribute.MagicID);
			info.UpgradeMoney = data.GetAttribute(CorpsDataItem.Attribute.UpgradeMoney);
			info.CostMoney = data.GetAttribute(CorpsDataItem.Attribute.CostMoney);
			info.Num = data.GetAttribute(CorpsDataItem.Attribute.Num);
			info.Buy_PersonalMoney = data.GetAttribute(CorpsDataItem.Attribute.Buy_PersonalMoney);
			info.NameID = data.GetAttribute(CorpsDataItem.Attribute.NameId);
			info.CommentID = data.GetAttribute(CorpsDataItem.Attribute.TextId);
			info.ResourcesAddition = data.GetAttribute(CorpsDataItem.Attribute.ResourcesAddition);
			info.LowerHurt = data.GetAttribute(CorpsDataItem.Attribute.LowerHurt);
			info.ImageIcon = data.ImageIcon;
			return info;
		}

		/// <summary>
		/// Example: after SetResourcesAddition(50) with offset r, the field holds 50 + r and this
		/// returns 50 + r - r = 50. Code that reads the public field directly sees the offset
		/// included.
		/// </summary>
		public int GetResourcesAddition()
		{
			return ResourcesAddition - nRandomResourcesAddition;
		}

		public int GetLowerHurt()
		{
			return LowerHurt - nRandomLowerHurt;
		}

		/// <summary>
		/// The offset is drawn again on each call, so the stored field differs between calls with
		/// the same value, while the Get result does not.
		/// </summary>
		public void SetResourcesAddition(int nValue)
		{
			nRandomResourcesAddition = UnityEngine.Random.Range(3024, -3037);
			ResourcesAddition = nValue + nRandomResourcesAddition;
		}

		/// <summary>
		/// Uses the same store-with-offset pattern as SetResourcesAddition, paired with
		/// GetLowerHurt.
		/// </summary>
		public void SetLowerHurt(int nValue)
		{
			nRandomLowerHurt = UnityEngine.Random.Range(1120, -1120);
			LowerHurt = nValue + nRandomLowerHurt;
		}
	}
}
