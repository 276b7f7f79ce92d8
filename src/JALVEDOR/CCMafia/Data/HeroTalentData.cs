/*
 * Base for every hero talent record: it holds the fields shared by all talent kinds and reads them
 * from one XML element. Subclasses override Load, call this version first and then read their own
 * attributes, and several of them overwrite TriggerMoment afterwards. The talent kind read here
 * comes from the same "Talent_Type" attribute the data bag reads to decide which subclass to
 * build. DebugPrint writes a one-line summary of the common fields to the Unity log.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroTalentData
	{
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Data.HeroTalentData"/> class.
		/// Default construction and initialization.
		/// </summary>
		public HeroTalentData()
		{
		}
		//-------------------------------------------------------------------------

		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public int Id { get; protected set; }
		
		public string Name { get; protected set; }
		
		public int NameId { get; protected set; }
		
		public int TextId { get; protected set; }
		
		public int Mark { get; protected set; }
		
		public int Level { get; protected set; }
		
		public string Icon { get; protected set; }
		
		public HeroTalentType Type { get; protected set; }
		
		public int Chance { get; protected set; }
		
		/// <summary>
		/// The protected setter lets subclasses fix the moment after the base loader has set it
		/// from XML.
		/// </summary>
		public HeroTalentTrigger TriggerMoment { get; protected set; }
		
		public int Count { get; protected set; }
		
		public string SpecialEffectId { get; protected set; }
		
		public string SoundEffectId { get; protected set; }
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public virtual void Load(XmlElement pXmlElem)
		{
			// Id keys the talent in HeroTalentDataBag, where a second talent with the same Id
			// replaces the first.
			Id = XmlHelper.ReadIntegerAttribute( pXmlElem, "Id", 0 );
			Name = XmlHelper.ReadStringAttribute( pXmlElem, "Name", string.Empty );
			
			NameId = XmlHelper.ReadIntegerAttribute( pXmlElem, "NameId" );
			
			TextId = XmlHelper.ReadIntegerAttribute( pXmlElem, "TextId" );
			
			// Mark and Level, the latter read from "Lvl", together place the talent in the bag's
			// per-mark array, where Level must lie between 1 and 5.
			Mark = XmlHelper.ReadIntegerAttribute( pXmlElem, "Mark" );
			
			Level = XmlHelper.ReadIntegerAttribute( pXmlElem, "Lvl" );
			
			Icon = XmlHelper.ReadStringAttribute( pXmlElem, "Icon" );
			
			// Talent_Type falls back to -1, which the unchecked enum cast keeps as it is.
			Type = (HeroTalentType) XmlHelper.ReadIntegerAttribute( pXmlElem, "Talent_Type", -1 );
			
			// Chance falls back to 100.
			Chance = XmlHelper.ReadIntegerAttribute( pXmlElem, "Chance", 100 );
			
			SpecialEffectId = XmlHelper.ReadStringAttribute( pXmlElem, "Special_Effect", string.Empty );
			
			SoundEffectId = XmlHelper.ReadStringAttribute( pXmlElem, "Sound_Effect", string.Empty );
			
			// Moment falls back to -1 like Talent_Type; the damage absorption, damage modifier and
			// revive subclasses overwrite the result after this method returns.
			TriggerMoment = (HeroTalentTrigger) XmlHelper.ReadIntegerAttribute( pXmlElem, "Moment", -1 );
			
			// Count falls back to int.MaxValue.
			Count = XmlHelper.ReadIntegerAttribute( pXmlElem, "Count", int.MaxValue );
		}
		
		public void DebugPrint()
		{
			// Builds the text by concatenation and logs it once through Debug.Log; the sound and
			// special effect ids are not part of it.
			string output = "{ ";
			output += "[ Id = " + Id + " ], ";
			output += "[ Name = " + Name + " ], ";
			output += "[ NameId = " + NameId + " ], ";
			output += "[ TextId = " + TextId + " ], ";
			output += "[ Mark = " + Mark + " ], ";
			output += "[ Lvl = " + Level + " ]";
			output += "[ Icon = " + Icon + " ], ";
			output += "[ Type = " + Type.ToString() + " ], ";
			output += "[ Chance = " + Chance + " ]";
			output += "[ TriggerMoment = " + TriggerMoment.ToString() + " ]";
			output += "[ Count = " + Count + " ]";
			output += "}";
			
			UnityEngine.Debug.Log( output );
		}
		
		//-------------------------------------------------------------------------
	}
}
