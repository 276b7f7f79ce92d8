/*
 * Loads the honor-cost rows from an XML string into an array indexed by each row's Number minus
 * one. It then prices the next honor hire by using the day's hire count as that index, capped at
 * the last row.
 */
using System;
using System.Xml;

using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroHonorLotteryDataBag
	{
		private HeroHonorLotteryData[] heroHonorLotteryDataArray;

		
		public HeroHonorLotteryDataBag()
		{
		}
		
		
		public string Name { get; protected set; }
		
		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lXmlDocument = new XmlDocument();
			// A null resolver stops the parser from fetching external DTDs or entities.
			lXmlDocument.XmlResolver = null;
			lXmlDocument.LoadXml(pXmlString);
			XmlElement lXmlElem = lXmlDocument.DocumentElement;
				this.Name = XmlHelper.ReadStringAttribute(lXmlElem, "Name", string.Empty);
			// Only children named exactly List are counted, so the array size matches the rows the
			// loop below stores.
			int lCount = XmlHelper.CountChildElements(lXmlElem, "List", XmlHelper.NameComparison.Equals);
			this.heroHonorLotteryDataArray = new HeroHonorLotteryData[lCount];
				
				XmlNodeList lChildNodeList = lXmlElem.ChildNodes;
				foreach (XmlNode lChildNode in lChildNodeList)
				{
				if (lChildNode is XmlElement)
					{
					XmlElement lChildXmlElement = (XmlElement)lChildNode;
						if (lChildXmlElement.Name.Equals("List"))
						{
						HeroHonorLotteryData lData = new HeroHonorLotteryData();
							lData.Load(lChildXmlElement);
						// Numbers must run from 1 to the count. A Number outside that range throws
						// IndexOutOfRangeException, and a repeated Number overwrites a row and
						// leaves another slot null.
						this.heroHonorLotteryDataArray[lData.Number - 1] = lData;
						}
					}
				}
		}
		
		
		public int GetHireHonorCost(int pHerosHiredTodayWithHonor)
		{
			// With 5 rows, 0 hires so far gives row 1, and 7 hires clamp to index 4 (row 5), so
			// every hire past the end of the table costs the last entry.
			int lEntryIndex = Mathf.Min(pHerosHiredTodayWithHonor, this.heroHonorLotteryDataArray.Length - 1);
			return this.heroHonorLotteryDataArray[lEntryIndex].Honor;
		}
	}
}
