/*
 * Keeps cash-reward and extended-task gift entries in two dictionaries keyed by each entry's Id,
 * plus a claimable count and a bar-building flag. The Update methods insert or overwrite by Id,
 * and the GetById methods return null for unknown IDs. The map getters hand out the live
 * dictionaries.
 */
using System.Collections.Generic;


namespace JALVEDOR.CCMafia.SharedData
{
	public class GiftBoxData
	{
		public const string GIFT_BOX_DATA_ID = "JALVEDOR.SharedData.GiftBoxData";
		private Dictionary<int, CashRewardSharedData> CashRewardSharedDataMap;
		private Dictionary<int, ExtendTaskSharedData> ExtendTaskSharedDataMap;
		private int dataCountCanBeGained;
		private bool hasBarBuilding;

		public GiftBoxData()
		{
			this.CashRewardSharedDataMap = new Dictionary<int, CashRewardSharedData>();
			this.ExtendTaskSharedDataMap = new Dictionary<int, ExtendTaskSharedData>();
			this.dataCountCanBeGained = 0;
		}

		/// <summary>
		/// Stores the count as given; nothing here derives it from the maps.
		/// </summary>
		public void UpdateNewDataNeedClaim(int pCount )
		{
			this.dataCountCanBeGained = pCount;
		}

		/// <summary>
		/// Only ever sets the flag to true; nothing here resets it, not even Clear.
		/// </summary>
		public void SetHasBarBuilding()
		{
			this.hasBarBuilding = true;
		}

		public bool HasBarBuilding
		{
			get
			{
				return this.hasBarBuilding;
			}
		}

		public int DataCountCanBeGained
		{
			get
			{
				return this.dataCountCanBeGained;
			}
		}

		public void Clear()
		{
			// The claimable count and the bar flag survive Clear.
			this.CashRewardSharedDataMap.Clear();
			this.ExtendTaskSharedDataMap.Clear();
		}

		public void ClearCashRewardSharedData()
		{
			this.CashRewardSharedDataMap.Clear();
		}

		public void ClearExtendTaskSharedDataData()
		{
			this.ExtendTaskSharedDataMap.Clear();
		}

		public int GetCashRewardCount()
		{
			return this.CashRewardSharedDataMap.Count;
		}

		public int GetExtendTaskCount()
		{
			return this.ExtendTaskSharedDataMap.Count;
		}

		public CashRewardSharedData GetCashRewardSharedDataById(int pId)
		{
			CashRewardSharedData data = null;
			if (this.CashRewardSharedDataMap.ContainsKey(pId))
			{
				data = this.CashRewardSharedDataMap[pId];
			}
			return data;
		}

		public ExtendTaskSharedData GetExtendTaskSharedDataById(int pId)
		{
			ExtendTaskSharedData data = null;
			if (this.ExtendTaskSharedDataMap.ContainsKey(pId))
			{
				data = ExtendTaskSharedDataMap[pId];
			}
			return data;
		}

		/// <summary>
		/// True only for an Id present in the cash-reward map; CheckHasTask does the same for
		/// tasks.
		/// </summary>
		public bool CheckHasReward(int pId)
		{
			return this.CashRewardSharedDataMap.ContainsKey(pId);
		}

		public Dictionary<int, CashRewardSharedData> GetCashRewardSharedDataMap()
		{
			return this.CashRewardSharedDataMap;
		}

		public Dictionary<int, ExtendTaskSharedData> GetExtendTaskSharedDataMap()
		{
			return this.ExtendTaskSharedDataMap;
		}

		public bool CheckHasTask(int pId)
		{
			return this.ExtendTaskSharedDataMap.ContainsKey(pId);
		}

		public void UpdateExtendTaskSharedData(ExtendTaskSharedData pData)
		{
			// A later entry with the same Id replaces the earlier one.
			this.ExtendTaskSharedDataMap[pData.Id] = pData;
		}

		public void UpdateCashRewardSharedData(CashRewardSharedData pData)
		{
			this.CashRewardSharedDataMap[pData.Id] = pData;
		}
	}
}
