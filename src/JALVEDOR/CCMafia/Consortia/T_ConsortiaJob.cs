/*
 * Holds one corps job record; DonateMoney defaults to 0 when the item lacks that attribute.
 */
using System;
using JALVEDOR.CCMafia.Data;
namespace JALVEDOR.CCMafia.Consortia
{
	public class T_ConsortiaJob
	{
		public int ID;
		public int DonateMoney;
		public int NameID;

		public T_ConsortiaJob()
		{
		}

		public static T_ConsortiaJob CreateWithData(CorpsDataItem data)
		{
			if(data == null)
			{
				return null;
			}
			T_ConsortiaJob job = new T_ConsortiaJob();
			job.DonateMoney = 0;
			job.ID = data.GetAttribute(CorpsDataItem.Attribute.ID);
			// Checked first so that a missing attribute keeps the 0 set above instead of reading
			// an absent value.
			if(data.HasAttribute(CorpsDataItem.Attribute.DonateMoney))
			{
				job.DonateMoney = data.GetAttribute(CorpsDataItem.Attribute.DonateMoney);
			}
			job.NameID = data.GetAttribute(CorpsDataItem.Attribute.NameId);
			return job;
		}
	}
}
