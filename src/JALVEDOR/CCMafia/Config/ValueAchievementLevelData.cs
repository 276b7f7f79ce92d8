using System.Xml;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Config
{
	/// <summary>
	/// An achievement level reached when a counted value gets to AchievedValue.
	/// </summary>
	public class ValueAchievementLevelData
	{
		public int AchievedValue { get; protected set; }

		/// <summary>
		/// The hero the level grants, 0 for none.
		/// </summary>
		public int SkillId { get; protected set; }

		public int TextId { get; protected set; }

		public AchievementReward Reward { get; protected set; }

		public void Load(XmlElement pXmlElem)
		{
			AchievedValue = XmlHelper.ReadIntegerAttribute(pXmlElem, "AchievedValue");
			SkillId = XmlHelper.ReadIntegerAttribute(pXmlElem, "SkillId", 0);
			TextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
			Reward = new AchievementReward();
			Reward.Load(pXmlElem);
		}
	}
}
