/*
 * Parses an exchange-chip XML document into two lookups. Each root child named "List" is a kind
 * carrying a KindID, and each of its child elements whose name starts with "List" becomes one
 * ExchangeChipData. That entry is appended to its kind's list and also indexed by its own ID.
 * LoadFromXML must be called before any getter, because both maps are null until then, and each
 * call replaces both maps.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class ExchangeChipDataBag
	{
		/// <summary>
		/// The values are KindID numbers, so GetExchangeChipDataByType casts the enum straight to
		/// the kind key; for example, Boost looks up KindID 10.
		/// </summary>
		public enum ExchangeType
		{
			Common = 0,
			Elite = 1,
			Legend = 2,
			Boost = 10,
		}
		
		private Dictionary<int, List<ExchangeChipData>> exchangeChipDataKindIDMap;
		private Dictionary<int, ExchangeChipData> exchangeChipDataIDMap;
		
		public ExchangeChipDataBag()
		{

		}
		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			XmlElement rootElem = xmlDoc.DocumentElement;
			
			exchangeChipDataIDMap = new Dictionary<int, ExchangeChipData>();
			exchangeChipDataKindIDMap = new Dictionary<int, List<ExchangeChipData>>();
			
			XmlNodeList childNodeList = rootElem.ChildNodes;
			foreach (XmlNode node in childNodeList) {
				if (node is XmlElement) {
					XmlElement listElement = (XmlElement)node;
					// Matches the name exactly here, whereas the inner loop uses StartsWith, so an
					// inner element named "List1" is accepted but the same name at root level is
					// skipped.
					if (listElement.Name.Equals("List")) {
						ProcessExchangeChipKind(listElement);
					}
				}
			}
		}
		
		private void ProcessExchangeChipKind(XmlElement pXmlElem)
		{
			int kindID = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindID");
			
			XmlNodeList childNodeList = pXmlElem.ChildNodes;
			foreach (XmlNode node in childNodeList) {
				if (node is XmlElement) {
					XmlElement dogElement = (XmlElement)node;
					if (dogElement.Name.StartsWith("List")) {
						ExchangeChipData data = new ExchangeChipData();
						data.Load(dogElement);
						AddExchangeChipDataByKindID(kindID, data);
						// If two entries share an ID, the later one replaces the earlier one in
						// the ID map, but both stay in their kind lists.
						exchangeChipDataIDMap[data.ID] = data;
					}
				}
			}
		}

		private void AddExchangeChipDataByKindID(int pKindID, ExchangeChipData pData)
		{	
			if (!exchangeChipDataKindIDMap.ContainsKey(pKindID)) {
				exchangeChipDataKindIDMap[pKindID] = new List<ExchangeChipData>();
			}
			exchangeChipDataKindIDMap[pKindID].Add(pData);
		}
		
		public List<ExchangeChipData> GetExchangeChipDataByType(ExchangeType pType)
		{
			return GetExchangeChipDataByKind((int)pType);
		}
		
		public List<ExchangeChipData> GetExchangeChipDataByKind(int pKindId)
		{
			// Returns the stored list itself, so a caller's changes to it show up in later
			// lookups; an unknown kind gives null rather than an empty list.
			if (exchangeChipDataKindIDMap.ContainsKey(pKindId)) {
				return exchangeChipDataKindIDMap[pKindId];
			}
			return null;
		}
		
		public ExchangeChipData GetExchangeChipDataByID(int pId)
		{
			if (exchangeChipDataIDMap.ContainsKey(pId)) {
				return exchangeChipDataIDMap[pId];
			}
			return null;
		}
	}
}
