/*
 * Reads one achievement level from an XML element: the building id, the level it must reach, a
 * text id, and a reward that AchievementReward loads from the same element.
 */
using System.Xml;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Config
{
	/// <summary>
	/// An achievement level reached by raising a building to a level.
	/// </summary>
	public class BuildingAchievementLevelData
	{
		public int BuildId { get; protected set; }

		public int BuildLevel { get; protected set; }

		public int TextId { get; protected set; }

		public AchievementReward Reward { get; protected set; }

		public void Load(XmlElement pXmlElem)
		{
			BuildId = XmlHelper.ReadIntegerAttribute(pXmlElem, "BuildId");
			BuildLevel = XmlHelper.ReadIntegerAttribute(pXmlElem, "BuildLevel");
			TextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
			// Each Load makes a new reward, so loading again replaces the old one instead of
			// merging into it.
			Reward = new AchievementReward();
			Reward.Load(pXmlElem);
		}
	}
}
