/*
 * Describes the buffer part of a hero skill, parsed from the same XML element as the rest of the
 * skill. Parse returns null when the element has no Buffer_Type attribute; otherwise it fills in
 * targeting, value and duration and turns the Buffer_Type integer array into one BufferType per
 * entry. IsAttackingType classifies each type, using the sign of the value for some types, and the
 * string helpers format the parsed data for logging.
 */
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroSkillBufferData
	{
		public HeroSkillBufferData()
		{
		}
	
		public enum BufferType
		{
        	ReceivedDamage    = 0,
        	AttackSpeed       = 1,
        	MoveSpeed         = 2,
        	AttackPower       = 3,
			Coma              = 4,
		}
		
		public HeroSkillTargetType TargetType { get; protected set; }
		public HeroSkillTargetSelection TargetSelection { get; protected set; }
		public int TargetCount { get; protected set; }
		public int Range { get; protected set; }
		public BufferType[] Type { get; protected set; }
		public int Value { get; protected set; }
		public int Duration { get; protected set; }

		public static HeroSkillBufferData Parse(XmlElement pElem)
		{
			HeroSkillBufferData data = null;
			
			if (pElem.HasAttribute("Buffer_Type"))
			{				
				data = new HeroSkillBufferData();

				// Missing targeting attributes fall back to target type 0, selection -1 and a
				// count of 1.
				data.TargetType = (HeroSkillTargetType) XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Target_Type", 0);
				data.TargetSelection = (HeroSkillTargetSelection) XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Target_Selection", -1);
				data.TargetCount = XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Target_Count", 1);
				data.Range = XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Range", -1);
				data.Value = XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Value", 0);
				data.Duration = XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Time");

				// Negative ranges, including the -1 fallback, are replaced by
				// HeroSkillData.RANGE_BIGGER_THAN_THE_MAP, so later range checks see 10000.
				if (data.Range < 0)
				{
					data.Range = HeroSkillData.RANGE_BIGGER_THAN_THE_MAP;
				}
		
				// One buffer can carry several types that share the same Value and Duration; each
				// integer is cast to BufferType without a range check.
				int[] lTypeArray = XmlHelper.ReadIntegerArrayAttribute(pElem, "Buffer_Type");
				data.Type = new BufferType[lTypeArray.Length];
				for (int i=0; i<lTypeArray.Length; i++)
				{
					data.Type[i] = (BufferType) lTypeArray[i];
				}
			}
			
			return data;
		}

		/**
		 * @param pCheckAttacking check if an array contains all attacking/defensive skill status
		 * @param pArray combination 
		 */
		private static bool AreAllTypesConsistent(bool pCheckAttacking, BufferType[] pArray, int pValue)
		{
			// Starts true and stops at the first type whose classification differs from
			// pCheckAttacking, so an empty array counts as consistent.
			bool isConsistent = true;
			
			foreach(BufferType lType in pArray)
			{
				if (IsAttackingType(lType, pValue) != pCheckAttacking)
				{
					isConsistent = false;
					break;
				}
			}
			
			return isConsistent;
		}
		
		/// <summary>
		/// ReceivedDamage counts as attacking when the value is above zero, AttackSpeed and
		/// MoveSpeed when it is below zero, and Coma always. Any type not matched, such as
		/// AttackPower, keeps the false default. For example, (MoveSpeed, -20) gives true, while
		/// (MoveSpeed, 20) and (AttackPower, 50) give false.
		/// </summary>
		public static bool IsAttackingType(BufferType pType, int pValue)
		{
			bool isAttacking = false;

			switch (pType)
			{
				case BufferType.ReceivedDamage:
					isAttacking = pValue > 0;
					break;

				case BufferType.AttackSpeed:
				case BufferType.MoveSpeed:
					isAttacking = pValue < 0;
					break;
				case BufferType.Coma:
					isAttacking = true;
					break;
			}
			
			return isAttacking;
		}
		
		public override string ToString()
		{
			string lMessage = "HeroSkillBufferData = { ";
			lMessage += "[ TargetType = " + TargetType + " ], ";
			lMessage += "[ TargetSelection = " + TargetSelection + " ], ";
			lMessage += "[ TargetCount = " + TargetCount + " ], ";
			lMessage += "[ Range = " + Range + " ], ";
			lMessage += "[ Type = " + BufferTypeArrayToString() + " ], ";
			lMessage += "[ Duration = " + Duration + " ], ";
			lMessage += "[ Value = " + Value + " ] }";
			return lMessage;
		}
		
		/// <summary>
		/// Joins the types with ", " and trims the trailing separator only when at least one type
		/// was added, since "(" alone has length 1. For example, [AttackSpeed, Coma] gives
		/// "(AttackSpeed, Coma)" and an empty array gives "()".
		/// </summary>
		public string BufferTypeArrayToString()
		{
		string lMessage = "(";
			foreach(BufferType lType in Type)
			{
				lMessage += lType + ", ";
			}
			if (lMessage.Length > 1)
			{
				lMessage = lMessage.Substring(0, lMessage.Length - 2);
			}
			lMessage += ")";
			return lMessage;
		}
	}
}
