/*
 * Parses a level table from an XML string: the root attributes Name, Num and Start, then each
 * child whose name starts with List becomes a HeroLevelsData keyed by its parsed level. Lookups
 * return null for levels not in the table, and the count is the number of distinct levels.
 * LoadFromXML must run before either query, since it creates the map.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroLevelsDataBag
	{
		private Dictionary<int, HeroLevelsData> heroLevelsDataMap;

		
		public HeroLevelsDataBag()
		{
		}
		
				
		public string Name { get; protected set; }
		public int Num { get; protected set; }
		public int Start { get; protected set; }
		
		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lXmlDocument = new XmlDocument();
			lXmlDocument.XmlResolver = null;
			lXmlDocument.LoadXml(pXmlString);
			XmlElement lXmlElem = lXmlDocument.DocumentElement;
				this.Name = XmlHelper.ReadStringAttribute(lXmlElem, "Name", string.Empty);
				this.Num = XmlHelper.ReadIntegerAttribute(lXmlElem, "Num");
				this.Start = XmlHelper.ReadIntegerAttribute(lXmlElem, "Start");
				// The map is rebuilt on every load, so a second LoadFromXML replaces earlier rows
				// rather than merging with them.
				this.heroLevelsDataMap = new Dictionary<int, HeroLevelsData>();
				
				XmlNodeList lChildNodeList = lXmlElem.ChildNodes;
				foreach (XmlNode lChildNode in lChildNodeList)
				{
				if (lChildNode is XmlElement)
					{
					XmlElement lChildXmlElement = (XmlElement)lChildNode;
						// StartsWith accepts names such as List or List1, unlike the exact match
						// used for the honor lottery table.
						if (lChildXmlElement.Name.StartsWith("List"))
						{
						HeroLevelsData lHeroLevelsData = new HeroLevelsData();
							lHeroLevelsData.Load(lChildXmlElement);
						// A repeated level overwrites the earlier row, so the count can be lower
						// than the number of List elements.
						this.heroLevelsDataMap[lHeroLevelsData.Level] = lHeroLevelsData;
						}
					}
				}
		}
		
		
		public int GetHeroLevelsCount()
		{
			return this.heroLevelsDataMap.Count;
		}
		
		
		public HeroLevelsData GetHeroLevelsData(int pLevel)
		{
			if (this.heroLevelsDataMap.ContainsKey(pLevel))
			{
				return this.heroLevelsDataMap[pLevel];
			}
			return null;
		}
	}
}
