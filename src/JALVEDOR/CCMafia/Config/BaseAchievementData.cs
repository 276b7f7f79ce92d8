using System.Xml;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Config
{
	/// <summary>
	/// One achievement; its levels are kept by AchievementDataBag.
	/// </summary>
	public class BaseAchievementData
	{
		public int KindId { get; protected set; }

		public int NameId { get; protected set; }

		public string ImageIcon { get; protected set; }

		/// <summary>
		/// "1" shows the achievement in the gift box.
		/// </summary>
		public string Hide { get; protected set; }

		public void Load(XmlElement pXmlElem)
		{
			KindId = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindId");
			NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId");
			ImageIcon = XmlHelper.ReadStringAttribute(pXmlElem, "ImageIcon");
			Hide = XmlHelper.ReadStringAttribute(pXmlElem, "Hide");
		}
	}
}
