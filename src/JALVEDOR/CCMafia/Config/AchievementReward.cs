using System;
using System.Xml;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Config
{
	/// <summary>
	/// What reaching one achievement level pays.
	/// </summary>
	public class AchievementReward
	{
		public enum CurrencyType
		{
			Honor,
			Gold
		}

		public CurrencyType Currency { get; protected set; }

		public int Amount { get; protected set; }

		/// <summary>
		/// Reads the Currency (a CurrencyType name) and Amount attributes.
		/// </summary>
		public void Load(XmlElement pXmlElem)
		{
			Currency = (CurrencyType)Enum.Parse(typeof(CurrencyType), XmlHelper.ReadStringAttribute(pXmlElem, "Currency"));
			Amount = XmlHelper.ReadIntegerAttribute(pXmlElem, "Amount");
		}
	}
}
