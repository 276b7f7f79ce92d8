/*
 * Describes the enhancement part of a hero skill: an ActionType with a Value, applied to targets
 * chosen by type, selection, count and range. Parse returns null when the element lacks
 * Enhance_Action; otherwise it reads targeting with the same fallbacks as the buffer and
 * timed-damage parts and widens a negative range to the map-wide constant. ToString formats the
 * values for HeroSkillData.DebugPrint.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroSkillEnhancementData
	{
		public HeroSkillEnhancementData()
		{
		}

		public enum ActionType
		{
            RestoreHp    = 0,
            DealDamage   = 1,
            DamageByMaxHp = 2,
		}

		public HeroSkillTargetType TargetType { get; protected set; }
		public HeroSkillTargetSelection TargetSelection { get; protected set; }
		public int TargetCount { get; protected set; }
		public int Range { get; protected set; }
		public ActionType Action { get; protected set; }
		public int Value { get; protected set; }

		public static HeroSkillEnhancementData Parse(XmlElement pElem)
		{
			HeroSkillEnhancementData data = null;
			
			if (pElem.HasAttribute("Enhance_Action"))
			{				
				data = new HeroSkillEnhancementData();

				data.TargetType = (HeroSkillTargetType) XmlHelper.ReadIntegerAttribute(pElem, "Enhance_Target_Type", 0);
				data.TargetSelection = (HeroSkillTargetSelection) XmlHelper.ReadIntegerAttribute(pElem, "Enhance_Target_Selection", -1);
				data.TargetCount = XmlHelper.ReadIntegerAttribute(pElem, "Enhance_Target_Count", 1);
				data.Range = XmlHelper.ReadIntegerAttribute(pElem, "Enhance_Range", -1);
				// Value and Action are read without a fallback argument, unlike the targeting
				// fields above.
				data.Value = XmlHelper.ReadIntegerAttribute(pElem, "Enhance_Value");
				// The cast is not range-checked, so a number outside 0 to 2 is kept as an
				// undefined ActionType.
				data.Action = (ActionType) XmlHelper.ReadIntegerAttribute(pElem, "Enhance_Action");
				
				// Same replacement of negative ranges with 10000 as in the buffer and timed-damage
				// parts.
				if (data.Range < 0)
				{
					data.Range = HeroSkillData.RANGE_BIGGER_THAN_THE_MAP;
				}
			}
			
			return data;
		}

		public override string ToString()
		{
			string lMessage = "HeroSkillEnhancementData = { ";
			lMessage += "[ TargetType = " + TargetType + " ], ";
			lMessage += "[ TargetSelection = " + TargetSelection + " ], ";
			lMessage += "[ TargetCount = " + TargetCount + " ], ";
			lMessage += "[ Range = " + Range + " ], ";
			lMessage += "[ Action = " + Action + " ], ";
			lMessage += "[ Value = " + Value + " ] }";

			return lMessage;
		}
	}
}
