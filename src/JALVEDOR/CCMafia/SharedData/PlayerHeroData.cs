/*
 * Keeps the player's heroes in a map keyed by hero id, along with grid and charged-slot limits,
 * the hire model and a resurrection value. Locked hero ids live in heroLockedMap and are mirrored
 * into Unity PlayerPrefs: a count under "HeroLockedCountId", plus one hero id per numeric key "0",
 * "1" and so on. The constructor and Clear reload that set from PlayerPrefs.
 * SetHeroLockedInformation sets the entity's Lock flag and then adds or removes the id, which
 * rewrites PlayerPrefs and saves.
 */
using System;
using System.Collections.Generic;

using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Hero;

using UnityEngine;

namespace JALVEDOR.CCMafia.SharedData
{
	/// <summary>
	/// Player hero data.
	/// </summary>
	public class PlayerHeroData
	{
		private const string PREFIX = "JALVEDOR.CCMafia.SharedData.PlayerHeroData.";

		public const string HERO_INFO_LIST 			= PREFIX + "HERO_INFO_LIST";
		public const string OTHER_HERO_INFO_LIST 	= PREFIX + "OTHER_HERO_INFO_LIST";

		/// <summary>
		/// The key is the hero id and the value is the index it was written under; CheckHeroLocked
		/// looks only at whether the key is present.
		/// </summary>
		public Dictionary<int, int> heroLockedMap;
		private Dictionary<int, HeroEntity> heroMap;

		private int pMaxHeroGridNumber;
		private int pMaxChargeHeroNumber;
		/// <summary>
		/// Holds the locked count, while the locked ids themselves sit under bare numeric keys.
		/// </summary>
		private string pHeroLockedCountId = "HeroLockedCountId";

		public PlayerHeroData()
		{
			pMaxChargeHeroNumber = 0;
			heroLockedMap = new Dictionary<int, int>();
			heroMap = new Dictionary<int, HeroEntity>();
			hireModel = HeroConsts.Hero_Hire_Model.Gold;
			// Must run after heroLockedMap is created, since it clears and fills that map.
			LoadHeroLocked();
		}

		public HeroConsts.Hero_Hire_Model hireModel
		{
			get;
			set;
		}

		public int HeroRessurrection { get; private set; }

		public HeroEntity GetHeroInfoByID(int pHeroID)
		{
			if (heroMap.ContainsKey(pHeroID))
			{
				HeroEntity pEntity = heroMap[pHeroID];
				return pEntity;
			}
			return null;
		}

        public HeroEntity GetHeroInfoByHeroBaseId(int pHeroBaseId)
        {
            // Linear scan on HeroSiteID that returns the first match in enumeration order, or
            // null.
            Dictionary<int, HeroEntity>.Enumerator i = heroMap.GetEnumerator();
            HeroEntity entity = null;
            while (i.MoveNext())
            {
                if (i.Current.Value.HeroSiteID == pHeroBaseId)
                {
                    entity = i.Current.Value;
                    break;
                }
            }
            return entity;
        }

		public void Clear()
		{
			pMaxChargeHeroNumber = 0;
			heroLockedMap.Clear();
			heroMap.Clear();
			hireModel = HeroConsts.Hero_Hire_Model.Gold;
			// Reloads locks from PlayerPrefs rather than discarding them, so locked ids survive
			// clearing the in-memory state.
			LoadHeroLocked();
			HeroRessurrection = 0;
		}

		public void SetHeroRessurrection(int pRessurrection)
		{
			// Only ever raises the value; a lower or equal value is ignored, and only Clear resets
			// it to 0.
			if (pRessurrection > HeroRessurrection)
			{
				HeroRessurrection = pRessurrection;
			}
		}

		/// <summary>
		/// sets the max hero grid number.
		/// </summary>
		public void SetMaxHeroGridNumber(int pNumber)
		{
			pMaxHeroGridNumber = pNumber;
		}

		/// <summary>
		/// gets the max hero grid number.
		/// </summary>
		/// <returns>The max hero grid number.</returns>
		public int GetMaxHeroGridNumber()
		{
			return pMaxHeroGridNumber;
		}

		public void SetHeroChargedGridMaxNumber(int pMaxNumber)
		{
			pMaxChargeHeroNumber = pMaxNumber;
		}

		public int GetHeroChargedGridMaxNumber()
		{
			return pMaxChargeHeroNumber;
		}

		public Dictionary<int, HeroEntity> GetHeroMap()
		{
			return heroMap;
		}

		public int GetHeroCount()
		{
			return heroMap.Count;
		}

		public void AddHeroEntity(int pHeroID, HeroEntity pHeroEntity)
		{
			// Indexer assignment adds or replaces, so a repeated id overwrites the earlier entity;
			// ModifyHeroEntity does the same.
			heroMap[pHeroID] = pHeroEntity;
		}

