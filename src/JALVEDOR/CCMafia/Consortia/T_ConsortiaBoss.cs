/*
 * Holds one corps boss record, built from a CorpsDataItem by copying its attributes into public
 * fields.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
namespace JALVEDOR.CCMafia.Consortia
{
	public class T_ConsortiaBoss
	{
		public int ID;
		public int Level;
		public int FrontID;
		public int CostMoney;
		public int Time;
		public int[] HeroID;
		public int Honor;
		public int PosX;
		public int PosY;
		public int HP;
		public int NameID;
		/// <summary>
		/// Created empty in the constructor and not filled by CreateWithData, so readers get an
		/// empty list rather than null.
		/// </summary>
		public List<int> RankHonorInfos;

		/// <summary>
		/// Private, so records come only from CreateWithData. Level starts at 1 but is then
		/// overwritten from the item.
		/// </summary>
		private T_ConsortiaBoss()
		{
			Level = 1;
			RankHonorInfos = new List<int>();
		}

		/// <summary>
		/// Returns null for a null item; otherwise each field comes from one attribute. Assigning
		/// HeroID shares the item's array rather than copying its elements.
		/// </summary>
		public static T_ConsortiaBoss CreateWithData(CorpsDataItem data)
		{
			if(data == null)
			{
				return null;
			}
			T_ConsortiaBoss boss = new T_ConsortiaBoss();
			boss.ID = data.GetAttribute(CorpsDataItem.Attribute.ID);
			boss.Level = data.GetAttribute(CorpsDataItem.Attribute.Level);
			boss.FrontID = data.GetAttribute(CorpsDataItem.Attribute.FrontID);
			boss.CostMoney = data.GetAttribute(CorpsDataItem.Attribute.CostMoney);
			boss.Time = data.GetAttribute(CorpsDataItem.Attribute.Time);
			boss.HeroID = data.HeroID;
			boss.Honor = data.GetAttribute(CorpsDataItem.Attribute.Honor);
			boss.PosX = data.GetAttribute(CorpsDataItem.Attribute.PosX);
			boss.PosY = data.GetAttribute(CorpsDataItem.Attribute.PosY);
			boss.HP = data.GetAttribute(CorpsDataItem.Attribute.HP);
			boss.NameID = data.GetAttribute(CorpsDataItem.Attribute.NameId);
			return boss;
		}
	}
}
