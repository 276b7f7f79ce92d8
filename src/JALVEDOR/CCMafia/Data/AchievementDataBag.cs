using System.Collections.Generic;
using System.Xml;
using JALVEDOR.CCMafia.Config;

namespace JALVEDOR.CCMafia.Data
{
	/// <summary>
	/// The achievements and their levels, from Achievement.xml. Format: the root holds one
	/// &lt;List KindId NameId ImageIcon Hide&gt; per achievement; inside it each level is either
	/// &lt;Building BuildId BuildLevel TextId Currency Amount/&gt; (reached by raising building
	/// BuildId to BuildLevel) or &lt;Value AchievedValue SkillId TextId Currency Amount/&gt;
	/// (reached at a counted value). Currency is Honor or Gold; levels keep their file order.
	/// </summary>
	public class AchievementDataBag
	{
		private Dictionary<int, BaseAchievementData> achievementDataMap;
		private Dictionary<int, List<BuildingAchievementLevelData>> buildingLevelDataMap;
		private Dictionary<int, List<ValueAchievementLevelData>> valueLevelDataMap;

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);

			achievementDataMap = new Dictionary<int, BaseAchievementData>();
			buildingLevelDataMap = new Dictionary<int, List<BuildingAchievementLevelData>>();
			valueLevelDataMap = new Dictionary<int, List<ValueAchievementLevelData>>();

			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				XmlElement listElem = node as XmlElement;
				if (listElem == null || listElem.Name != "List")
				{
					continue;
				}
				BaseAchievementData data = new BaseAchievementData();
				data.Load(listElem);
				List<BuildingAchievementLevelData> buildingLevels = new List<BuildingAchievementLevelData>();
				List<ValueAchievementLevelData> valueLevels = new List<ValueAchievementLevelData>();
				foreach (XmlNode levelNode in listElem.ChildNodes)
				{
					XmlElement levelElem = levelNode as XmlElement;
					if (levelElem == null)
					{
						continue;
					}
					if (levelElem.Name == "Building")
					{
						BuildingAchievementLevelData level = new BuildingAchievementLevelData();
						level.Load(levelElem);
						buildingLevels.Add(level);
					}
					else if (levelElem.Name == "Value")
					{
						ValueAchievementLevelData level = new ValueAchievementLevelData();
						level.Load(levelElem);
						valueLevels.Add(level);
					}
				}
				achievementDataMap[data.KindId] = data;
				buildingLevelDataMap[data.KindId] = buildingLevels;
				valueLevelDataMap[data.KindId] = valueLevels;
			}
		}

		/// <summary>
		/// Every achievement, keyed by KindId.
		/// </summary>
		public Dictionary<int, BaseAchievementData> GetAchievementDataMap()
		{
			return achievementDataMap;
		}

		/// <summary>
		/// The building levels of the achievement; empty when it has none.
		/// </summary>
		public List<BuildingAchievementLevelData> GetBuildingAchievementLevelDataList(BaseAchievementData pData)
		{
			return buildingLevelDataMap[pData.KindId];
		}

		/// <summary>
		/// The value levels of the achievement; empty when it has none.
		/// </summary>
		public List<ValueAchievementLevelData> GetValueAchievementLevelDataList(BaseAchievementData pData)
		{
			return valueLevelDataMap[pData.KindId];
		}
	}
}
