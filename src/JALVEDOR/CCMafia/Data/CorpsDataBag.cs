/*
 * Parses the corps table: root attributes give the name and the create and invite costs, and each
 * List child becomes a CorpsData stored in the array slot given by its KindID. GetCorpData returns
 * null rather than throwing when the array is unloaded or the index falls outside it.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class CorpsDataBag
	{
		private CorpsData[] corpsDataArray;

		public string Name
		{
			get;
			protected set;
		}
		
		public int CreateMoney
		{
			get;
			protected set;
		}
		
		public int InviteMoney
		{
			get;
			protected set;
		}
		
		public CorpsData GetCorpData(int pKindID)
		{
			if (this.corpsDataArray == null)
				return null;
			if (pKindID < this.corpsDataArray.Length && pKindID >= 0)
				return this.corpsDataArray[pKindID];
			return null;
		}
		
		public void LoadFromXML(string pXmlString)
		{
			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			var rootElement = xmlDoc.DocumentElement;
			this.Name = XmlHelper.ReadStringAttribute(rootElement, "Name", string.Empty);
			this.CreateMoney = XmlHelper.ReadIntegerAttribute(rootElement, "CreateMoney");
			this.InviteMoney = XmlHelper.ReadIntegerAttribute(rootElement, "InviteMoney");
			// The array has one slot per List child, so KindIDs must run from 0 to the count minus
			// one; with three List children, KindID 3 would throw, and a repeated KindID leaves
			// another slot null.
			int maxNum = XmlHelper.CountChildElements(rootElement, "List", XmlHelper.NameComparison.Equals);
			this.corpsDataArray = new CorpsData[maxNum];
			var childNodes = rootElement.ChildNodes;
			foreach (XmlNode childNode in childNodes)
			{
				if (childNode is XmlElement)
				{
					var childElement = (XmlElement)childNode;
					if (childElement.Name.Equals("List"))
					{
						var corpsData = new CorpsData();
						corpsData.Load(childElement);
						this.corpsDataArray[corpsData.KindID] = corpsData;
					}
				}
			}
		}



		public CorpsDataBag()
		{

		}
	}
}
