using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Sessions
{
	/// <summary>
	/// The resource buildings of a player's base, by their building data id: factories produce
	/// gold and crystal, vaults store them.
	/// </summary>
	public enum PlayerBuildingType
	{
		GoldFactory = (int)BuildingDataBag.BuildingType.GoldMine,
		CrystalFactory = (int)BuildingDataBag.BuildingType.ManaMine,
		GoldVault = (int)BuildingDataBag.BuildingType.GoldVault,
		CrystalVault = (int)BuildingDataBag.BuildingType.ManaVault
	}
}
