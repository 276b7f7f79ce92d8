/*
 * Loads the general level fields, then builds a BuildingDefense from the Defense_* and
 * Fighting_Power attributes of the same element and assigns it as one object.
 */
using System;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	/// <summary>
	/// 
	/// Generic building data that can both attack and defend.
	/// 
	/// </summary>
	public class DefendableBuildingLevelData : GeneralBuildingLevelData
	{
		public BuildingDefense Defense
		{
			get;
			protected set;
		}
		
		public override void Load (XmlElement pElem)
		{
			base.Load(pElem);
			{
				var defense = new BuildingDefense();
				defense.Numerical = XmlHelper.ReadIntegerAttribute(pElem, "Defense_Numerical");
				// The integer is cast to DefenseType without a range check, so an unlisted number
				// is kept as it is.
				defense.Type = (DefenseType)XmlHelper.ReadIntegerAttribute(pElem, "Defense_Type");
				// Hp and both ranges pass -1 as the fallback value, unlike the other defense
				// reads.
				defense.HP = XmlHelper.ReadIntegerAttribute(pElem, "Defense_Hp", -1);
				defense.Range = XmlHelper.ReadIntegerAttribute(pElem, "Defense_Range", -1);
				defense.Range2 = XmlHelper.ReadIntegerAttribute(pElem, "Defense_Range2", -1);
				defense.FightingPower = XmlHelper.ReadIntegerAttribute(pElem, "Fighting_Power");
				this.Defense = defense;
			}
		}		
	}
}
