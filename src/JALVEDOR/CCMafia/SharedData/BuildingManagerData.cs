/*
 * Holds data-key constants that all begin with the PREFIX text, plus two small structs. One pairs
 * a built count with a maximum, and the other pairs a building index ID with a completion
 * timestamp. The class itself has no state or methods.
 */
namespace JALVEDOR.CCMafia.SharedData
{
	public class BuildingManagerData
	{
		private const string PREFIX = "JALVEDOR.CCMafia.SharedData.BuildingManagerData.";
		public const string AVAILABLE_STORE_BUILDINGS = "JALVEDOR.CCMafia.SharedData.BuildingManagerData.AVAILABLE_STORE_BUILDINGS";
		public const string BUILDINGS_LEVEL_TABLE = "JALVEDOR.CCMafia.SharedData.BuildingManagerData.BUILDINGS_LEVEL_TABLE";
		public const string NEXT_BUILDING_TO_BE_COMPLETED = "JALVEDOR.CCMafia.SharedData.BuildingManagerData.NEXT_BUILDING_TO_BE_COMPLETED";
		public const string PLAYERS_ARMY_CAMP_IDS = "JALVEDOR.CCMafia.SharedData.BuildingManagerData.PLAYERS_ARMY_CAMP_IDS";
		public struct ShopBuildingInfo
		{
			public int builtCount;
			public int buildingMax;
		}
		public struct BuildingUpgradeInfo
		{
			public int indexId;
			public int completedTimeStamp;
		}
	}
}
