/*
 * Maps building index IDs to their MSG_BUILDINGBINDHERO records. AddBuildingBindHero and
 * ModifyBuildingBindHero both insert or overwrite the entry in the same way.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
	public class BuildingBindHeroesData
	{
		private const string PREFIX = "JALVEDOR.CCMafia.SharedData.BuildingBindHerosData.";
		public const string BUILDING_BIND_HERO = "JALVEDOR.CCMafia.SharedData.BuildingBindHerosData.BUILDING_BIND_HERO";
		private Dictionary<int, MSG_BUILDINGBINDHERO> buildingBindHeroesMap;

		public BuildingBindHeroesData()
		{
			this.buildingBindHeroesMap = new Dictionary<int, MSG_BUILDINGBINDHERO>();
		}

		public void Clear()
		{
			this.buildingBindHeroesMap.Clear();
		}

		public MSG_BUILDINGBINDHERO GetBuildingBindHeroInfoByID(int pBuildingIndexID)
		{
			MSG_BUILDINGBINDHERO result = new MSG_BUILDINGBINDHERO();
			result.Init();
			if (this.buildingBindHeroesMap.ContainsKey(pBuildingIndexID))
			{
				result = this.buildingBindHeroesMap[pBuildingIndexID];
			}
			else
			{
				// An unknown building gets an Init-ed record stamped with the requested ID, so
				// callers never receive null. The ushort cast wraps IDs above 65535.
				result.BuildingIndexId = (ushort)pBuildingIndexID;
			}
			return result;
		}

		public void ModifyBuildingBindHero(int pBuildingIndexID, MSG_BUILDINGBINDHERO pData)
		{
			this.buildingBindHeroesMap[pBuildingIndexID] = pData;
		}

		public void AddBuildingBindHero(int pBuildingIndexID, MSG_BUILDINGBINDHERO pData)
		{
			this.buildingBindHeroesMap[pBuildingIndexID] = pData;
		}
	}
}
