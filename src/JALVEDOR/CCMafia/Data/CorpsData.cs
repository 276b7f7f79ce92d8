/*
 * Holds the items of one corps kind, read from the List children of an XML element, and indexes
 * each item twice: by its ID attribute and by its Level attribute. The ID and level lookups return
 * null when the key is absent or Load has not yet run, while the group-and-level lookup scans
 * every item. Items lacking an ID or Level attribute are left out of the matching map.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class CorpsData
	{
		private Dictionary<int, CorpsDataItem> idCorpsMap;
		private Dictionary<int, CorpsDataItem> levelCorpsMap;
		
		public int KindID
		{
			get;
			protected set;
		}
		
		public Dictionary<int, CorpsDataItem> GetCorpLevelDataMap()
		{
			return this.levelCorpsMap;
		}

		public Dictionary<int, CorpsDataItem> GetCorpIDDataMap()
		{
			return this.idCorpsMap;
		}
		
		public CorpsDataItem GetCorpLevelData(int pLevel)
		{
			CorpsDataItem levelData = null;
			// Checking for a null map lets callers query before Load without an exception; asking
			// for level 3 when no item has Level 3 gives null.
			if (this.levelCorpsMap == null || !this.levelCorpsMap.ContainsKey(pLevel))
				return levelData;
			levelData = this.levelCorpsMap[pLevel];
			return levelData;
		}

		public CorpsDataItem GetCorpIDData(int pID)
		{
			CorpsDataItem levelData = null;
			if (this.idCorpsMap == null || !this.idCorpsMap.ContainsKey(pID))
				return levelData;
			levelData = this.idCorpsMap[pID];
			return levelData;
		}
		
		/// <summary>
		/// Unlike the other lookups, this one has no guard for a null map, so Load must have run;
		/// it returns an item whose GroupID and Level both match, or null.
		/// </summary>
		public CorpsDataItem GetCorpIDData(int pGroupID, int pLevel)
		{
			// A linear scan over the ID map, so items that share a Level key can still be found here.
			foreach(var pair in this.idCorpsMap)
			{
				var data = pair.Value;
				
				if (data != null && data.HasAttribute(CorpsDataItem.Attribute.GroupID) &&
				    data.HasAttribute(CorpsDataItem.Attribute.Level) &&
				    data.GetAttribute(CorpsDataItem.Attribute.GroupID) == pGroupID &&
				    data.GetAttribute(CorpsDataItem.Attribute.Level) == pLevel)
					return data;
			}
			return null;
		}
		
		public void Load(XmlElement pXmlElem)
		{
			this.KindID = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindID");
			this.levelCorpsMap = new Dictionary<int, CorpsDataItem>();
			this.idCorpsMap = new Dictionary<int, CorpsDataItem>();
			var childNodes = pXmlElem.ChildNodes;
			foreach (XmlNode childNode in childNodes)
			{
				if (childNode is XmlElement)
				{
					var childElement = (XmlElement)childNode;
					if (childElement.Name.Equals("List"))
					{
						var levelData = new CorpsDataItem();
						levelData.Load(childElement);
						// An item with both attributes lands in both maps; items sharing a Level
						// overwrite each other in the level map, so only the last of them is
						// reachable through GetCorpLevelData.
						if (levelData.HasAttribute(CorpsDataItem.Attribute.ID))
							this.idCorpsMap[levelData.GetAttribute(CorpsDataItem.Attribute.ID)] = levelData;
						if (levelData.HasAttribute(CorpsDataItem.Attribute.Level))
							this.levelCorpsMap[levelData.GetAttribute(CorpsDataItem.Attribute.Level)] = levelData;
					}
				}
			}
		}
	}
}
