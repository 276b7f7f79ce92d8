/*
 * Parses the dungeon table: the root holds the name and counters, and each child element whose
 * name starts with Ectype becomes an EctypeData keyed by KindID. All of a dungeon's battles are
 * also copied into one flat map keyed by battle ID. The lookups return null for unknown IDs, but
 * LoadFromXML must have created the maps first.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class DungenDataBag
	{
		private Dictionary<int, EctypeData> ectypeDataMap;
		
		private Dictionary<int, EctypeItemData> ectypeItemDataMap;
		
		public string Name
		{
			get;
			protected set;
		}

		public int CD
		{
			get;
			protected set;
		}

		public int Cash
		{
			get;
			protected set;
		}

		public int DungenNum
		{
			get;
			protected set;
		}
		
		public ICollection<int> GetDungeonIds()
		{
			return ectypeDataMap.Keys;
		}
		
		public ICollection<int> GetDungeonBattleIds()
		{
			return ectypeItemDataMap.Keys;
		}
		
		public EctypeData GetDungeon(int pId)
		{
			if (this.ectypeDataMap.ContainsKey(pId))
				return this.ectypeDataMap[pId];
			return null;
		}
		
		public EctypeItemData GetDungeonBattle(int pId)
		{
			if (this.ectypeItemDataMap.ContainsKey(pId))
				return this.ectypeItemDataMap[pId];
			return null;
		}

		public void LoadFromXML(string pXmlString)
		{
			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			var rootElement = xmlDoc.DocumentElement;
			this.Name = XmlHelper.ReadStringAttribute(rootElement, "Name", string.Empty);
			this.DungenNum = XmlHelper.ReadIntegerAttribute(rootElement, "DungenNum", 0);
			this.CD = XmlHelper.ReadIntegerAttribute(rootElement, "CD", 0);
			this.Cash = XmlHelper.ReadIntegerAttribute(rootElement, "Cash", 0);
			// Both maps are rebuilt on each load, so key collections returned earlier by
			// GetDungeonIds or GetDungeonBattleIds still show the old contents.
			this.ectypeDataMap = new Dictionary<int, EctypeData>();
			ectypeItemDataMap = new Dictionary<int, EctypeItemData>();
			var childNodes = rootElement.ChildNodes;
			foreach (XmlNode childNode in childNodes)
			{
				if (childNode is XmlElement)
				{
					var childElement = (XmlElement)childNode;
					// A prefix match, so names such as Ectype1 and Ectype2 all qualify.
					if (childElement.Name.StartsWith("Ectype"))
					{
						var ectypeData = new EctypeData();
						ectypeData.Load(childElement);
						this.ectypeDataMap[ectypeData.KindID] = ectypeData;
						
						// Battle IDs are merged across dungeons, so when two dungeons use the same
						// battle ID, the dungeon read later owns it in this map.
						foreach(var kvp in ectypeData.GetData())
						{
							ectypeItemDataMap[kvp.Key] = kvp.Value;
						}
					}
				}
			}
		}
		
		public DungenDataBag()
		{
		}
	}
}
