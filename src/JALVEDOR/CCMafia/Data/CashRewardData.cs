using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	/// <summary>
	/// 
	/// class to store the cash reward data
	/// 
	/// each instance of this class corresponds to a row.
	/// 
	/// </summary>
	public class CashRewardData
	{
		/// <summary>
		/// 
		/// the primary key
		/// 
		/// </summary>
		public int ID
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// 
		/// decription
		/// 
		/// </summary>
		public string Comment
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// 
		/// cash amount
		/// 
		/// </summary>
		public int Cash
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// 
		/// cash icon
		/// 
		/// </summary>
		public string ImageIcon
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// 
		/// cash name
		/// 
		/// </summary>
		public int NameId
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// 
		/// loads game data
		/// 
		/// </summary>
		/// <param name='pXmlElem'>
		/// 
		/// the xml element containing the data
		/// 
		/// </param>
		public virtual void Load(XmlElement pXmlElem)
		{
			// All fields use the helper's defaults, since no fallback is passed here.
			this.ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "ID");
			this.NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameID");
			this.ImageIcon = XmlHelper.ReadStringAttribute(pXmlElem, "ImageIcon");
			this.Comment = XmlHelper.ReadStringAttribute(pXmlElem, "Comment");
			this.Cash = XmlHelper.ReadIntegerAttribute(pXmlElem, "Cash");
		}
		
		#region debug functions
		
		/// <summary>
		/// 
		/// builds a text dump of the cash reward data
		/// 
		/// </summary>
		public void DebugPrint()
		{
			// The string is built and then dropped; nothing is printed or returned.
			var s = "{ ";
			s += "[ ID = " + this.ID + " ], ";
			s += "[ NameID = " + this.NameId + " ], ";
			s += "[ ImageIcon = " + this.ImageIcon + " ], ";
			s += "[ Comment = " + this.Comment + " ], ";
			s += "[ Cash = " + this.Cash + " ] }";
		}
		
		#endregion
	}
}
