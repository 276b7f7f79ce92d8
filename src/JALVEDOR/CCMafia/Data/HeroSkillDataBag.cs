/*
 * Indexes skills loaded from an XML string in two ways: by Id, and by Mark into a nine-slot array
 * where each skill sits at its Level minus one. Lookups by Id return null when the Id is missing,
 * while the Mark-based lookups use the dictionary indexer directly and so expect a Mark that was
 * loaded. LoadFromXML must run first, since it creates both maps.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.CCMafia.Data
{
	public class HeroSkillDataBag
	{
		private Dictionary<int, HeroSkillData> skillDataMap;
		private Dictionary<int, HeroSkillData[]> skillMarkListMap;

		public HeroSkillDataBag()
		{
		}
		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(pXmlString);
			XmlElement xmlElement = xmlDocument.DocumentElement;
				
				this.skillDataMap = new Dictionary<int, HeroSkillData>();
				this.skillMarkListMap = new Dictionary<int, HeroSkillData[]>();
						
				XmlNodeList xmlChildNodeList = xmlElement.ChildNodes;
				foreach (XmlNode xmlChildNode in xmlChildNodeList)
				{
				if (xmlChildNode is XmlElement)
					{
					XmlElement xmlChildElement = (XmlElement)xmlChildNode;
						if (xmlChildElement.Name.StartsWith("List"))
						{
						HeroSkillData data = new HeroSkillData();
							data.Load(xmlChildElement);
						StoreHeroSkill(data);
						}
					}
				}
		}
		
		/// <summary>
		/// A later skill with the same Id, or the same Mark and Level, replaces the earlier one.
		/// Levels must be 1 to 9; any other level throws IndexOutOfRangeException.
		/// </summary>
		private void StoreHeroSkill(HeroSkillData pSkillData)
		{
			this.skillDataMap[pSkillData.Id] = pSkillData;
				
				HeroSkillData[] lSkillDataArray;
			if (this.skillMarkListMap.ContainsKey(pSkillData.Mark))
				{
					lSkillDataArray = this.skillMarkListMap[pSkillData.Mark];
				}
				else
				{
					lSkillDataArray = new HeroSkillData[9];
					this.skillMarkListMap[pSkillData.Mark] = lSkillDataArray;
				}
				lSkillDataArray[pSkillData.Level - 1] = pSkillData;
		}
		
		/// <summary>
		/// Counts filled slots rather than finding the highest level, so a Mark with levels 1, 2
		/// and 4 returns 3. An unknown Mark throws KeyNotFoundException.
		/// </summary>
		public int GetSkillLevelCountForMark(int pMark)
		{
			int lSkillCount = 0;
			HeroSkillData[] lSkillData = this.skillMarkListMap[pMark];
			foreach (HeroSkillData data in lSkillData)
				{
					if (data != null)
					{
						++lSkillCount;
					}
				}
			return lSkillCount;
		}
		
		public int GetSkillIDByMarkAndLevel(int pMark, int pLevel)
		{
			// Throws KeyNotFoundException for an unknown Mark, and NullReferenceException when the
			// slot for that level was never filled.
			int lSkillID = this.skillMarkListMap[pMark][pLevel -1].Id;
			return lSkillID;
		}
		
		public HeroSkillData GetSkillData(int pId)
		{
			if (this.skillDataMap.ContainsKey(pId))
			{
				return this.skillDataMap[pId];		
			}
			return null;
		}
	}
}
