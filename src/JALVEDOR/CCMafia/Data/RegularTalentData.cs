/*
 * Holds a talent that adds only one integer Value to the shared talent fields; the data bag builds
 * it for both the RoleModel and OriginalGangsta talent types. Load reads the common attributes
 * through the base class and then the "Value" attribute, passing no fallback.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class RegularTalentData : HeroTalentData
	{
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Data.RegularTalentData"/> class.
		/// Default construction and initialization.
		/// </summary>
		public RegularTalentData()
		{
		}
		//-------------------------------------------------------------------------

		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public int Value { get; protected set; }
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public override void Load(XmlElement pXmlElem)
		{
			base.Load( pXmlElem );
			
			// Nothing here overrides TriggerMoment, so the moment read from the XML "Moment"
			// attribute stays in effect.
			this.Value = XmlHelper.ReadIntegerAttribute( pXmlElem, "Value" );
		}
		
		//-------------------------------------------------------------------------
	}
}
