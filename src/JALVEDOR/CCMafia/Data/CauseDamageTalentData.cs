/*
 * Holds a talent that causes damage, adding a multiplier and a range to the common talent fields.
 * Load runs the base loader first, then reads both extra values from the same XML element.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class CauseDamageTalentData : HeroTalentData
	{
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Data.CauseDamageTalentData"/> class.
		/// Default construction and initialization.
		/// </summary>
		public CauseDamageTalentData()
		{
		}
		//-------------------------------------------------------------------------

		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public int Multiplier { get; protected set; }
		
		public int Range { get; protected set; }
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public override void Load(XmlElement pXmlElem)
		{
			base.Load( pXmlElem );
			
			// Multiplier is a whole number, and no fallback value is passed when reading it.
			this.Multiplier = XmlHelper.ReadIntegerAttribute( pXmlElem, "Multiplier" );
			
			// Range passes int.MaxValue as its fallback, the largest value an int can hold, rather
			// than 0.
			this.Range = XmlHelper.ReadIntegerAttribute( pXmlElem, "Range", int.MaxValue );
		}
		
		//-------------------------------------------------------------------------
	}
}
