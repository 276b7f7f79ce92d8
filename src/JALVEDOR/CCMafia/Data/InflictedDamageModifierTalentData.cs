/*
 * Holds a talent that changes the damage a hero inflicts, adding an integer multiplier to the
 * shared talent fields. Load reads the common attributes through the base class, then the
 * multiplier, and finally fixes the trigger moment to Attacking whatever the XML says.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	/// <summary>
	/// 伤害修正
	/// </summary>
	public class InflictedDamageModifierTalentData : HeroTalentData
	{
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Data.InflictedDamageModifierTalentData"/> class.
		/// Default construction and initialization.
		/// </summary>
		public InflictedDamageModifierTalentData()
		{
		}
		//-------------------------------------------------------------------------

		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public int Multiplier { get; protected set; }
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public override void Load(XmlElement pXmlElem)
		{
			base.Load( pXmlElem );
			
			// No fallback value is passed when reading the multiplier.
			this.Multiplier = XmlHelper.ReadIntegerAttribute( pXmlElem, "Multiplier" );
			
			// Placed after base.Load so it overrides the value read from the "Moment" attribute.
			this.TriggerMoment = HeroTalentTrigger.Attacking;
		}
		
		//-------------------------------------------------------------------------
	}
}
