/*
 * Keeps every building definition loaded from one XML document, keyed by building id. LoadFromXML
 * classifies each child element's Id with GetBuildingType and lets CreateBuildingData pick the
 * matching BuildingData<level type>; it then loads the entry and stores it. Lookups recover the
 * typed level array in two ways: through the same type-to-level-type mapping in
 * GetBuildingLevelDataArray, or through the typed Get*Data accessors, which cast. Those two
 * switches and the accessors' casts must stay in step, or lookups fail at runtime.
 */
using System.Xml;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.Data
{
	public class BuildingDataBag
	{
		private Dictionary<int, BaseBuildingData> buildingDataMap;

		public BuildingDataBag() {}
		
		/// <summary>
		/// Values 1 to 21 equal the ids of those buildings. Decoration, Debris and Unkown stand for
		/// whole id ranges or a fallback, as GetBuildingType shows.
		/// </summary>
		public enum BuildingType
		{
			TownHall = 1,  //城堡
			HeroAltar = 2, //英雄祭坛
			Barrack = 3,  //兵营 
			GoldMine = 4, //金矿 
			ManaMine = 5, //魔晶矿 
			GoldVault = 6,  //黄金保险箱 
			ManaVault = 7, //魔晶保险箱 
			WatchTower = 8, //了望塔
			ArcherTower = 9,  //弓箭塔
			MagicTower = 10, //魔法塔 
			Arena = 11, //竞技场 
			RelicHall = 12, //古物大厅 
			Wall = 13, //城墙 
			BombTrap = 14, //炸弹陷阱 
			HeroBase = 15, //英雄基地 
			TrainingCenter = 16, //训练中心 
			Tombstone = 17, //墓碑 
			CannonTower = 18, //加农炮 
			CC_LEGACY_DATA = 19,
			HeroTrap = 20, //英雄陷阱
			GuildHall = 21, //公会大厅
			
			//Ornament types...
			Decoration		= 101,
			Debris					= 201,
			
			FightClub				= 1000,
			
			Unkown = 9999
		};

		/// <summary>
		/// Ids 1-21 map straight to the member with that value; 101-200 give Decoration, 201-299
		/// Debris and 1000 FightClub. Anything else, such as 0, 22 or 300, gives Unkown. Example:
		/// 150 yields Decoration, and 19 yields CC_LEGACY_DATA.
		/// </summary>
		public static BuildingType GetBuildingType(int id) 
		{
			if (id >= 1 && id <= 21) //Caution!! should change it if the XXX_ID range is changed
				return (BuildingType) id;
			else if (id >= 101 && id < 201)
			{
				return BuildingType.Decoration;
			}
			else if (id >= 201 && id < 300) 
			{
				return BuildingType.Debris;
			}
			else if (id == 1000) return BuildingType.FightClub;
			
			return BuildingType.Unkown;
		}

		/// <summary>
		/// Throws KeyNotFoundException for an id that was not loaded, including ids classified as
		/// Unkown or CC_LEGACY_DATA, which LoadFromXML does not store.
		/// </summary>
		public BaseBuildingData GetBaseBuildingDataById(int pId)
		{
			return buildingDataMap[pId];
		}
		
		/// <summary>
		/// Chooses the level type from the id's BuildingType and unwraps the stored entry. Each
		/// case must name the same level type CreateBuildingData used, because ExtractLevelInfo
		/// needs an exact type match. CC_LEGACY_DATA and Unkown leave the result null.
		/// </summary>
		private GeneralBuildingLevelData[] GetBuildingLevelDataArray(int pId)
		{
			BaseBuildingData baseData = GetBaseBuildingDataById(pId);
			BuildingType bType = BuildingDataBag.GetBuildingType(pId);
			
			GeneralBuildingLevelData[] levelArray = null;
			switch (bType)
			{
			case BuildingType.TownHall:
				levelArray = ExtractLevelInfo<TownHallBuildingLevelData>(baseData);
				break;
			case BuildingType.HeroAltar:
				levelArray = ExtractLevelInfo<HeroAltarBuildingLevelData>(baseData);
				break;
			case BuildingType.Barrack:
				levelArray = ExtractLevelInfo<BarrackBuildingLevelData>(baseData);
				break;
			case BuildingType.GoldMine:
			case  BuildingType.ManaMine:
				levelArray = ExtractLevelInfo<MineBuildingLevelData>(baseData);
				break;
			case  BuildingType.WatchTower:
			case  BuildingType.ArcherTower:
			case  BuildingType.MagicTower:
			case  BuildingType.BombTrap:
			case  BuildingType.CannonTower:
			case  BuildingType.HeroTrap:
				levelArray = ExtractLevelInfo<TowerBuildingLevelData>(baseData);
				break;
			case BuildingType.HeroBase:
				levelArray = ExtractLevelInfo<HeroBaseBuildingLevelData>(baseData);
				break;
			case BuildingType.Arena:
			case BuildingType.Wall:
			case BuildingType.TrainingCenter:
			case BuildingType.FightClub:
				levelArray = ExtractLevelInfo<DefendableBuildingLevelData>(baseData);
				break;
			case BuildingType.RelicHall:
				levelArray = ExtractLevelInfo<MagicStoreBuildingLevelData>(baseData);
				break;
			case BuildingType.Tombstone:
			case BuildingType.Decoration:
				levelArray = ExtractLevelInfo<GeneralBuildingLevelData>(baseData);
				break;
			case BuildingType.GuildHall:
				levelArray = ExtractLevelInfo<GuildHallBuildingLevelData>(baseData);
				break;
			case BuildingType.Debris:
				levelArray = ExtractLevelInfo<DebrisBuildingLevelData>(baseData);;
				break;
			case BuildingType.GoldVault:
			case BuildingType.ManaVault:
				levelArray = ExtractLevelInfo<StorageBuildingLevelData>(baseData);
				break;
			case BuildingType.CC_LEGACY_DATA:
				break;
			}
			
			return levelArray;
		}

		//lvl 从0开始 
		public GeneralBuildingLevelData GetBuildingLevelData(int pId, int pLvl)
		{
			BaseBuildingData baseData = GetBaseBuildingDataById(pId);
			GeneralBuildingLevelData[] levelArray = GetBuildingLevelDataArray(pId);
			// Building level n sits at index n - 1, mirroring how BuildingData.Load places levels;
			// a pLvl at or past the level count throws IndexOutOfRangeException.
			return levelArray[pLvl];
		}

		public int GetBuildingLevelCount(int pId)
		{
			return GetBuildingLevelDataArray(pId).Length;
		}

		/// <summary>
		/// The as-cast gives null unless pBaseData is exactly BuildingData&lt;LvlInfo&gt;. A
		/// BuildingData of a base or derived level type does not match, since generic classes are
		/// not covariant.
		/// </summary>
		public static LvlInfo[] ExtractLevelInfo<LvlInfo>(BaseBuildingData pBaseData) where LvlInfo : GeneralBuildingLevelData, new()
		{
			BuildingData<LvlInfo> dataNode = pBaseData as BuildingData<LvlInfo>;
			return dataNode.Levels;
		}
		
		/// <summary>
		/// Read from the root element's attributes by LoadFromXML, not from any building entry.
		/// </summary>
		public string XXName { get; protected set; }
		public int Thread1 { get; protected set; }
		public int Thread2 { get; protected set; }
		public int Thread3 { get; protected set; }
		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);
			XmlElement rootElem = doc.DocumentElement;
			
			XXName = XmlHelper.ReadStringAttribute(rootElem, "XXName");
			Thread1 = XmlHelper.ReadIntegerAttribute(rootElem, "Thread1");
			Thread2 = XmlHelper.ReadIntegerAttribute(rootElem, "Thread2");
			Thread3 = XmlHelper.ReadIntegerAttribute(rootElem, "Thread3");
			
			XmlNodeList childNodes = rootElem.ChildNodes;
			// Clearing instead of replacing keeps the same dictionary, so key collections already
			// returned by GetBuildingIds show the new contents. A reload also drops buildings
			// missing from the new XML.
			if (buildingDataMap != null) buildingDataMap.Clear();
			else buildingDataMap = new Dictionary<int, BaseBuildingData>();
			
			foreach (XmlNode node in childNodes)
			{
				if (node is XmlElement)
				{
					XmlElement childElem = (XmlElement)node;
					
					// Every element child is treated as a building, whatever its name; its Id
					// decides the container type before Load reads the rest.
					int buildingId = XmlHelper.ReadIntegerAttribute(childElem, "Id");
					BuildingType bType = GetBuildingType(buildingId);
					
					BaseBuildingData bData = CreateBuildingData(bType);
					
					// Null for CC_LEGACY_DATA and Unkown ids, which are skipped.
					if (bData != null)
					{
						bData.Load(childElem);
						// Keyed by the Id that Load reads again; a repeated Id replaces the
						// earlier entry.
						buildingDataMap[bData.ID] = bData;
					}
					else 
					{
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the dictionary's live key view, not a copy, so it follows later loads.
		/// </summary>
		public System.Collections.Generic.ICollection<int> GetBuildingIds()
		{
			return buildingDataMap.Keys;
		}
		
		/// <summary>
		/// Arena, Wall, TrainingCenter and FightClub share DefendableBuildingLevelData, and the six
		/// towers and traps share TowerBuildingLevelData. CC_LEGACY_DATA and Unkown return null,
		/// which LoadFromXML treats as skip.
		/// </summary>
		private BaseBuildingData CreateBuildingData(BuildingType bType)
		{
			BaseBuildingData buildData = null;
			switch (bType)
			{
			case BuildingType.TownHall:
				buildData = new BuildingData<TownHallBuildingLevelData>();
				break;
			case BuildingType.HeroAltar:
				buildData = new BuildingData<HeroAltarBuildingLevelData>();
				break;
			case BuildingType.Barrack:
				buildData = new BuildingData<BarrackBuildingLevelData>();
				break;
			case BuildingType.GoldMine:
			case  BuildingType.ManaMine:
				buildData = new BuildingData<MineBuildingLevelData>();
				break;
			case  BuildingType.WatchTower:
			case  BuildingType.ArcherTower:
			case  BuildingType.MagicTower:
			case  BuildingType.BombTrap:
			case  BuildingType.CannonTower:
			case  BuildingType.HeroTrap:
				buildData = new BuildingData<TowerBuildingLevelData>();
				break;
			case BuildingType.HeroBase:
				buildData = new BuildingData<HeroBaseBuildingLevelData>();
				break;
			case BuildingType.Arena:
			case BuildingType.Wall:
			case BuildingType.TrainingCenter:
				buildData = new BuildingData<DefendableBuildingLevelData>();
				break;
			case BuildingType.RelicHall:
				buildData = new BuildingData<MagicStoreBuildingLevelData>();
				break;
			case BuildingType.Tombstone:
			case BuildingType.Decoration:
				buildData = new BuildingData<GeneralBuildingLevelData>();
				break;
			case BuildingType.GuildHall:
				buildData = new BuildingData<GuildHallBuildingLevelData>();
				break;
			case BuildingType.Debris:
				buildData = new BuildingData<DebrisBuildingLevelData>();
				break;
			case BuildingType.GoldVault:
			case BuildingType.ManaVault:
				buildData = new BuildingData<StorageBuildingLevelData>();
				break;
			case BuildingType.FightClub:
				buildData = new BuildingData<DefendableBuildingLevelData>();
				break;
			case BuildingType.CC_LEGACY_DATA:
				break;
			}
			
			return buildData;
		}

		/// <summary>
		/// The typed accessors below use the enum value as the key (TownHall is key 1) and cast. A
		/// missing entry throws KeyNotFoundException, and a different level type throws
		/// InvalidCastException.
		/// </summary>
		public BuildingData<TownHallBuildingLevelData>  GetTownHallData()
		{
			return (BuildingData<TownHallBuildingLevelData>)buildingDataMap[(int)BuildingType.TownHall];
		}

		public BuildingData<HeroAltarBuildingLevelData> GetHeroAltarData()
		{
			return (BuildingData<HeroAltarBuildingLevelData>)buildingDataMap[(int)BuildingType.HeroAltar];
		}

		public BuildingData<BarrackBuildingLevelData> GetBarrackData()
		{
			return (BuildingData<BarrackBuildingLevelData>)buildingDataMap[(int)BuildingType.Barrack];
		}

		public BuildingData<MineBuildingLevelData> GetGoldMineData()
		{
			return (BuildingData<MineBuildingLevelData>)buildingDataMap[(int)BuildingType.GoldMine];
		}

		public BuildingData<MineBuildingLevelData> GetManalMineData()
		{
			return (BuildingData<MineBuildingLevelData>)buildingDataMap[(int)BuildingType.ManaMine];
		}

		public BuildingData<TowerBuildingLevelData> GetHeroTrapData()
		{
			return (BuildingData<TowerBuildingLevelData>)buildingDataMap[(int)BuildingType.HeroTrap];
		}

		public BuildingData<TowerBuildingLevelData> GetBombTrapData()
		{
			return (BuildingData<TowerBuildingLevelData>)buildingDataMap[(int)BuildingType.BombTrap];
		}

		public BuildingData<TowerBuildingLevelData> GetMagicTowerTrapData()
		{
			return (BuildingData<TowerBuildingLevelData>)buildingDataMap[(int)BuildingType.MagicTower];
		}

		public BuildingData<TowerBuildingLevelData> GetArcherTowerTrapData()
		{
			return (BuildingData<TowerBuildingLevelData>)buildingDataMap[(int)BuildingType.ArcherTower];
		}

		public BuildingData<TowerBuildingLevelData> GetWatchTowerTrapData()
		{
			return (BuildingData<TowerBuildingLevelData>)buildingDataMap[(int)BuildingType.WatchTower];
		}

		public BuildingData<TowerBuildingLevelData> GetCannonTowerTrapData()
		{
			return (BuildingData<TowerBuildingLevelData>)buildingDataMap[(int)BuildingType.CannonTower];
		}

		public BuildingData<DefendableBuildingLevelData> GetTrainingCenterData()
		{
			return (BuildingData<DefendableBuildingLevelData>)buildingDataMap[(int)BuildingType.TrainingCenter];
		}

		public BuildingData<HeroBaseBuildingLevelData> GetHeroBaseData()
		{
			return (BuildingData<HeroBaseBuildingLevelData>)buildingDataMap[(int)BuildingType.HeroBase];
		}

		public BuildingData<DefendableBuildingLevelData> GetWallData()
		{
			return (BuildingData<DefendableBuildingLevelData>)buildingDataMap[(int)BuildingType.Wall];
		}

		public BuildingData<DefendableBuildingLevelData> GetArenaData()
		{
			return (BuildingData<DefendableBuildingLevelData>)buildingDataMap[(int)BuildingType.Arena];
		}
		
		public BuildingData<MagicStoreBuildingLevelData> GetRelicHallhData()
		{
			return (BuildingData<MagicStoreBuildingLevelData>)buildingDataMap[(int)BuildingType.RelicHall];
		}

		//Decoration, Debris, etc
		public BuildingData<GeneralBuildingLevelData> GetDecorationData(int pPropId)
		{
			// Takes the concrete id, e.g. 150 rather than Decoration's 101, because every id from
			// 101 to 200 is stored under its own key.
			return (BuildingData<GeneralBuildingLevelData>)buildingDataMap[(int)pPropId];
		}

		public BuildingData<GeneralBuildingLevelData> GetTombstoneData()
		{
			return (BuildingData<GeneralBuildingLevelData>)buildingDataMap[(int)BuildingType.Tombstone];
		}

		public BuildingData<GuildHallBuildingLevelData> GetGuildData()
		{
			return (BuildingData<GuildHallBuildingLevelData>)buildingDataMap[(int)BuildingType.GuildHall];
		}
		
		public BuildingData<DebrisBuildingLevelData> GetDebrisData(int pDebrisData)
		{
			// Works like GetDecorationData for ids 201-299, which LoadFromXML stores as
			// BuildingData<DebrisBuildingLevelData>.
			return (BuildingData<DebrisBuildingLevelData>)buildingDataMap[(int)pDebrisData];
		}

		public BuildingData<StorageBuildingLevelData> GetGoldStorageData()
		{
			return (BuildingData<StorageBuildingLevelData>)buildingDataMap[(int)BuildingType.GoldVault];
		}

		public BuildingData<StorageBuildingLevelData> GetManaStorageData()
		{
			return (BuildingData<StorageBuildingLevelData>)buildingDataMap[(int)BuildingType.ManaVault];
		}
	}
}
