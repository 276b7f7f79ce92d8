/*
 * Holds a talent that absorbs and reflects incoming damage. Load lets the base class read the
 * shared fields, reads the absorption and reflection amounts, and then forces the trigger moment
 * to ReceivingDamage.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class DamageAbsorptionTalentData : HeroTalentData
	{
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Data.DamageAbsorptionTalentData"/> class.
		/// Default construction and initialization.
		/// </summary>
		public DamageAbsorptionTalentData()
		{
		}
		//-------------------------------------------------------------------------

		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public int Absorption { get; protected set; }
		
		public int Reflection { get; protected set; }
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public override void Load(XmlElement pXmlElem)
		{
			base.Load( pXmlElem );
			
			// Absorption falls back to 100, while Reflection below falls back to 0.
			this.Absorption = XmlHelper.ReadIntegerAttribute( pXmlElem, "Absorption", 100);
			
			this.Reflection = XmlHelper.ReadIntegerAttribute( pXmlElem, "Reflection", 0 );
			
			// Set after base.Load so it replaces whatever the "Moment" attribute gave; moved above
			// base.Load, the XML value would win instead.
			this.TriggerMoment = HeroTalentTrigger.ReceivingDamage;
		}
		
		//-------------------------------------------------------------------------
	}
}
