/*
 * Holds one magic's configuration: a few header attributes plus one MagicDataItem per level, read
 * from the element's "List" children. Load counts those children to size the item array, then
 * loads each child and stores it in the slot for its Level attribute. GetItemByLevel reads that
 * array with the same one-based level, so Load must have run first.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	/// <summary>
	/// 魔法配置数据
	/// </summary>
	public class MagicData
	{
		//-------------------------------------------------------------------------
		// Construction and Destruction
		//-------------------------------------------------------------------------
		
		public MagicData ()
		{
		}
		
		//-------------------------------------------------------------------------
		// Properties
		//-------------------------------------------------------------------------
		
		public int SkillID{ get; protected set; }
		public int BuildLevel{ get; protected set; }
		public string ImageIcon{ get; protected set; }
		public string FullImage{ get; protected set; }
		/// <summary>
		/// Display is read as an array of integers rather than a single value.
		/// </summary>
		public int[] Display{ get; protected set; }
		public int Coexist{ get; protected set; }
		public int SoundID{ get; protected set; }
		public int BroadcastID{ get; protected set; }
		public int Hide{ get; protected set; }
		
		/// <summary>
		/// Returns the array itself rather than a copy, so a caller's changes to its slots are seen
		/// here too.
		/// </summary>
		public MagicDataItem[] Items
		{
			get{ return this.magicDataItemArray; }
		}
		
		//-------------------------------------------------------------------------
		// Members
		//-------------------------------------------------------------------------
		
		private MagicDataItem[] magicDataItemArray;
		
		//-------------------------------------------------------------------------
		// Methods and Functions
		//-------------------------------------------------------------------------
		
		public void Load(XmlElement pXmlElem)
		{
			this.SkillID = XmlHelper.ReadIntegerAttribute( pXmlElem, "SkillID", 0 );
			this.BuildLevel = XmlHelper.ReadIntegerAttribute( pXmlElem, "BuildLevel", 0 );
			
			this.ImageIcon = XmlHelper.ReadStringAttribute( pXmlElem, "ImageIcon", string.Empty );
			this.FullImage = XmlHelper.ReadStringAttribute( pXmlElem, "FullImage", string.Empty );
			this.Display = XmlHelper.ReadIntegerArrayAttribute( pXmlElem, "Display" );
			this.Coexist = XmlHelper.ReadIntegerAttribute( pXmlElem, "Coexist", 0 );
			this.SoundID = XmlHelper.ReadIntegerAttribute( pXmlElem, "SoundID", 0 );
			this.BroadcastID = XmlHelper.ReadIntegerAttribute( pXmlElem, "BroadcastID", 0 );
			this.Hide = XmlHelper.ReadIntegerAttribute( pXmlElem, "Hide", 0 );

			// 魔法信息 List
			XmlNodeList childNodes = pXmlElem.ChildNodes;
			
			// The count uses the same "List" prefix test as the loop below, so the array has one
			// slot per child that will be loaded.
			int numItems = XmlHelper.CountChildElements( pXmlElem, "List", XmlHelper.NameComparison.StartsWith );
			
			magicDataItemArray = new MagicDataItem[numItems];
			
			foreach ( XmlNode node in childNodes )
			{
				if ( node is XmlElement )
				{
					XmlElement childElem = (XmlElement) node;

					// 魔法数据
					if ( childElem.Name.StartsWith("List") )
					{
						MagicDataItem magicData = new MagicDataItem();
						magicData.Load(childElem);
						
						// Level must be read as int because MagicDataItem registers that attribute
						// as int; reading it as another type would fail the unboxing cast.
						int magicLevel = magicData.GetAttribute<int>( MagicDataItem.MagicAttribute.Level );
						
						// Levels must run from 1 to the number of children: with three children at
						// levels 1, 2 and 3 the items land at indexes 0, 1 and 2, while a level of
						// 4 would throw IndexOutOfRangeException.
						if ( magicDataItemArray[magicLevel-1] != null )
						{
							// 有重复的加载数据
						}
						// A repeated level overwrites the earlier item and leaves some other slot
						// null.
						magicDataItemArray[magicLevel-1] = magicData;

						magicData.DebugPrint();
					}
				}
			}
		}
		
		public MagicDataItem GetItemByLevel( int pLevel )
		{
			// Level 1 reads index 0; a level outside 1 to Items.Length throws
			// IndexOutOfRangeException.
			return this.magicDataItemArray[pLevel-1];
		}
		
		//-------------------------------------------------------------------------
	}
}
