/*
 * Holds one hero's definition read from XML attributes, along with a copy constructor and a
 * level-scaling helper built on it. Load fills every property from one element, casting integer
 * attributes to enum types and scaling Speed_Type into a float. AtLevel clones a definition
 * through the copy constructor, then overwrites only HP and Attack with values grown linearly from
 * the source figures, leaving the source object untouched. Setters are protected, so once loaded
 * the data changes only through members of this class or a subclass.
 */
using System;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroData
	{
		public HeroData()
		{
		}
		
		/// <summary>
		/// Copies every property one by one so the clone starts equal to the source; a property
		/// added to the class must also be added here, or AtLevel results will drop it.
		/// </summary>
		public HeroData(HeroData source)
		{
			this.Id = source.Id;
			this.Name = source.Name;
			this.NameId = source.NameId;
			this.Quality = source.Quality;
			this.QualityType = source.QualityType;
			this.QualityKind = source.QualityKind;
			this.LvType = source.LvType;
			this.LvKind = source.LvKind;
			this.SkillLvType = source.SkillLvType;
			this.SpeedType = source.SpeedType;
			this.MaxLvl = source.MaxLvl;
			this.Star = source.Star;
			this.Mark = source.Mark;
			this.Race = source.Race;
			this.Probability = source.Probability;
			this.Probability2 = source.Probability2;
			this.Exp = source.Exp;
			this.AssetName = source.AssetName;
			this.IconS = source.IconS;
			this.IconA = source.IconA;
			this.NeedLvl = source.NeedLvl;
			this.NeedHonor = source.NeedHonor;
			this.NeedGold = source.NeedGold;
			this.NextId = source.NextId;
			this.DungeonStar = source.DungeonStar;
			this.Attack = source.Attack;
			this.AttackType = source.AttackType;
			this.DamageReduce = source.DamageReduce;
			this.DefenseType = source.DefenseType;
			this.HP = source.HP;
			this.MP = source.MP;
			this.Range = source.Range;
			this.AttackSpeed = source.AttackSpeed;
			this.MoveSpeed = source.MoveSpeed;
			this.MoveType = source.MoveType;
			this.AttackFavorite = source.AttackFavorite;
			this.AttackTarget = source.AttackTarget;
			this.Skill1 = source.Skill1;
			this.AttackGrow = source.AttackGrow;
			this.HPGrow = source.HPGrow;
			this.MPGain = source.MPGain;
			this.UnFight = source.UnFight;
			this.AttackSound = source.AttackSound;
			this.Career = source.Career;
			this.Projectile_Type = source.Projectile_Type;
			this.ProjectileAsset = source.ProjectileAsset;
			this.WeaponSynchronization = source.WeaponSynchronization;
		}
		
		public int Id { get; protected set; }
		public string Name { get; protected set; }
		public int NameId { get; protected set; }
		public HeroQuality Quality { get; protected set; }
		public int QualityType { get; protected set; }
		public int QualityKind { get; protected set; }
		public int LvType { get; protected set; }
		public int LvKind { get; protected set; }
		public int SkillLvType { get; protected set; }
		/// <summary>
		/// Stored already divided by 100, so a Speed_Type of 150 is held as 1.5f.
		/// </summary>
		public float SpeedType { get; protected set; }
		public int MaxLvl { get; protected set; }
		public int Star { get; protected set; }
		public int Mark { get; protected set; }
		public int Race { get; protected set; }
		public int Probability { get; protected set; }	// probability percentage
		public int Probability2 { get; protected set; }	// probability percentage
		public int Exp { get; protected set; }
		public string AssetName { get; protected set; }
		public string IconS { get; protected set; }
		public string IconA { get; protected set; }
		public int NeedLvl { get; protected set; }
		public int NeedHonor { get; protected set; }
		public int NeedGold { get; protected set; }
		public int NextId { get; protected set; }	// default: -1
		public int DungeonStar { get; protected set; }
		public int Attack { get; protected set; }
		public AttackType AttackType { get; protected set; }
		public int DamageReduce { get; protected set; }
		public DefenseType DefenseType { get; protected set; }
		public int HP { get; protected set; }	// default: 0
		public int MP { get; protected set; }	// default: 0
		public int Range { get; protected set; }	// attack range
		public int AttackSpeed { get; protected set; }	// attack interval
		public int MoveSpeed { get; protected set; }
		public UnitType MoveType { get; protected set; }
		public AttackPriority AttackFavorite { get; protected set; }
		public UnitType AttackTarget { get; protected set; }
		public int Skill1 { get; protected set; }
		public int AttackGrow { get; protected set; }
		public int HPGrow { get; protected set; }
		public int MPGain { get; protected set; }	// default: 0
		public int UnFight { get; protected set; }	// default: 0
		public int AttackSound { get; protected set; }	// default: 0
		public int Career { get; protected set; }	// hero job type
		public ProjectileType Projectile_Type { get; protected set; }
		public string ProjectileAsset { get; protected set; }
		public WeaponFireSync WeaponSynchronization { get; protected set; }
		
		
		/// <summary>
		/// The object initializer runs after the copy constructor, so only HP and Attack differ
		/// from pSource. The growth values are copied into the result unchanged, so pSource should
		/// be the level-1 definition: calling AtLevel on an already levelled copy adds the growth a
		/// second time.
		/// </summary>
		public static HeroData AtLevel(HeroData pSource, int pLevel)
		{
			return new HeroData(pSource) {
				HP = GetUnitStatForLevel(pSource.HP, pSource.HPGrow, pLevel),
				Attack = GetUnitStatForLevel(pSource.Attack, pSource.AttackGrow, pLevel)
			}; 
		}
		
		/// <summary>
		/// Linear growth where level 1 returns the base unchanged: base 500, growth 40, level 5
		/// gives 500 + 40 * 4 = 660. Level 0 gives the base minus one growth step, and a very large
		/// product wraps around silently because C# arithmetic is unchecked by default.
		/// </summary>
		private static int GetUnitStatForLevel(int pBase, int pGrowth, int pLevel)
		{
			int BaseStatAtLevel = pBase + pGrowth * (pLevel - 1);
			return BaseStatAtLevel;
		}
		
		/// <summary>
		/// Virtual so a derived type can read extra attributes after calling this. Several XML
		/// names differ from the property names (Quality_Type, Icon_s, NextID, Projectile), so
		/// renaming a property does not change which attribute it reads.
		/// </summary>
		public virtual void Load(XmlElement pXmlElem)
		{
			this.Id = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id");
			this.Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name");
			this.NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameID");
			// C# does not range-check integer-to-enum casts, so a number with no matching member
			// is stored as an undefined enum value rather than failing.
			this.Quality = (HeroQuality)XmlHelper.ReadIntegerAttribute(pXmlElem, "Quality");
			this.QualityType = XmlHelper.ReadIntegerAttribute(pXmlElem, "Quality_Type");
			this.QualityKind = XmlHelper.ReadIntegerAttribute(pXmlElem, "Quality_Kind");
			this.LvType = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lv_Type");
			this.LvKind = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lv_Kind");
			this.SkillLvType = XmlHelper.ReadIntegerAttribute(pXmlElem, "SkillLv_Type");
			// Dividing by 100.0f forces float division, which keeps the fraction: 150 becomes 1.5f
			// and 75 becomes 0.75f.
			this.SpeedType = XmlHelper.ReadIntegerAttribute(pXmlElem, "Speed_Type") / 100.0f;
			this.MaxLvl = XmlHelper.ReadIntegerAttribute(pXmlElem, "MaxLvl");
			this.Star = XmlHelper.ReadIntegerAttribute(pXmlElem, "Star");
			this.Mark = XmlHelper.ReadIntegerAttribute(pXmlElem, "Mark");
			this.Race = XmlHelper.ReadIntegerAttribute(pXmlElem, "Race");
			this.Probability = XmlHelper.ReadIntegerAttribute(pXmlElem, "probability");
			this.Probability2 = XmlHelper.ReadIntegerAttribute(pXmlElem, "probability2");
			this.Exp = XmlHelper.ReadIntegerAttribute(pXmlElem, "Exp");
			this.AssetName = XmlHelper.ReadStringAttribute(pXmlElem, "AssetName");
			this.IconS = XmlHelper.ReadStringAttribute(pXmlElem, "Icon_s");
			this.IconA = XmlHelper.ReadStringAttribute(pXmlElem, "Icon_a");
			// The requirement and progression reads pass a third argument as the fallback: 0 here
			// and -1 for NextID, matching the defaults noted on the properties.
			this.NeedLvl = XmlHelper.ReadIntegerAttribute(pXmlElem, "NeedLvl", 0);
			this.NeedHonor = XmlHelper.ReadIntegerAttribute(pXmlElem, "NeedHonor", 0);
			this.NeedGold = XmlHelper.ReadIntegerAttribute(pXmlElem, "NeedGold", 0);
			this.NextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NextID", -1);
			this.DungeonStar = XmlHelper.ReadIntegerAttribute(pXmlElem, "DungeonStar", 0);
			this.Attack = XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack");
			this.AttackType = (AttackType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Type");
			this.DamageReduce = XmlHelper.ReadIntegerAttribute(pXmlElem, "Damage_Reduce");
			this.DefenseType = (DefenseType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Defense_Type");
			this.HP = XmlHelper.ReadIntegerAttribute(pXmlElem, "HP", 0);
			this.MP = XmlHelper.ReadIntegerAttribute(pXmlElem, "MP", 0);
			this.Range = XmlHelper.ReadIntegerAttribute(pXmlElem, "Range");
			this.AttackSpeed = XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Speed");
			this.MoveSpeed = XmlHelper.ReadIntegerAttribute(pXmlElem, "Move_Speed");
			this.MoveType = (UnitType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Move_Type");
			this.AttackFavorite = (AttackPriority)XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Favorite");
			this.AttackTarget = (UnitType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Target");
			this.Skill1 = XmlHelper.ReadIntegerAttribute(pXmlElem, "Skill1");
			this.AttackGrow = XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Grow");
			this.HPGrow = XmlHelper.ReadIntegerAttribute(pXmlElem, "HP_Grow");
			this.MPGain = XmlHelper.ReadIntegerAttribute(pXmlElem, "MP_gain", 0);
			this.UnFight = XmlHelper.ReadIntegerAttribute(pXmlElem, "UnFight", 0);
			this.AttackSound = XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Sound", 0);
			this.Career = XmlHelper.ReadIntegerAttribute(pXmlElem, "Career");
			this.Projectile_Type = (ProjectileType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Projectile_Type", 0);
			this.WeaponSynchronization = (WeaponFireSync)XmlHelper.ReadIntegerAttribute(pXmlElem, "Weapon_Sync", 0);
			// Read with an empty-string fallback, so a hero with no Projectile attribute gets an
			// empty asset name rather than a missing one.
			this.ProjectileAsset = XmlHelper.ReadStringAttribute(pXmlElem, "Projectile", string.Empty);
		}
	}
}
