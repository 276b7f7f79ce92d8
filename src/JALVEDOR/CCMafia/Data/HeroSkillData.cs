/*
 * Holds one hero skill row: its identity and display attributes plus three optional effect parts
 * (enhancement, buffer and timed damage), all parsed from the same XML element. Each part's Parse
 * returns null unless its own key attribute is present, so a skill may carry any combination of
 * the three. DebugPrint writes the whole record, including the parts that are present, to the
 * Unity log.
 */
using System.Xml;

using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroSkillData
	{
		public const int RANGE_BIGGER_THAN_THE_MAP = 10000;

		public HeroSkillData()
		{
		}
	
		public int Id { get; protected set; }
		public string Name { get; protected set; }
		public int NameId { get; protected set; }
		public int TextId { get; protected set; }
		public int Mark { get; protected set; }
		public int Level { get; protected set; }
		public string Icon { get; protected set; }
		public HeroSkillEnhancementData Enhance { get; protected set; }
		public HeroSkillBufferData Buffer { get; protected set; }
		public HeroSkillTimedDamageData TimedDamage { get; protected set; }
				
		public void Load(XmlElement pXmlElem)
		{
			this.Id = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id", 0);
			this.Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name", string.Empty);
			this.NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId");
			this.TextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
			this.Mark = XmlHelper.ReadIntegerAttribute(pXmlElem, "Mark");
			// The XML name is Lvl; HeroSkillDataBag uses this 1-based level to place the skill in
			// its per-Mark slots.
			this.Level = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lvl");
			this.Icon = XmlHelper.ReadStringAttribute(pXmlElem, "Icon", string.Empty);
			
			// The key attributes are Enhance_Action, Buffer_Type and Magic_Value; each part reads
			// its own prefixed attributes from this same element.
			this.Enhance = HeroSkillEnhancementData.Parse(pXmlElem);
			this.Buffer = HeroSkillBufferData.Parse(pXmlElem);
			this.TimedDamage = HeroSkillTimedDamageData.Parse(pXmlElem);
		}
		
		public void DebugPrint()
		{
		string lMessage = "{ ";
			lMessage += "[ Id = " + this.Id + " ], ";
			lMessage += "[ Name = " + this.Name + " ], ";
			lMessage += "[ NameId = " + this.NameId + " ], ";
			lMessage += "[ TextId = " + this.TextId + " ], ";
			lMessage += "[ Mark = " + this.Mark + " ], ";
			lMessage += "[ Lvl = " + this.Level + " ]";

			// Absent parts are left out, and each present part is appended on a new line through
			// its own ToString.
			if (this.Enhance != null)
			{	
				lMessage += ", \n[ " + Enhance + " ]";
			}

			if (this.Buffer != null)
			{	
				lMessage += ", \n[ " + Buffer + " ]";
			}

			if (this.TimedDamage != null)
			{
				lMessage += ", \n[ " + TimedDamage + " ]";
			}
			
			lMessage +="}";
			
			Debug.Log(lMessage);
		}
	}
}
