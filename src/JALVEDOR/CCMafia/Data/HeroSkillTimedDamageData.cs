/*
 * Describes the timed part of a hero skill, parsed when the skill element has a Magic_Value
 * attribute and null otherwise. It reads targeting with the same fallbacks as the enhancement and
 * buffer parts, plus a fixed and a variable value, an Interval and a RepeatCount.
 */
using System.Xml;


namespace JALVEDOR.CCMafia.Data
{
	public class HeroSkillTimedDamageData
	{
		public HeroSkillTimedDamageData()
		{
		}

		public HeroSkillTargetType TargetType { get; protected set; }
		public HeroSkillTargetSelection TargetSelection { get; protected set; }
		public int TargetCount { get; protected set; }
		public int Range { get; protected set; }
		public int FixedValue { get; protected set; }
		public int Value { get; protected set; }
		/// <summary>
		/// Interval and RepeatCount have public setters, unlike the other properties, so code
		/// outside this class can change them after parsing.
		/// </summary>
		public int Interval { get; set; }
		public int RepeatCount { get; set; }

		
		public static HeroSkillTimedDamageData Parse(XmlElement pElem)
		{
			HeroSkillTimedDamageData data = null;
			
			if (pElem.HasAttribute("Magic_Value"))
			{				
				data = new HeroSkillTimedDamageData();

				data.TargetType = (HeroSkillTargetType) XmlHelper.ReadIntegerAttribute(pElem, "Magic_Target_Type", 0);
				data.TargetSelection = (HeroSkillTargetSelection) XmlHelper.ReadIntegerAttribute(pElem, "Magic_Target_Selection", -1);
				data.TargetCount = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Target_Count", 1);
				data.Range = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Range", -1);
				data.Value = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Value");
				// FixedValue, Value, Interval and RepeatCount are read without a fallback
				// argument.
				data.FixedValue = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Fixed_Value");
				data.Interval = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Interval");
				data.RepeatCount = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Count");
				
				// Negative ranges, including the -1 fallback, become
				// HeroSkillData.RANGE_BIGGER_THAN_THE_MAP, as in the other two parts.
				if (data.Range < 0)
				{
					data.Range = HeroSkillData.RANGE_BIGGER_THAN_THE_MAP;
				}
			}
			
			return data;
		}
		
		public override string ToString()
		{
			string lMessage = "HeroSkillTimedDamageData = { ";
			lMessage += "[ TargetType = " + TargetType + " ], ";
			lMessage += "[ TargetSelection = " + TargetSelection + " ], ";
			lMessage += "[ TargetCount = " + TargetCount + " ], ";
			lMessage += "[ Range = " + Range + " ], ";
			lMessage += "[ RepeatCount = " + RepeatCount + " ], ";
			lMessage += "[ Interval = " + Interval + " ], ";
			lMessage += "[ FixedValue = " + FixedValue + " ], ";
			lMessage += "[ Value = " + Value + " ] }";

			return lMessage;
		}
	}
}
