/*
 * Holds a talent that changes one hero attribute, read from an XML element on top of the shared
 * talent fields. Load lets the base class read the common attributes first, then reads the fixed
 * and plain amounts, the attribute kind and the target, each from an integer attribute. A private
 * helper treats a change as attacking when its amount is negative.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class AttributeChangeTalentData : HeroTalentData
	{
		#region enums
		/// <summary>
		/// The integer read from the "Attr_Change" attribute is cast straight onto these members,
		/// so 0 is Energy, 1 MaxHealth and 2 Health.
		/// </summary>
		public enum AttributeType
		{
			Energy = 0,
			MaxHealth = 1,
			Health = 2
		}
		#endregion enums
		
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Data.AttributeChangeTalentData"/> class.
		/// Default construction and initialization.
		/// </summary>
		public AttributeChangeTalentData()
		{
		}
		//-------------------------------------------------------------------------

		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public AttributeType Attribute { get; protected set; }
		
		public int FixedValue { get; protected set; }
		
		public int Value { get; protected set; }
		
		public HeroTalentTarget Target { get; protected set; }
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public override void Load(XmlElement pXmlElem)
		{
			base.Load( pXmlElem );
			
			// Both amounts are read with 0 passed as the fallback value.
			this.FixedValue = XmlHelper.ReadIntegerAttribute( pXmlElem, "FixedValue", 0 );
			this.Value = XmlHelper.ReadIntegerAttribute( pXmlElem, "Value", 0 );
			
			// Unlike the other fields, no fallback is passed here, and the enum cast does not
			// check range, so an integer such as 5 is kept as an unnamed AttributeType value.
			this.Attribute = (AttributeType) XmlHelper.ReadIntegerAttribute( pXmlElem, "Attr_Change" );
			
			// Target goes through the same unchecked enum cast, with 0 as its fallback.
			this.Target = (HeroTalentTarget) XmlHelper.ReadIntegerAttribute( pXmlElem, "Target", 0 );
		}
		
		/// <summary>
		/// Each of the three named types counts as attacking only when the amount is below zero:
		/// Health with -20 gives true, Energy with 5 gives false, and a value outside the enum
		/// matches no case and stays false.
		/// </summary>
		private static bool IsAttackingTalent( AttributeType pType, int pValue )
		{
			bool isAttacking = false;
			
			switch ( pType )
			{
			case AttributeType.Energy:
			case AttributeType.MaxHealth:
			case AttributeType.Health:
				isAttacking = pValue < 0;
				break;
			}
			
			return isAttacking;
		}
		
		//-------------------------------------------------------------------------
	}
}
