/*
 * Holds one corps row read from an XML element: a few string and integer-array attributes go into
 * properties, and each attribute whose name matches a member of the Attribute enum is stored as an
 * integer in a dictionary. Only attributes present in the element get an entry, so callers test
 * HasAttribute before GetAttribute.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class CorpsDataItem
	{
		public enum Attribute
		{
			ID,
			NameId,
			TextId,
			Level,
			CostMoney,
			LeaguerNum,
			UpgradeMoney,
			Num,
			DonateMoney,
			GroupID,
			FrontID,
			MagicID,
			SkillID,
			Cash,
			Buy_PersonalMoney,
			ResourcesAddition,
			LowerHurt,
			Honor,
			Time,
			PosX,
			PosY,
			HP,
		}
		
		private Dictionary<Attribute, int> attributesMap;

		// Data extracted from XML
		public string Comment
		{
			get;
			protected set;
		}




		public string Name
		{
			get;
			protected set;
		}		

		public string ImageIcon
		{
			get;
			protected set;
		}
		public int[] HeroID
		{
			get;
			protected set;
		}

		public int[] RankHonor
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// Load must have run first, because the map is created in ProcessAttributes.
		/// </summary>
		public bool HasAttribute(Attribute pAttr)
		{
			return this.attributesMap.ContainsKey(pAttr);
		}
		
		/// <summary>
		/// Throws KeyNotFoundException for an attribute absent from the XML, so call HasAttribute
		/// first.
		/// </summary>
		public int GetAttribute(Attribute pAttr)
		{
			return this.attributesMap[pAttr];
		}
			
		public virtual void Load(XmlElement pXmlElem)
		{
			

			//corps data
			Comment = XmlHelper.ReadStringAttribute(pXmlElem, "Comment", string.Empty);
			Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name", string.Empty);




			ImageIcon = XmlHelper.ReadStringAttribute(pXmlElem, "ImageIcon", string.Empty);

			RankHonor = XmlHelper.ReadIntegerArrayAttribute(pXmlElem, "RankHonor");
			HeroID = XmlHelper.ReadIntegerArrayAttribute(pXmlElem, "HeroID");
			
			// Running last rebuilds the attribute map from scratch on each Load.
			this.ProcessAttributes(pXmlElem);
		}
		
		#region private implementation
		
		private void ProcessAttributes(XmlElement pEle)
		{
			this.attributesMap = new Dictionary<Attribute, int>(20);
			foreach (Attribute attr in Enum.GetValues(typeof(Attribute)))
			{
				// The enum member name doubles as the XML attribute name, so Attribute.LeaguerNum
				// is read from LeaguerNum and Buy_PersonalMoney from Buy_PersonalMoney; renaming a
				// member changes which attribute is read.
				var keyStr = Enum.GetName(typeof(Attribute), attr);
				if (pEle.HasAttribute(keyStr))
					this.attributesMap[attr] = XmlHelper.ReadIntegerAttribute(pEle, keyStr);
			}
		}
		
		#endregion // privat implementation
	}
}
