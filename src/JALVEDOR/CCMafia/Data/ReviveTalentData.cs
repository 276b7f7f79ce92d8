/*
 * Holds a talent that revives a hero, adding the revival HP amount to the shared talent fields.
 * Load reads the common attributes through the base class, fixes the trigger moment to Dying, and
 * then reads "Revival_HP".
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class ReviveTalentData : HeroTalentData
	{
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Data.ReviveTalentData"/> class.
		/// Default construction and initialization.
		/// </summary>
		public ReviveTalentData()
		{
		}
		//-------------------------------------------------------------------------

		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public int RevivalHP { get; protected set; }
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public override void Load(XmlElement pXmlElem)
		{
			base.Load( pXmlElem );
			
			// Must follow base.Load, which sets TriggerMoment from the "Moment" attribute and
			// would otherwise overwrite this value.
			this.TriggerMoment = HeroTalentTrigger.Dying;
			
			this.RevivalHP = XmlHelper.ReadIntegerAttribute( pXmlElem, "Revival_HP" );
		}
		
		//-------------------------------------------------------------------------
	}
}