		public void ModifyHeroEntity(int pHeroID, HeroEntity pHeroEntity)
		{
			heroMap[pHeroID] = pHeroEntity;
		}

		public void RemoveHeroEntity(int pHeroID)
		{
			// Leaves the lock map and PlayerPrefs untouched.
			heroMap.Remove(pHeroID);
		}

		public bool CheckHeroLocked(int pHeroId)
		{
			bool islocked = false;
			if (heroLockedMap.ContainsKey(pHeroId))
			{
				islocked = true;
			}
			return islocked;
		}

		public void SetHeroLockedInformation(int pHeroId, bool pLocked)
		{
			HeroEntity entity = GetHeroInfoByID(pHeroId);
			// For an unknown hero id, neither the entity nor the lock data changes.
			if (entity == null)
			{
				return;
			}

			entity.Lock = pLocked;
			// HeroEntity is a class, so setting Lock has already changed the stored object; this
			// writes the same reference back.
			ModifyHeroEntity(pHeroId, entity);

			if (pLocked)
			{
				AddHeroLocked(pHeroId);
			}
			else
			{
				RemoveHeroLocked(pHeroId);
			}
		}

		private string GetStringByPrefabsKey(string pKey)
        {
            string context = null;
            if (PlayerPrefs.HasKey(pKey))
            {
                context = PlayerPrefs.GetString(pKey);
            }
            return context;
        }

        private int GetIntByPrefabsKey(string pKey)
        {
            int context = 0;
            if (PlayerPrefs.HasKey(pKey))
            {
                context = PlayerPrefs.GetInt(pKey);
            }
            return context;
        }

        private void SetStringOfPrefabs(string pKey, string pContext)
        {
            PlayerPrefs.SetString(pKey, pContext);
        }

        private void SetIntOfPrefabs(string pKey, int pContext)
        {
            PlayerPrefs.SetInt(pKey, pContext);
        }

        private void SavePrefabs()
        {
            // Stores the count so LoadHeroLocked knows how many numeric keys to read, then flushes
            // PlayerPrefs to disk.
            SetIntOfPrefabs(pHeroLockedCountId, heroLockedMap.Count);
            PlayerPrefs.Save();
        }

        private void DeletePrefabsContextByKey(string pKey)
        {
            PlayerPrefs.DeleteKey(pKey);
        }

        private void LoadHeroLocked()
        {
            heroLockedMap.Clear();
            // For example, a count of 2 with "0"→12 and "1"→40 rebuilds {12:0, 40:1}; an absent
            // count reads as 0 and gives an empty map.
            int count = GetIntByPrefabsKey(pHeroLockedCountId);
            int context = 0;
            for (int i = 0; i < count; i++)
            {
                context = GetIntByPrefabsKey(i.ToString());
                heroLockedMap[context] = i;
            }
        }

        private void RemoveHeroLocked(int pHeroId)
        {
            if (!heroLockedMap.ContainsKey(pHeroId))
                return;
            int count = heroLockedMap.Count;
            DeletePrefabsContextByKey(count.ToString());
            heroLockedMap.Remove(pHeroId);
            // Rewrites the remaining ids under keys 0 to n-1 in enumeration order, then saves the
            // new count.
            Dictionary<int, int>.Enumerator iterator = heroLockedMap.GetEnumerator();
            count = 0;
            while (iterator.MoveNext())
            {
                SetIntOfPrefabs(count.ToString(), iterator.Current.Key);
                count++;
            }
            SavePrefabs();
        }

        private void AddHeroLocked(int pHeroId)
        {
            // Appends at the next index: with 2 ids locked, the new id goes under key "2" and the
            // saved count becomes 3.
            int count = heroLockedMap.Count;
            heroLockedMap[pHeroId] = count;
            SetIntOfPrefabs(count.ToString(), pHeroId);
            SavePrefabs();
        }

    }

	/// <summary>
	/// Hero entity.
	/// </summary>
	public class HeroEntity
	{
		public HeroEntity()
		{
			Lock 	= false;
		}

		public int ServerIndexId { get; set; }

		public int HeroID { get; set; }

		public int Exp { get; set; }

		public int SkillExp { get; set; }

		public int Lvl { get; set; }

		public ushort SkillId { get; set; }

		public ushort TalentId { get; set; }

		public float DeathEndTime { get; set; }

		public int HeroSiteID { get; set; }

		public ushort HeroTowerID { get; set; }

		public bool Lock { get; set; }

        /// <summary>
        /// Starts at 1 and keeps that value when GameData has no entry for HeroID; otherwise the
        /// level comes from SkillExp and the hero's quality.
        /// </summary>
        public int CalculateSkillLevel()
        {
            int level = 1;
            Data.HeroData data = Data.GameData.Instance.HeroData.GetHeroData(HeroID);
            if (data != null)
            {
                level = HeroSkillLevelsDataBag.GetSkillLevel(SkillExp, data.Quality);
            }
            return level;
        }
    }
}
