/*
 * Loads racing reward tables in two layers: the bag holds one RacingRewardData at the index equal
 * to its Type, and each RacingRewardData holds its ranking tiers in document order.
 * GetRacingAwardValue walks those tiers to find the first one that covers a rank. Both arrays are
 * sized from the count of "List" children before those children are loaded.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class RacingRewardDataBag{
	
		public RacingRewardData[] RewardData{get;protected set;}
		
		public RacingRewardData GetRacingRewardDataByType(int pType)
		{
			// Out-of-range types return null instead of throwing; RewardData itself is set only by
			// LoadFromXML.
			if(pType >= 0 && pType < RewardData.Length)
			{
				return RewardData[pType];
			}
			return null;
		}
		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			
			XmlElement root = xmlDoc.DocumentElement;
			
			int numNotices = XmlHelper.CountChildElements( root, "List", XmlHelper.NameComparison.StartsWith );
			
			RewardData = new RacingRewardData[numNotices];
			
			XmlNodeList childNodes = root.ChildNodes;
			
			foreach ( XmlNode node in childNodes )
			{
				if ( node is XmlElement )
				{
					XmlElement childElem = (XmlElement) node;
					
					if ( childElem.Name.StartsWith("List") )
					{
						RacingRewardData newGuideData = new RacingRewardData();
						newGuideData.Load( childElem );
						
						// Type is used zero-based here, unlike the one-based guide bag, so types
						// must run from 0 to the child count minus one.
						RewardData[ newGuideData.Type ] = newGuideData;	
					}
				}
			}
		}
	}
	
	public class RacingRewardData
	{
		/// <summary>
		/// Reward types by their Type index; 0 is the arena ranking reward sent by mail.
		/// </summary>
		public enum RACING_TYPE
		{
			/// <summary>
			/// The only named member has the value 1; other Type values have no member here.
			/// </summary>
			ARENA_BATTLE_JOININ_WIN = 1,
		}

		public int Type{get;protected set;}
		
		public RacingRewardDataItem[] Items{get;protected set;}
		
		public int GetRacingAwardValue(int rankId)
		{
			int value = 0;
			for(int i = 0;i < Items.Length;i++)
			{
				// Tiers are checked in stored order and the first whose Ranking is at least rankId
				// wins, so tiers must appear in ascending Ranking. With Rankings 1, 3 and 10
				// paying 500, 300 and 100, rank 2 gets 300, and rank 11 matches no tier and gets
				// 0.
				if(rankId <= Items[i].Ranking)
				{
					value = Items[i].Value;
					break;
				}
			}
			
			return value;
			
		}
		
		public void Load(XmlElement pXmlElem)
		{
			this.Type = XmlHelper.ReadIntegerAttribute( pXmlElem, "Type" );
			
			int dataCount = XmlHelper.CountChildElements( pXmlElem, "List", XmlHelper.NameComparison.StartsWith );
			
			Items = new RacingRewardDataItem[dataCount];
			
			XmlNodeList childNodes = pXmlElem.ChildNodes;
			
			int index = 0;
			
			foreach ( XmlNode node in childNodes )
			{
				if ( node is XmlElement )
				{
					XmlElement childElem = (XmlElement) node;
					
					if ( childElem.Name.StartsWith("List") )
					{
						RacingRewardDataItem newGuideData = new RacingRewardDataItem();
						newGuideData.Load( childElem );
						
						// The running index keeps document order, which the tier lookup depends
						// on.
						Items[index] = newGuideData;	
						index++;
					}
				}
			}
		}
		
		
	}
	
	
	
	public class RacingRewardDataItem
	{
		public RacingRewardDataItem()
		{
		}
		
		//-------------------------------------------------------------------------
		// Public and Custom Properties
		//-------------------------------------------------------------------------
		
		public int Ranking{get;protected set;}
		
		public int Value{get;protected set;}
		
		
		//-------------------------------------------------------------------------
		
		public void Load(XmlElement pXmlElem)
		{
			
			this.Ranking = XmlHelper.ReadIntegerAttribute( pXmlElem, "Ranking" );
			
			// An element with a "Reward" attribute uses it; otherwise the value is read from
			// "Number".
			if(pXmlElem.HasAttribute("Reward") == true)
			{
				this.Value = XmlHelper.ReadIntegerAttribute( pXmlElem, "Reward" );
			}
			else
			{
				this.Value = XmlHelper.ReadIntegerAttribute( pXmlElem, "Number" );
			}
			
		}
		
		
	}
}
