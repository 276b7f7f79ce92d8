/*
 * Parses a table of destroyed-building assets, where each child element gives a level, type and
 * asset name. Rows whose Type is Vehicle become the single vehicle entry, and all other rows go
 * into a map keyed by level. The getters read that state, so LoadFromXML has to run before any of
 * them.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class DestroyedBuildingBag
	{
		private Dictionary<int, DestroyedBuilding> destroyedBuildingDataMap;

		private DestroyedBuilding destroyedVehicle;

		public string Name
		{
			get;
			protected set;
		}

		
		public void LoadFromXML(string pXmlString)
		{
			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			var rootElement = xmlDoc.DocumentElement;
			this.Name = XmlHelper.ReadStringAttribute(rootElement, "TableName");
			var childNodes = rootElement.ChildNodes;
			// Clearing rather than replacing keeps the same dictionary, so key collections handed
			// out earlier show the new table, and levels from an earlier load do not linger.
			if (destroyedBuildingDataMap != null)
			{
				destroyedBuildingDataMap.Clear();
			}
			else
			{
				destroyedBuildingDataMap = new Dictionary<int, DestroyedBuilding>();
			}
			
			foreach (XmlNode childNode in childNodes)
			{
				if (childNode is XmlElement)
				{
					var childElement = (XmlElement)childNode;
					// Every child element is read whatever its name, not only List rows.
					var building = new DestroyedBuilding();

					var levelStr = XmlHelper.ReadStringAttribute(childElement, "Level");
					// A non-numeric Level makes int.Parse throw and stops the load partway.
					building.Level = int.Parse(levelStr);
					building.Type = XmlHelper.ReadStringAttribute(childElement, "Type");
					building.AssetName = XmlHelper.ReadStringAttribute(childElement, "AssetName");

					// Two non-vehicle rows with the same Level keep only the later one; with
					// several Vehicle rows, the last one wins.
					if(building.Type != "Vehicle")
					{
						destroyedBuildingDataMap[building.Level] = building;
					}
					else
					{
						this.destroyedVehicle = building;
					}
				}
			}
		}
		
		public DestroyedBuilding GetDestroyedBuildingByLevel(int pLevel)
		{
			// Throws KeyNotFoundException for a level not in the table.
			return destroyedBuildingDataMap[pLevel];
		}
		
		public ICollection<int> GetDestroyedBuildingIds()
		{
			return this.destroyedBuildingDataMap.Keys;
		}
		
		public DestroyedBuilding GetDestroyedVehicle()
		{
			return this.destroyedVehicle;
		}
	}

	public class DestroyedBuilding
	{
		public int Level;
		public string Type;
		public string AssetName;
	}
}
