/*
 * Loads every hero-binding entry from XML and answers which level comes next for a given building
 * type, hero quality and experience.
 */
using System; 
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class BuildingBindHeroDataBag 
	{
		private BuildingBindHeroData[] bindHeroData;

		public BuildingBindHeroDataBag() {}
		
		/// <summary>
		/// Uses the first entry whose Type1 and Type2 match, then walks its levels in array order
		/// while experience reaches each Exp. With Exp 100, 300 and 600 and experience 350, it
		/// stops at index 2 and returns the 600 level. Experience of 600 or more returns null, as
		/// does having no matching entry.
		/// </summary>
		public BuildingBindHeroLevelData GetBuildingBindHeroLevelInfoNext(int buildingType, int heroQuality, int experience)
		{
			int startLevel = 0;
			for(int i = 0; i < bindHeroData.Length; i++)
			{
				if(bindHeroData[i].Type1 != buildingType)
					continue;
				else
					if(bindHeroData[i].Type2 != heroQuality)
						continue;
					else 
					{
						while( startLevel < bindHeroData[i].LevelData.Length && experience >= bindHeroData[i].LevelData[startLevel].Exp )
						{
							startLevel++;
						}
						if (startLevel >= bindHeroData[i].LevelData.Length)
							return null;
						return bindHeroData[i].LevelData[startLevel];
					}
			}
			return null;
		}
		

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);
			XmlElement rootElem = doc.DocumentElement;
			
			int size = XmlHelper.CountChildElements(rootElem, "List", XmlHelper.NameComparison.Equals);
			bindHeroData = new BuildingBindHeroData[size];
			
			XmlNodeList childNodes = rootElem.ChildNodes;
			foreach (XmlNode node in childNodes)
			{
				if (node is XmlElement)
				{
					XmlElement childElem = (XmlElement)node;
					if (childElem.Name.Equals("List"))
					{
						BuildingBindHeroData data = new BuildingBindHeroData();
						data.Load(childElem);
						// Stored at index ID itself rather than ID - 1, so IDs must run from 0 to
						// count - 1.
						bindHeroData[data.ID] = data;
					}
				}
			}
		}
	}
}
