/*
 * Holds a talent that applies a buffer effect. Load reads the common talent fields through the
 * base class, then its own amount, duration, target and buffer kind from attributes of the same
 * XML element. The buffer kind reuses the enum nested in HeroSkillBufferData, so talents and
 * skills share one numbering for it.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class BufferTalentData : HeroTalentData
	{
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Data.BufferTalentData"/> class.
		/// Default construction and initialization.
		/// </summary>
		public BufferTalentData()
		{
		}
		//-------------------------------------------------------------------------

		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public HeroSkillBufferData.BufferType BufferType { get; protected set; }
		
		public int Value { get; protected set; }
		
		public int Duration { get; protected set; }
		
		public HeroTalentTarget Target { get; protected set; }
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public override void Load(XmlElement pXmlElem)
		{
			base.Load( pXmlElem );

			this.Value = XmlHelper.ReadIntegerAttribute( pXmlElem, "Value", 0 );
			// Duration passes -1 as its fallback, unlike the 0 used for Value and Target.
			this.Duration = XmlHelper.ReadIntegerAttribute( pXmlElem, "Duration", -1 );
			this.Target = (HeroTalentTarget) XmlHelper.ReadIntegerAttribute( pXmlElem, "Target", 0 );
			// The buffer kind is read with no fallback and cast without a range check into
			// HeroSkillBufferData.BufferType, so the number in the XML must match one of that
			// enum's values.
			this.BufferType = (HeroSkillBufferData.BufferType) XmlHelper.ReadIntegerAttribute( pXmlElem, "Buffer_Type" );
		}
		
		//-------------------------------------------------------------------------
	}
}
