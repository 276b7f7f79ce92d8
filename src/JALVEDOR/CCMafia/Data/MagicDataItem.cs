/*
 * Holds one level of a magic as a dictionary of values keyed by MagicAttribute, instead of one
 * field per value. A shared static XmlAttributeProcessor, set up once in the static constructor,
 * records each attribute's XML name, value type and fallback. Load hands the element to that
 * processor and keeps the dictionary it returns. GetAttribute and HasAttribute read that
 * dictionary, so Load must run before either, and the SkillID property is a typed read of one
 * entry.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	/// <summary>
	/// 魔法单个信息包
	/// </summary>
	public class MagicDataItem
	{
		/// <summary>
		/// The first eighteen members run from Name = 0 to TextId = 17 in the order they are
		/// declared, so inserting a member among them shifts every one after it; the remaining
		/// members carry explicit numbers that do not move.
		/// </summary>
		public enum MagicAttribute
		{
			Name = 0,
			SkillID,
			BuildLevel,
			ImageIcon,
	
			Level,
			Gold,
			UpgradeBuildLevel,
			UpgradeGold,
			UpgradeTime,

			ReduceBlood,
			MagicTime,

			Freeze,
			Explosion,
			
			AddTime,

			FightingPower,
			Comment,
			
			NameId,
			TextId,

			Assault = 34021,
			FixedAssault = 34022,
			RestorationBlood = 34023,
			FixedBlood = 34024,
			AddAttack = 34025,
			BuildAssault = 34027,
			FixedBuildAssault = 34028,
			DOT = 34031,
			ReduceAttack = 34032,
			AddSpeed = 34033,
			AddMove = 34034,
			ResurrectionNum = 34035,
			EffectTime = 34036,
			Invincible = 34037,
			Num = 34038
		}

		//-------------------------------------------------------------------------
		// Construction and Destruction
		//-------------------------------------------------------------------------
		
		public MagicDataItem ()
		{
		}
		
		//-------------------------------------------------------------------------
		// 静态属性
		//-------------------------------------------------------------------------

		private static XmlAttributeProcessor<MagicAttribute> attributeProcessor;
		
		/// <summary>
		/// Runs once before the type is first used, so all instances share one processor. Each
		/// registration pairs a member with its XML attribute name, the type the value is stored as
		/// and a fallback. Several XML names differ from the member names, for example
		/// FightingPower reads "Fighting_Power" and NameId reads "NameID".
		/// </summary>
		static MagicDataItem()
		{
			attributeProcessor = new XmlAttributeProcessor<MagicAttribute>();
			// SkillID, BuildLevel and Level pass null where the other numeric entries pass a
			// fallback value.
			attributeProcessor.AddAttributeInfo( MagicAttribute.SkillID, "SkillID", typeof(int), null );
			attributeProcessor.AddAttributeInfo( MagicAttribute.Name, "Name", typeof(string), string.Empty );
			attributeProcessor.AddAttributeInfo( MagicAttribute.BuildLevel, "BuildLevel", typeof(int), null );
			attributeProcessor.AddAttributeInfo( MagicAttribute.ImageIcon, "ImageIcon", typeof(string), string.Empty );
			attributeProcessor.AddAttributeInfo( MagicAttribute.Level, "Level", typeof(int), null );
			attributeProcessor.AddAttributeInfo( MagicAttribute.Gold, "Gold", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.UpgradeBuildLevel, "UpgradeBuildLevel", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.UpgradeGold, "UpgradeGold", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.UpgradeTime, "UpgradeTime", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.FixedAssault, "FixedAssault", typeof(int), 0 );
			// Assault, RestorationBlood, BuildAssault, AddSpeed, AddMove, AddAttack, ReduceAttack
			// and DOT are registered as float with 0f, while their "Fixed" counterparts are int,
			// so callers must pick the matching T in GetAttribute.
			attributeProcessor.AddAttributeInfo( MagicAttribute.Assault, "Assault", typeof(float), 0f );
			attributeProcessor.AddAttributeInfo( MagicAttribute.FixedBlood, "FixedBlood", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.RestorationBlood, "RestorationBlood", typeof(float), 0f );
			attributeProcessor.AddAttributeInfo( MagicAttribute.FixedBuildAssault, "FixedBuildAssault", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.BuildAssault, "BuildAssault", typeof(float), 0f );
			attributeProcessor.AddAttributeInfo( MagicAttribute.Invincible, "Invincible", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.AddSpeed, "AddSpeed", typeof(float), 0f );
			attributeProcessor.AddAttributeInfo( MagicAttribute.AddMove, "AddMove", typeof(float), 0f );
			attributeProcessor.AddAttributeInfo( MagicAttribute.AddAttack, "AddAttack", typeof(float), 0f );
			attributeProcessor.AddAttributeInfo( MagicAttribute.ReduceBlood, "ReduceBlood", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.MagicTime, "MagicTime", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.ReduceAttack, "ReduceAttack", typeof(float), 0f );
			attributeProcessor.AddAttributeInfo( MagicAttribute.Freeze, "Freeze", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.ResurrectionNum, "ResurrectionNum", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.EffectTime, "EffectTime", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.Explosion, "Explosion", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.AddTime, "AddTime", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.FightingPower, "Fighting_Power", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.DOT, "DOT", typeof(float), 0f );
			attributeProcessor.AddAttributeInfo( MagicAttribute.Num, "Num", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.Comment, "Comment", typeof(string), string.Empty );
			attributeProcessor.AddAttributeInfo( MagicAttribute.NameId, "NameID", typeof(int), 0 );
			attributeProcessor.AddAttributeInfo( MagicAttribute.TextId, "TextId", typeof(int), 0 );
		}
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Properties
		//-------------------------------------------------------------------------
		
		public int SkillID
		{
			// Reads the stored int from the dictionary on every access rather than caching it.
			get{ return this.GetAttribute<int>( MagicAttribute.SkillID ); }
		}
		
		//-------------------------------------------------------------------------
		// Members
		//-------------------------------------------------------------------------
		
		private Dictionary<MagicAttribute, object> attributesData;
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public void Load(XmlElement pXmlElem)
		{
			// Replaces the whole dictionary, so loading twice keeps only the second element's
			// values.
			attributesData = attributeProcessor.ProcessXmlElement( pXmlElem );
		}
		
		public bool HasAttribute( MagicAttribute pAttrId )
		{
			// Lets callers check for a key before GetAttribute, whose dictionary indexer throws
			// KeyNotFoundException when the key is missing.
			return attributesData.ContainsKey( pAttrId );
		}
		
		public T GetAttribute<T>( MagicAttribute pAttrId )
		{
			// The cast unboxes, which needs T to be exactly the stored type: a float entry such as
			// Assault read with GetAttribute<int> throws InvalidCastException.
			return (T) attributesData[pAttrId];
		}
		
		
		public void DebugPrint()
		{
			string output = "{ ";
			// Walks every enum member in value order and appends a name and value pair only for
			// those present, producing entries such as "[ Level, 2 ], ".
			foreach ( MagicAttribute attrId in Enum.GetValues(typeof(MagicAttribute)) )
			{
				if ( HasAttribute( attrId ) )
				{
					output += "[ " + Enum.GetName( typeof(MagicAttribute), attrId ) + ", " + attributesData[attrId].ToString() + " ], ";
				}
			}
			output += "}";
		}
	}
}
