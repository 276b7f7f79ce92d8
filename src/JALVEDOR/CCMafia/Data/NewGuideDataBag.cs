/*
 * Loads tutorial guide data in three layers: the bag holds one NewGuideData per guide type, each
 * NewGuideData holds its items keyed by ID, and each item carries an ID, a level and a number. The
 * bag sizes its array from the count of "List" children and places each loaded guide at its Type
 * minus one. The soldier, hero and magic getters read fixed slots 0, 1 and 2, so the XML needs
 * types 1, 2 and 3.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

namespace JALVEDOR.CCMafia.Data
{
	public class NewGuideDataBag{
		private NewGuideData[] newGuideDataArray;
		
	
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			
			XmlElement root = xmlDoc.DocumentElement;
			
			// The count matches the same names the loop accepts: any name starting with "List".
			int numNotices = XmlHelper.CountChildElements( root, "List", XmlHelper.NameComparison.StartsWith );
			
			newGuideDataArray = new NewGuideData[numNotices];
			
			XmlNodeList childNodes = root.ChildNodes;
			
			foreach ( XmlNode node in childNodes )
			{
				if ( node is XmlElement )
				{
					XmlElement childElem = (XmlElement) node;
					
					if ( childElem.Name.StartsWith("List") )
					{
						NewGuideData newGuideData = new NewGuideData();
						newGuideData.Load( childElem );

						// Type must lie between 1 and the child count: with three children, Types
						// 1, 2 and 3 fill indexes 0 to 2, and a Type of 0 or 4 throws
						// IndexOutOfRangeException.
						newGuideDataArray[ newGuideData.Type - 1 ] = newGuideData;	
					}
				}
			}
		}
		
		public NewGuideData GetNewGuideSoldiers()
		{
			// Index 0 holds the guide whose Type is 1.
			return newGuideDataArray[0];
		}

		public NewGuideData GetNewGuideHeros()
		{
			return newGuideDataArray[1];
		}

		public NewGuideData GetNewGuideMagics()
		{
			return newGuideDataArray[2];
		}
	}
	
	public class NewGuideData{
		public int Type{get; protected set;}
		private Dictionary<int, NewGuideDataItem> newGuideDataItemMap;
		
		public void Load(XmlElement pXmlElem)
		{
			this.Type = XmlHelper.ReadIntegerAttribute( pXmlElem, "Type" );
			
			XmlNodeList childNodes = pXmlElem.ChildNodes;

			// Recreated on each Load, so a second call keeps only the new element's items.
			newGuideDataItemMap = new Dictionary<int, NewGuideDataItem>();
				
			foreach ( XmlNode node in childNodes )
			{
				if ( node is XmlElement )
				{
					XmlElement childElem = (XmlElement) node;
					
					if ( childElem.Name.StartsWith("List") )
					{
						NewGuideDataItem newGuideDataItem = new NewGuideDataItem();
						newGuideDataItem.Load( childElem );
						
						// A repeated ID replaces the earlier item.
						newGuideDataItemMap[newGuideDataItem.ID] = newGuideDataItem;
					}
				}
			}
		}
		
		/// <summary>
		/// 获得引导数据列表
		/// </summary>
		/// <returns>引导数据列表.</returns>
		public ICollection<NewGuideDataItem> GetItems()
		{
			// Returns the dictionary's live value collection rather than a copy, and its order is
			// not sorted by ID.
			return newGuideDataItemMap.Values;
		}
	}
	
	public class NewGuideDataItem{
		
		public int ID{get; protected set;}
		public int Level{get; protected set;}
		public int Num{get; protected set;}
		
		public void Load(XmlElement pXmlElem)
		{
			this.ID = XmlHelper.ReadIntegerAttribute( pXmlElem, "ID" );
			// Level is read from the "Lvl" attribute.
			this.Level = XmlHelper.ReadIntegerAttribute( pXmlElem, "Lvl" );
			this.Num = XmlHelper.ReadIntegerAttribute( pXmlElem, "Num" );
		}
		
		public override string ToString ()
		{
			// Produces text such as " { [ ID = 3 ], [ Level = 2 ], [ Num = 5 ] }".
			string output = " { ";
			
			output += "[ ID = " + ID + " ], ";
			output += "[ Level = " + Level + " ], ";
			output += "[ Num = " + Num + " ] }";
			
			return output;
		}
	}
	
}
