/*
 * Loads the shipped XML tables from the streaming assets folder straight into their data bags,
 * without booting the game. It checks known rows: barrack build and upgrade costs, times and town
 * hall condition; soldier stats by level and dependency; and text lookup by id.
 */
using System.IO;
using JALVEDOR.CCMafia.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Rules read from the tables shipped in src/StreamingAssets/GameData/Xmls.</summary>
	public class ShippedTableTests
	{
		static string Table(string pName)
		{
			return File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "GameData", "Xmls", pName));
		}

		[Fact]
		public void BuildingUpgradeCostAndTimeFollowTheLevel()
		{
			BuildingDataBag buildings = new BuildingDataBag();
			buildings.LoadFromXML(Table("Building.xml"));
			int barrack = (int)BuildingDataBag.BuildingType.Barrack;
			// Level 0 holds the cost and time to build, and level 1 those of the first upgrade
			// along with its requirement.
			GeneralBuildingLevelData build = buildings.GetBuildingLevelData(barrack, 0);
			GeneralBuildingLevelData upgrade = buildings.GetBuildingLevelData(barrack, 1);
			Assert.Equal(BuildingUpgradeCost.CurrencyType.Crystal, build.UpgradeCost.Currency);
			Assert.Equal(200, build.UpgradeCost.Amount);
			Assert.Equal(30, build.UpgradeTime);
			Assert.Equal(1000, upgrade.UpgradeCost.Amount);
			Assert.Equal(300, upgrade.UpgradeTime);
			Assert.Equal((int)BuildingDataBag.BuildingType.TownHall, upgrade.UpgradeCondition.BuildingId);
			Assert.Equal(1, upgrade.UpgradeCondition.BuildingLevel);
		}

		[Fact]
		public void SoldierStatsFollowTheLevel()
		{
			SoldierDataBag soldiers = new SoldierDataBag();
			soldiers.LoadFromXML(Table("Soldier.xml"));
			Assert.Equal(100, soldiers.GetSoldierLevelData(1, 0).HP);
			Assert.Equal(120, soldiers.GetSoldierLevelData(1, 1).HP);
			Assert.Equal(13, soldiers.GetSoldierLevelData(1, 9).Attack);
			Assert.Equal(1, soldiers.GetSoldierData(2).SoldierDependency.SoldierId);
		}

		[Fact]
		public void TextIsFoundById()
		{
			TextDataBag texts = new TextDataBag();
			texts.LoadFromXML(Table("Text_EN.xml"));
			Assert.Equal("Town Hall", texts.GetTextEntry(10001).Text);
			// An unknown id returns the shared NotFound entry rather than null or an exception.
			Assert.Same(TextDataEntry.NotFound, texts.GetTextEntry(999999));
		}
	}
}
