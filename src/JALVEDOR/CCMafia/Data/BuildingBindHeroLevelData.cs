/*
 * Holds one level of a hero binding: its level number, experience threshold, text ids and a sparse
 * set of optional integer attributes. Load reads the fixed attributes, then ProcessAttributes
 * records only those optional XML attributes that are present, keyed by the Attribute enum.
 * HasAttribute and GetAttribute read that dictionary and work only after Load.
 */
using System; 
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class BuildingBindHeroLevelData
	{
		public BuildingBindHeroLevelData() {}
		
		public int Level { get; protected set; }
		public int Exp { get; protected set; }
		public int NameId { get; protected set; }
		public int TextId { get; protected set; }

		public bool HasAttribute(Attribute pAttr)
		{
			return attributeValues.ContainsKey(pAttr);			
		}
 
		/// <summary>
		/// Throws KeyNotFoundException when the attribute was absent from the XML, so check
		/// HasAttribute first.
		/// </summary>
		public int GetAttribute(Attribute pAttr)
		{
			return attributeValues[pAttr];
		}
		
		public virtual void Load(XmlElement pXmlElem)
		{
			Level = XmlHelper.ReadIntegerAttribute(pXmlElem, "Level");
			NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId");
			TextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
			Exp = XmlHelper.ReadIntegerAttribute(pXmlElem, "Exp");
			
			ProcessAttributes(pXmlElem);
		}

		private Dictionary<Attribute, int> attributeValues;

		/// <summary>
		/// Rebuilt on each call, so reloading drops attributes missing from the new element. XML
		/// names map one-to-one onto enum members, e.g. "Fired_2Shots" to Fire2Shots and
		/// "AOENumber" to AOENumber. The capacity of 2 is only a starting size.
		/// </summary>
		private void ProcessAttributes(XmlElement pEle)
		{
			attributeValues = new Dictionary<Attribute, int>(2);
			
			if (pEle.HasAttribute("Attack_Favorite"))
			{
				attributeValues[Attribute.AttackFavorite] = XmlHelper.ReadIntegerAttribute(pEle, "Attack_Favorite");
			}
			
			if (pEle.HasAttribute("Defense_Range"))
			{
				attributeValues[Attribute.DefenseRange] = XmlHelper.ReadIntegerAttribute(pEle, "Defense_Range");
			}

			if (pEle.HasAttribute("Defense_Hp"))
			{
				attributeValues[Attribute.DefenseHp] = XmlHelper.ReadIntegerAttribute(pEle, "Defense_Hp");
			}

			if (pEle.HasAttribute("Defense_Attack2"))
			{
				attributeValues[Attribute.DefenseAttack2] = XmlHelper.ReadIntegerAttribute(pEle, "Defense_Attack2");
			}

			if (pEle.HasAttribute("Harm_Heroes"))
			{
				attributeValues[Attribute.HarmHeroes] = XmlHelper.ReadIntegerAttribute(pEle, "Harm_Heroes");
			}

			if (pEle.HasAttribute("AOE_Range"))
			{
				attributeValues[Attribute.AOERange] = XmlHelper.ReadIntegerAttribute(pEle, "AOE_Range");
			}

			if (pEle.HasAttribute("Defense_Attack"))
			{
				attributeValues[Attribute.DefenseAttack] = XmlHelper.ReadIntegerAttribute(pEle, "Defense_Attack");
			}

			if (pEle.HasAttribute("Fired_2Shots"))
			{
				attributeValues[Attribute.Fire2Shots] = XmlHelper.ReadIntegerAttribute(pEle, "Fired_2Shots");
			}

			if (pEle.HasAttribute("Defense_Attack_Speed"))
			{
				attributeValues[Attribute.DefenseAttackSpeed] = XmlHelper.ReadIntegerAttribute(pEle, "Defense_Attack_Speed");
			}

			if (pEle.HasAttribute("SkillId"))
			{
				attributeValues[Attribute.SkillId] = XmlHelper.ReadIntegerAttribute(pEle, "SkillId");
			}
			if (pEle.HasAttribute("AOENumber"))
			{
				attributeValues[Attribute.AOENumber] = XmlHelper.ReadIntegerAttribute(pEle, "AOENumber");
			}
		}
		
		/// <summary>
		/// Keys for the optional attributes; a member has a value only if ProcessAttributes found
		/// its XML attribute.
		/// </summary>
		public enum Attribute
		{
			AttackFavorite,
			DefenseRange,
			DefenseHp,
			DefenseAttack2,
			HarmHeroes,
			AOERange,
			DefenseAttack,
			Fire2Shots,
			DefenseAttackSpeed,
			SkillId,
			AOENumber
		}
	}
}
