/*
 * Parses an XML document into a map of cash reward rows keyed by ID, built from the root element's
 * List children.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class CashRewardDataBag
	{
		private Dictionary<int, CashRewardData> cashRewardDataMap;

		public CashRewardDataBag()
		{

		}
		
		public Dictionary<int, CashRewardData> GetDataMap()
		{
			return this.cashRewardDataMap;
		}
		
		public void LoadFromXML(string pXmlString)
		{
			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			var rootElement = xmlDoc.DocumentElement;
			// Each load replaces the map with a new one, so GetDataMap returns null before the
			// first load and rows never carry over between loads.
			cashRewardDataMap = new Dictionary<int, CashRewardData>();
			var childNodes = rootElement.ChildNodes;
			foreach (XmlNode childNode in childNodes)
			{
				if (childNode is XmlElement)
				{
					var childElement = (XmlElement)childNode;
					if (childElement.Name.Equals("List"))
					{
						var cashRewardData = new CashRewardData();
						cashRewardData.Load(childElement);
						// A repeated ID overwrites the earlier row, so the last List element with
						// that ID wins.
						cashRewardDataMap[cashRewardData.ID] = cashRewardData;
					}
				}
			}
		}
	}
}
