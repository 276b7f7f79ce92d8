/*
 * Loads all magic configurations from an XML string and indexes them twice: whole MagicData
 * records by their SkillID, and every per-level item by its own SkillID. The root's "Name"
 * attribute is kept as the bag's name. Lookups return null for unknown ids, and both maps exist
 * only after LoadFromXML has run.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class MagicDataBag
	{
		//-------------------------------------------------------------------------
		// Constructor and Destructor
		//-------------------------------------------------------------------------
		
		public MagicDataBag()
		{
		}
		
		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public string Name{ get; protected set; }
		
		//-------------------------------------------------------------------------
		
		//-------------------------------------------------------------------------
		// Members
		//-------------------------------------------------------------------------
		
		private Dictionary<int, MagicData> magicDataMap;
		/// <summary>
		/// Gathers the items of all magics into one map, so each per-level SkillID must be unique
		/// across the whole file to stay reachable.
		/// </summary>
		private Dictionary<int, MagicDataItem> magicDataItemMap;
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------

		/// <summary>
		/// 从xml字符串载入魔法配置数据
		/// </summary>
		/// <param name="pXmlString">xml字符串.</param>
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			
			XmlElement root = xmlDoc.DocumentElement;
			
			this.Name = XmlHelper.ReadStringAttribute( root, "Name", string.Empty );
			
			// Both maps are replaced each time, so a second load discards the first.
			magicDataMap = new Dictionary<int, MagicData>();
			magicDataItemMap = new Dictionary<int, MagicDataItem>();
			
			XmlNodeList childNodes = root.ChildNodes;
			
			foreach ( XmlNode node in childNodes )
			{
				if ( node is XmlElement )
				{
					XmlElement childElem = (XmlElement) node;

					// 魔法数据
					if ( childElem.Name.StartsWith("List") )
					{
						MagicData magicData = new MagicData();
						magicData.Load(childElem);
						
						// A later magic with the same SkillID replaces the earlier record.
						magicDataMap[ magicData.SkillID ] = magicData;

						foreach ( MagicDataItem item in magicData.Items )
						{
							int skillID = item.SkillID;
							
							if ( magicDataItemMap.ContainsKey(skillID) )
							{
								// 有重复的加载数据
							}
							// When an item SkillID repeats, the later item is the one kept.
							magicDataItemMap[skillID] = item;
						}
					}
				}
			}
		}
		
		public MagicData GetMagicData( int pSkillID )
		{
			if ( magicDataMap.ContainsKey( pSkillID ) )
			{
				return magicDataMap[pSkillID];
			}
			
			return null;
		}

		public MagicDataItem GetMagicDataItem( int pSkillID )
		{
			if ( magicDataItemMap.ContainsKey( pSkillID ) )
			{
				return magicDataItemMap[pSkillID];
			}
			
			return null;
		}
		
		//-------------------------------------------------------------------------
	}
}
