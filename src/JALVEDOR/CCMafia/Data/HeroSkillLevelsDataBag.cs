/*
 * Loads the skill experience table from an XML string, with per-quality multipliers read from the
 * root element and one row per List child, keyed by level. The static GetSkillLevel converts
 * accumulated skill experience into a level by scaling each row's threshold for the hero's
 * quality. It reads the table held by GameData.Instance rather than any instance, so that table
 * must be loaded before the first call.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroSkillLevelsDataBag
	{
		private Dictionary<int, HeroSkillLevelsData> heroSkillLevelsDataMap;

		
		public HeroSkillLevelsDataBag()
		{
		}

		#region Properties
		public string Name { get; protected set; }
		/// <summary>
		/// Multipliers applied to each row's Exp for Blue and Purple heroes; Green uses the raw
		/// values.
		/// </summary>
		public float QualityBlue { get; protected set; }
		public float QualityPurple { get; protected set; }
		#endregion

		#region Data Functions
		public int GetHeroSkillLevelsCount()
		{
			return this.heroSkillLevelsDataMap.Count;
		}
		
		/// <summary>
		/// The argument is the level key; a level not in the table returns null.
		/// </summary>
		public HeroSkillLevelsData GetSkillLevelsDataByIndex(int nIndexID)
		{
			if(this.heroSkillLevelsDataMap.ContainsKey(nIndexID))
			{
				return this.heroSkillLevelsDataMap[nIndexID];
			}
			
			return null;
		}
		#endregion
		
		#region Initialization
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lXmlDocument = new XmlDocument();
			lXmlDocument.XmlResolver = null;
			lXmlDocument.LoadXml(pXmlString);
			XmlElement lXmlElem = lXmlDocument.DocumentElement;
				
				this.Name = XmlHelper.ReadStringAttribute(lXmlElem, "Name", string.Empty);
				this.QualityBlue = XmlHelper.ReadFloatAttribute(lXmlElem, "Quality_Blue");
				this.QualityPurple = XmlHelper.ReadFloatAttribute(lXmlElem, "Quality_Purple");
				
				this.heroSkillLevelsDataMap = new Dictionary<int, HeroSkillLevelsData>();
				
				XmlNodeList lChildNodeList = lXmlElem.ChildNodes;
				foreach (XmlNode lChildNode in lChildNodeList)
				{
					if (lChildNode is XmlElement)
					{
						XmlElement lChildXmlElement = (XmlElement)lChildNode;
						// Same StartsWith match as the hero level table, and a repeated level
						// overwrites the earlier row.
						if (lChildXmlElement.Name.StartsWith("List"))
						{
							HeroSkillLevelsData lHeroSkillLevelsData = new HeroSkillLevelsData();
							lHeroSkillLevelsData.Load(lChildXmlElement);
							
							this.heroSkillLevelsDataMap[lHeroSkillLevelsData.Level] = lHeroSkillLevelsData;
						}
					}
				}
		}
		#endregion

		#region Calculation
		/// <summary>
		/// Starts at 1 and adds one for each threshold nExp reaches. With rows of 100 and 300 and
		/// QualityBlue 1.5, the thresholds are 150 and 450, so 150 exp gives level 2 and 500 gives
		/// level 3. The loop walks keys 1 through the row count, so levels are expected to be
		/// numbered without gaps.
		/// </summary>
		public static int GetSkillLevel(int nExp, HeroQuality pQuality)
		{
			int lLevel = 1;
			HeroSkillLevelsDataBag lHeroSkillLevelsData = GameData.Instance.HeroSkillLevelsData;

			for (int lLv = 1; lLv <= GameData.Instance.HeroSkillLevelsData.GetHeroSkillLevelsCount(); lLv++)
			{
				int lExp = 0;

				// Any other quality leaves lExp at 0, which ends the loop at once and returns
				// level 1.
				if (pQuality == HeroQuality.Green)
				{
					lExp = lHeroSkillLevelsData.GetSkillLevelsDataByIndex(lLv).Exp;
				}
				else
				if (pQuality == HeroQuality.Blue)
				{
					lExp = (int)(lHeroSkillLevelsData.QualityBlue * lHeroSkillLevelsData.GetSkillLevelsDataByIndex(lLv).Exp);
				}
				else
				if (pQuality == HeroQuality.Purple)
				{
					lExp = (int)(lHeroSkillLevelsData.QualityPurple * lHeroSkillLevelsData.GetSkillLevelsDataByIndex(lLv).Exp);
				}
				
				// A zero threshold, whether from the table or from a scaled value truncated by the
				// int cast, also stops the scan, so no later rows are checked.
				if (lExp == 0)
				{
					break;
				}

				// There is no break when a threshold is missed, so the result counts every
				// threshold met; it reads as a level only while the thresholds ascend.
				if( nExp >= lExp )
				{
					lLevel++;
				}
			}

			return lLevel;
		}
		#endregion
	}
}
