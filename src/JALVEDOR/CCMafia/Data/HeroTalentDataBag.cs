/*
 * Loads every hero talent from an XML string and keeps two lookups: talents by Id, and for each
 * Mark a five-slot array indexed by level. Each child element whose name starts with "List"
 * becomes the subclass chosen by its "Talent_Type" attribute, is loaded, then is stored in both
 * maps. Lookups by server id go through the game's talent indexing table to find the local id
 * first. LoadFromXML must run before any lookup, since it creates both maps.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroTalentDataBag
	{
		#region Members
		
		private Dictionary<int, HeroTalentData> talentDataMap;
		private Dictionary<int, HeroTalentData[]> talentMarkListMap;
		
		#endregion
		
		public HeroTalentDataBag()
		{
		}
		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(pXmlString);
			
			XmlElement root = xmlDoc.DocumentElement;
			
			// Both maps are replaced on every load, so a second call to LoadFromXML drops the
			// talents of the previous one.
			talentDataMap = new Dictionary<int, HeroTalentData>();
			talentMarkListMap = new Dictionary<int, HeroTalentData[]>();
			
			XmlNodeList childNodes = root.ChildNodes;
			
			foreach ( XmlNode node in childNodes )
			{
				if ( node is XmlElement )
				{
					XmlElement childElem = (XmlElement) node;
					
					if ( childElem.Name.StartsWith( "List" ) )
					{
						HeroTalentData talent = this.ReadHeroTalentData( childElem );
						this.StoreHeroTalent( talent );
					}
				}
			}
		}
		
		public HeroTalentData GetHeroTalentDataByIdFromServer( int pServerTalentId )
		{
			// Translates a server talent id into the local SkillId; the result is null when either
			// the index entry or the local talent is missing.
			TalentIndexingData talentIndexingData = GameData.Instance.TalentIndexingData.GetTalentData( pServerTalentId );
			
			HeroTalentData data = null;
			
			if ( talentIndexingData != null )
			{
				int talentId = talentIndexingData.SkillId;
				data  = this.GetTalentData( talentId );
			}
			
			return data;
		}
		
		private HeroTalentData ReadHeroTalentData( XmlElement pElement )
		{
			// Reads the same attribute base Load reads later, only to pick which subclass to
			// create.
			HeroTalentType talentType = (HeroTalentType) XmlHelper.ReadIntegerAttribute( pElement, "Talent_Type", -1 );
			
			HeroTalentData data = null;
			
			switch ( talentType )
			{
			case HeroTalentType.Revive:
				data = new ReviveTalentData();
				break;
			case HeroTalentType.AttributeChange:
				data = new AttributeChangeTalentData();
				break;
			case HeroTalentType.Buffer:
				data = new BufferTalentData();
				break;
			case HeroTalentType.CauseDamage:
				data = new CauseDamageTalentData();
				break;
			case HeroTalentType.DamageAbsorption:
				data = new DamageAbsorptionTalentData();
				break;
			case HeroTalentType.InflictedDamageEnhancement:
				data = new InflictedDamageModifierTalentData();
				break;
			// RoleModel and OriginalGangsta both become RegularTalentData, which adds only a
			// Value.
			case HeroTalentType.RoleModel:
			case HeroTalentType.OriginalGangsta:
				data = new RegularTalentData();
				break;
			}
			
			data.Load( pElement );
			
			return data;
		}
		
		private void StoreHeroTalent( HeroTalentData pTalentData )
		{
			// A later talent with the same Id replaces the earlier one.
			talentDataMap[ pTalentData.Id ] = pTalentData;
			
			HeroTalentData[] dataList = null;
			if ( talentMarkListMap.ContainsKey(pTalentData.Mark) )
			{
				dataList = talentMarkListMap[pTalentData.Mark];
			}
			else
			{
				// Each mark gets five slots, one per level.
				dataList = new HeroTalentData[5];
				talentMarkListMap[pTalentData.Mark] = dataList;
			}
			
			// Level 1 goes to index 0, so Mark 7 with Lvl 3 lands in talentMarkListMap[7][2]; a
			// level below 1 or above 5 throws IndexOutOfRangeException.
			dataList[ pTalentData.Level - 1 ] = pTalentData;
		}
		
		public HeroTalentData GetTalentData( int pId )
		{
			// Unknown ids return null instead of throwing.
			if ( talentDataMap.ContainsKey( pId ) )
			{
				return talentDataMap[pId];
			}
			
			return null;
		}
	}
}
