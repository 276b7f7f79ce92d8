/*
 * Parses one hero-binding entry: its ID (taken from the NameId attribute), the two type keys that
 * BuildingBindHeroDataBag matches on, and an array of per-level data.
 */
using System; 
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{

	public class BuildingBindHeroData
	{

		public BuildingBindHeroData() {}
		
		public int ID { get; protected set; }
		public int Type1{ get; protected set; }
		public int Type2{ get; protected set; }
		public BuildingBindHeroLevelData[] LevelData { get; protected set; }
		
		public virtual void Load(XmlElement pXmlElem)
		{
			ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId");
			Type1 =  XmlHelper.ReadIntegerAttribute(pXmlElem, "Type1");
			Type2 = XmlHelper.ReadIntegerAttribute(pXmlElem, "Type2");
			
			XmlNodeList childList = pXmlElem.ChildNodes;
			int size = XmlHelper.CountChildElements(pXmlElem, "List", XmlHelper.NameComparison.Equals);
			LevelData = new BuildingBindHeroLevelData[size];
			foreach (XmlNode childNode in childList)
			{
				if (childNode is XmlElement)
				{
					XmlElement childElem = (XmlElement)childNode;
					if (childElem.Name.Equals("List"))
					{
						BuildingBindHeroLevelData lvlData = new BuildingBindHeroLevelData();
						lvlData.Load(childElem);
						// Slots each level by its Level value, so Levels must run from 1 to the
						// List count: Level 3 lands at index 2, a gap leaves a null slot, and an
						// out-of-range Level throws.
						LevelData[lvlData.Level - 1] = lvlData;
					}
				}
			}
		}
	}
}
