/*
 * Reads one skill level row from XML: the Level attribute loses its first two characters before
 * parsing, so "xx3" yields 3, and Exp is the base threshold that HeroSkillLevelsDataBag scales by
 * hero quality.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroSkillLevelsData
	{
		public HeroSkillLevelsData()
		{
		}
		
		#region Properties
		public int Level { get; protected set; }
		public int Exp { get; protected set; }
		public string Comments { get; protected set; }
		#endregion
		
		#region Initialization
		public virtual void Load(XmlElement pXmlElem)
		{
			string levelString = XmlHelper.ReadStringAttribute(pXmlElem, "Level");
			levelString = levelString.Substring(2);
			this.Level = int.Parse(levelString);
			this.Exp = XmlHelper.ReadIntegerAttribute(pXmlElem, "Exp");
			this.Comments = XmlHelper.ReadStringAttribute(pXmlElem, "Comments");
		}
		#endregion
	}
}
