/*
 * Builds lookup tables of corps configuration records from GameData's CorpsData bag, turning each
 * raw item into a typed record for levels, buffs, jobs, banners and bosses. The constructor
 * captures the bag and creates the five empty maps, then InitData fills each map in turn. Create
 * and Instance both build and fill the single instance on first use, so every later caller shares
 * the same maps.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
namespace JALVEDOR.CCMafia.Consortia
{
    public class ConsortiaAllData
	{
		/// <summary>
		/// Each member's integer value is the id passed to GetCorpData, so reordering or inserting
		/// members changes which table each loader reads.
		/// </summary>
		public enum ConsortiaKindsId
		{
			eConsortiaLevelInfo,//等级
			eConsortiaBuffInfo,//Buff
			eConsortiaJob,//权限
			eCorpsBannerInfo,//头像
			eConsortiaBoss//军团BOSS
			
		}
		
		
		private static ConsortiaAllData instance = null;
		
		public Dictionary<int,T_ConsortiaLevelInfo> consortiaLevelInfoMap;
		public Dictionary<int,T_CorpsBannerInfo> consortiaBannerInfoMap;
		public Dictionary<int,T_ConsortiaBuffInfo> consortiaBuffInfoMap;
		public Dictionary<int,T_ConsortiaJob> consortiaJobMap;
		public Dictionary<int,T_ConsortiaBoss> consortiaBossMap;
		
		
		/// <summary>
		/// Private, so instances come only through Create or Instance. The bag is read here, before
		/// any loader runs, because every loader depends on it.
		/// </summary>
		private ConsortiaAllData()
		{
			data = GameData.Instance.CorpsData;
			
			consortiaLevelInfoMap = new Dictionary<int, T_ConsortiaLevelInfo>();
			consortiaBannerInfoMap = new Dictionary<int, T_CorpsBannerInfo>();
			consortiaBuffInfoMap = new Dictionary<int, T_ConsortiaBuffInfo>();
			consortiaJobMap = new Dictionary<int, T_ConsortiaJob>();
			consortiaBossMap = new Dictionary<int,T_ConsortiaBoss>();
			
		}

        /// <summary>
        /// Holds the bag taken at construction. When it is null, every loader skips its work and
        /// the maps stay empty.
        /// </summary>
        private CorpsDataBag data { get; set; }
		
		/// <summary>
		/// Performs the same lazy build as Instance. Calling it early only moves the loading cost
		/// to a chosen moment, and later calls do nothing.
		/// </summary>
		public static void Create()
        {
			if (instance == null)
            {
				instance = new ConsortiaAllData();
				instance.InitData();
			}
				
		}

		public static ConsortiaAllData Instance
        {
			get
            {
				if (instance == null)
                {
					instance = new ConsortiaAllData();
					instance.InitData();
				}
				return instance;
			}
		}
		
		
		/// <summary>
		/// Fills the five maps one after another. It runs only once, right after construction.
		/// </summary>
		private void InitData()
        {
			LoadConsortiaLevelInfo();
			LoadConsortiaBuffInfo();
			LoadConsortiaJob();
			LoadCorpsBannerInfo();
			LoadConsortiaBoss();
			
		}
		
		/// <summary>
		/// Unlike the other loaders, this one reads GetCorpLevelDataMap, so its keys come from the
		/// level-keyed map rather than the id map. Items are stored by indexer, so a repeated key
		/// keeps the last item.
		/// </summary>
		private void LoadConsortiaLevelInfo()
        {
			if(data != null)
            {
				CorpsData corp = data.GetCorpData((int)ConsortiaKindsId.eConsortiaLevelInfo);
				if(corp != null)
                {
					Dictionary<int,CorpsDataItem> dic = corp.GetCorpLevelDataMap();
					if(dic != null)
                    {
						foreach(KeyValuePair<int,CorpsDataItem> item in dic)
                        {
							consortiaLevelInfoMap[item.Key] = T_ConsortiaLevelInfo.CreateWithData(item.Value);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Reads the eConsortiaBuffInfo table through its id map. A null table or map leaves
		/// consortiaBuffInfoMap empty without error.
		/// </summary>
		private void LoadConsortiaBuffInfo()
        {
			if(data != null)
            {
				CorpsData corp = data.GetCorpData((int)ConsortiaKindsId.eConsortiaBuffInfo);
				if(corp != null)
                {
					Dictionary<int,CorpsDataItem> dic = corp.GetCorpIDDataMap();
					if(dic != null)
                    {
						foreach(KeyValuePair<int,CorpsDataItem> item in dic)
                        {
							consortiaBuffInfoMap[item.Key] = T_ConsortiaBuffInfo.CreateWithData(item.Value);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Follows the same pattern as the buff loader for the eConsortiaJob table.
		/// </summary>
		private void LoadConsortiaJob()
        {
			if(data != null)
            {
				CorpsData corp = data.GetCorpData((int)ConsortiaKindsId.eConsortiaJob);
				if(corp != null)
                {
					Dictionary<int,CorpsDataItem> dic = corp.GetCorpIDDataMap();
					if(dic != null)
                    {
						foreach(KeyValuePair<int,CorpsDataItem> item in dic)
                        {
							consortiaJobMap[item.Key] = T_ConsortiaJob.CreateWithData(item.Value);
						}
					}
				}
			}
		}
		
		private void LoadCorpsBannerInfo()
        {
			if(data != null)
            {
				CorpsData corp = data.GetCorpData((int)ConsortiaKindsId.eCorpsBannerInfo);
				if(corp != null)
                {
					Dictionary<int,CorpsDataItem> dic = corp.GetCorpIDDataMap();
					if(dic != null)
                    {
						foreach(KeyValuePair<int,CorpsDataItem> item in dic)
                        {
							consortiaBannerInfoMap[item.Key] = T_CorpsBannerInfo.CreateWithData(item.Value);
						}
					}
				}
			}
		}
		
		private void LoadConsortiaBoss()
        {
			if(data != null)
            {
				CorpsData corp = data.GetCorpData((int)ConsortiaKindsId.eConsortiaBoss);
				if(corp != null)
                {
					Dictionary<int,CorpsDataItem> dic = corp.GetCorpIDDataMap();
					if(dic != null)
                    {
						foreach(KeyValuePair<int,CorpsDataItem> item in dic)
                        {
							consortiaBossMap[item.Key] = T_ConsortiaBoss.CreateWithData(item.Value);
						}
					}
				}
			}
		}
		
	}
}
