/*
 * Loads shop configuration from an XML string and sorts each "List" child by its "Type" attribute.
 * Type 4 fills the gem-and-resource purchase shop, type 5 the shield purchase shop, and every
 * other type becomes a ShopData keyed by its own Type. The getters hand back the two purchase
 * shops, or the item ids of one ShopData, so LoadFromXML must run first.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class ShopDataBag
	{
	
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Data.ShopDataBag"/> class.
		/// Default construction and initialization.
		/// </summary>
		public ShopDataBag ()
		{
		}
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Members
		//-------------------------------------------------------------------------
		
		private Dictionary<int, ShopData> shopDataMap;
		private PurchaseShopData purchaseGemsAndResourceShopData;
		private PurchaseShopData purchaseShieldShopData;
		/// <summary>
		/// 从xml字符串载入shop配置数据
		/// </summary>
		/// <param name="pXmlString">xml字符串.</param>
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDoc = new XmlDocument();
			
			xmlDoc.LoadXml(pXmlString);
			
			XmlElement root = xmlDoc.DocumentElement;
			
			// Only the map is recreated; the two purchase fields keep their old objects if a later
			// load has no element of type 4 or 5.
			shopDataMap = new Dictionary<int, ShopData>();
			
			XmlNodeList childNodes = root.ChildNodes;
			foreach ( XmlNode node in childNodes )
			{
				if ( node is XmlElement )
				{
					XmlElement childElem = (XmlElement) node;
					if(childElem.Name.StartsWith("List"))
					{
						int shopType = XmlHelper.ReadIntegerAttribute(childElem, "Type");
						
						// If several elements share type 4 or 5, the last one replaces the others.
						if(4 == shopType)
						{
							purchaseGemsAndResourceShopData = new PurchaseShopData();
							purchaseGemsAndResourceShopData.Load(childElem);
						}
						else if(5 == shopType)
						{
							purchaseShieldShopData = new PurchaseShopData();
							purchaseShieldShopData.Load(childElem);
						}
						else
						{
							ShopData shopData = new ShopData();
							shopData.Load(childElem);
							shopDataMap[shopData.Type] = shopData;
						}	
					}
				}
				
			}
		}
		
		public int[] getBuildingCatagoryBuildingIDS(int pID)
		{
			// The dictionary indexer throws KeyNotFoundException when no shop has this type.
			ShopData shopData = shopDataMap[pID];
			int[] buildingIDS = new int[shopData.ShopItems.Length];
			for(int i = 0; i < buildingIDS.Length; i++)
			{
				// Copies each item's Id, keeping the shop's item order.
				buildingIDS[i] = shopData.ShopItems[i].Id;
			}
						
			return buildingIDS;
		}
		
		public PurchaseShopData getPurchaseGemAndResourcesShopData()
		{
			return purchaseGemsAndResourceShopData;
		}
		
		public PurchaseShopData getPurchaseShieldShopData()
		{
			return purchaseShieldShopData;
		}
	}
}
