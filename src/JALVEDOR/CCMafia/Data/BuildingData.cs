/*
 * Describes buildings as static data. BaseBuildingData reads the attributes common to every
 * building from one XML element. The generic BuildingData adds an array of per-level records,
 * whose concrete type BuildingDataBag picks from the building id. The remaining structs and
 * classes are plain holders for upgrade costs, conditions, evolutions, defense stats, quantities
 * and gem odds.
 */
using System; 
using System.Xml;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.Data
{

	/// <summary>
	/// Abstract so that each building can be stored with a typed level array, while callers that
	/// only need common fields use this base; LevelCount comes from the generic subclass.
	/// </summary>
	public abstract class BaseBuildingData
	{
		public enum BuildingClass
		{
			BC_NORMAL = 0, /**< 普通建筑物 */
			BC_DEFEND = 1, /**< 防御建筑物 */
			BC_ORNAMENT = 2, /**< 装饰物 */
			BC_WEED = 3, /**< 野草类 */
		    BC_TRAP_SNARE = 4, /**< 蹲点型的陷阱 */
		}
		
		protected BaseBuildingData() {}

		public int ID{ get; protected set; }
		public string Name{ get; protected set; }
		public string Text{ get; protected set; }
		public int Size{ get; protected set; }
		public BuildingClass ClassType{ get; protected set; }
		public int SubType{ get; protected set; }
		public int PosX{ get; protected set; }
		public int PosY{ get; protected set; }
		public int WetherGift{ get; protected set; }
		public int Lattice1{ get; protected set; }
		public int Lattice2{ get; protected set; }
		public int Lattice3{ get; protected set; }
		public int NameId{ get; protected set; }
		public int TextId{ get; protected set; }
		public int DeathSound{ get; protected set; }
		public int ChooseSound{ get; protected set; }
		public int AttackSound{ get; protected set; }
		public int Detonate{ get; protected set; }
		public int GameObjectType{ get; protected set; }
		public string AssetName{ get; protected set; }
		public string IconShop{ get; protected set; }

		/// <summary>
		/// Text uses XmlElement.GetAttribute, which yields an empty string when the attribute is
		/// absent. Type is cast to BuildingClass without a range check, so a number outside 0-4
		/// becomes an unnamed enum value.
		/// </summary>
		public virtual void Load(XmlElement pXmlElem)
		{
			ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id");
			Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name");
			Text = pXmlElem.GetAttribute("Text");
			Size = XmlHelper.ReadIntegerAttribute(pXmlElem, "Size");
			ClassType = (BuildingClass) XmlHelper.ReadIntegerAttribute(pXmlElem, "Type");
			SubType = XmlHelper.ReadIntegerAttribute(pXmlElem, "SubType");
			PosX = XmlHelper.ReadIntegerAttribute(pXmlElem, "PosX", -1);
			PosY = XmlHelper.ReadIntegerAttribute(pXmlElem, "PosY", -1);
			WetherGift = XmlHelper.ReadIntegerAttribute(pXmlElem, "Whether_Gift");
			Lattice1 = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lattice1");
			Lattice2 = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lattice2");
			Lattice3 = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lattice3");
			NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId", -1);
			TextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId", -1);
			DeathSound = XmlHelper.ReadIntegerAttribute(pXmlElem, "Death_Sound", -1);
			ChooseSound = XmlHelper.ReadIntegerAttribute(pXmlElem, "Choose_Sound", -1);
			AttackSound = XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Sound", -1);
			Detonate = XmlHelper.ReadIntegerAttribute(pXmlElem, "Detonate", -1);
			GameObjectType = XmlHelper.ReadIntegerAttribute(pXmlElem, "GameObjectType", -1);
			AssetName = XmlHelper.ReadStringAttribute(pXmlElem, "AssetName", null);
			IconShop = XmlHelper.ReadStringAttribute(pXmlElem, "IconShop");
		}
		
		public abstract int LevelCount();
	}

	// Level branch node
	public class BuildingData<LevelInfo> : BaseBuildingData where LevelInfo : GeneralBuildingLevelData, new()
	{
		public BuildingData() {}

		/// <summary>
		/// Indexed by Level - 1 once Load has run, with one entry per List element found.
		/// </summary>
		public LevelInfo[] Levels {
			get;
			protected set;
		}
		
		public override void Load(XmlElement pElem)
		{
			base.Load(pElem);
			
			// GetElementsByTagName matches List elements at any depth below pElem, not only direct
			// children. Each must carry a Level from 1 to that count; a duplicate Level overwrites
			// an earlier one and leaves another slot null.
			XmlNodeList childNodes = pElem.GetElementsByTagName("List");
			Levels = new LevelInfo[childNodes.Count];
			
			int k = 0;
			foreach (XmlNode node in childNodes)
			{
				XmlElement childElem = (XmlElement)node;
				LevelInfo levelInfo = new LevelInfo();
				
				((GeneralBuildingLevelData) levelInfo).Load(childElem);
				Levels[levelInfo.Level - 1] = levelInfo;
				k++;
			}
			
			// patching up the blank assetName
			k = 0;
			string lastAssetName = null;
			// Walks the levels in order, carrying the last non-empty AssetName forward: names "a",
			// "", "b", "" become "a", "a", "b", "b". Blank levels before the first name get null.
			while (k < Levels.Length)
			{
				GeneralBuildingLevelData levelInfo = (GeneralBuildingLevelData) Levels[k];
				if (string.IsNullOrEmpty(levelInfo.AssetName))
				{
					levelInfo.AssetName = lastAssetName;
				}
				else
				{
					lastAssetName = levelInfo.AssetName;
				}
				k++;
			}
		}

		/// <summary>
		/// Throws NullReferenceException if called before Load has set Levels.
		/// </summary>
		public override int LevelCount()
		{
			return Levels.Length;
		}
	}

	public struct BuildingUpgradeCost
	{
		public enum CurrencyType
		{
			Point,
			Gold,
			Crystal,
			None,
		}

		public CurrencyType Currency {
			get;
			set;
		}
		
		public int Amount {
			get;
			set;
		}
	}

	public class BuildingUpgradeCondition
	{
		public BuildingUpgradeCondition()
		{
			
		}
		
		public int BuildingId
		{
			get;
			set;
		}

		public int BuildingLevel
		{
			get;
			set;
		}
	}
	
	public class BuildingEvolution
	{
		public BuildingEvolution()
		{
			
		}
		
		public int BuildingId
		{
			get;
			set;
		}

		public int BuildingLevel
		{
			get;
			set;
		}
	}

	public struct BuildingDefense
	{
		public int Numerical {
			get;
			set;
		}

		public DefenseType Type {
			get;
			set;
		}

		public int HP {
			get;
			set;
		}

		public int Range {
			get;
			set;
		}
		
		public int Range2 {
			get;
			set;
		}

		public int FightingPower {
			get;
			set;
		}
	}

	public struct BuildingQuantity
	{
		public int Amount {
			get;
			set;
		}

		public int BuildingId {
			get;
			set;
		}

	}
	
	public struct GemProbability
	{
		public int Amount {
			get;
			set;
		}

		public float Probability {
			get;
			set;
		}
	}
}
