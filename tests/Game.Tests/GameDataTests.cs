/*
 * Loads every game data table asynchronously and, once IsLoaded is set, checks one count or entry
 * per table: town hall levels, soldiers, a text lookup, heroes, magic, dungeons, achievements,
 * arena roads and sound channels.
 */
using JALVEDOR.CCMafia.Data;
using Xunit;

namespace Game.Tests
{
	public class GameDataTests
	{
		[Fact]
		public void GameDataLoadsEveryTableFromStreamingAssets()
		{
			GameData data = GameData.Instance;
			data.LoadAsynchronous();
			Frames.Until(() => data.IsLoaded);
			Assert.Equal(3, data.BuildingData.GetBuildingLevelCount((int)BuildingDataBag.BuildingType.TownHall));
			Assert.Equal(12, data.SoldierData.SoldierData.Length);
			Assert.Equal("Town Hall", data.Textdata.GetTextEntry(data.BuildingData.GetTownHallData().NameId).Text);
			Assert.NotNull(data.HeroData.GetHeroData(441));
			Assert.NotNull(data.MagicData.GetMagicData(0));
			Assert.NotNull(data.DungenData.GetDungeonBattle(1));
			Assert.NotEmpty(data.AchievementData.GetAchievementDataMap());
			Assert.Equal(3, data.ArenaRoadData.GetRoad(2).Path.Length);
			Assert.Equal(1, data.soundFXChannelData.GetAllChannels()["Battle_Drop_Unit"]);
		}
	}
}
