/*
 * Holds a player's attacking army: soldiers are kept as a dictionary from (Id, Level) UnitInfo
 * keys to quantities, and heroes as a list of HeroInfo. The constructor takes both collections as
 * given. Soldier lookups build a temporary UnitInfo and find the entry through its value equality
 * and hash. Heroes are identified by ServerIndexId instead. A separately set selected unit is
 * reported by GetSelectedID, as a hero's ServerIndexId or as a soldier's Id.
 */
using System;
using System.Collections.Generic;

using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.SharedData
{
    /// <summary>
    /// Player's army data.
    /// </summary>
    public class PlayerAttackingArmySharedData
    {
        public const string SHARED_DATA = "JALVEDOR.SharedData.PlayerAttackingArmySharedData";

        /// <summary>
        /// Two units are equal when Id, Level and GetUnitType all match, so a freshly built
        /// instance finds an existing dictionary key.
        /// </summary>
        public class UnitInfo : IEquatable<UnitInfo>
        {

            public UnitInfo(int pId, int pLevel)
            {
                Id = pId;
                Level = pLevel;
            }

            public int Id { get; private set; }

            public int Level { get; private set; }

            public override int GetHashCode()
            {
                // Puts the low 12 bits of Id into bits 16–27 and the low 12 bits of Level into
                // bits 0–11; for example, Id 3 and Level 5 give (3 << 16) + 5 = 196613. Units that
                // differ only above 12 bits share a hash, but Equals still tells them apart.
                return ((Id & 0xFFF) << 16) + (Level & 0xFFF);
            }

            /// <summary>
            /// Equals compares this value, so a soldier and a hero with the same Id and Level are
            /// never equal.
            /// </summary>
            public virtual UnitType GetUnitType()
            {
                return UnitType.Soldier;
            }

            public override bool Equals(object obj)
            {
                if (obj is UnitInfo)
                {
                    return this.Equals((UnitInfo)obj);
                }
                return false;
            }

            public virtual bool Equals(UnitInfo obj)
            {
                // obj must not be null, because its members are read directly.
                return obj.Id == this.Id && obj.Level == this.Level && obj.GetUnitType() == this.GetUnitType();
            }

            public override string ToString()
            {
                return string.Format("(Id={0}, Level={1})", Id, Level);
            }
        }

        /// <summary>
        /// Orders units by Id and then by Level, and puts null before any non-null unit.
        /// </summary>
        public class UnitComparer : IComparer<UnitInfo>, IComparer<HeroInfo>
        {
            public UnitComparer() {}

            public int Compare(UnitInfo x, UnitInfo y)
            {
                // Two nulls compare equal, a null x sorts first (-1) and a null y sorts last (1).
                if (x == null || y == null)
                {
                    if (x == null && y == null)
                    {
                        return 0;
                    }
                    else if (x == null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }

                // For example, (2,5) against (2,3) is decided by Level and gives a positive
                // result, while (1,9) against (2,1) is decided by Id and gives a negative one.
                if (x.Id == y.Id)
                {
                    return x.Level.CompareTo(y.Level);
                }
                return x.Id.CompareTo(y.Id);
            }

            public int Compare(HeroInfo x, HeroInfo y)
            {
                // Heroes are ordered only by the inherited Id and Level, so ServerIndexId,
                // SkillLevel and TalentId play no part.
                return Compare((UnitInfo)x, (UnitInfo)y);
            }
        }

        public enum UnitType
        {
            Soldier,
            Hero,
        }

        /// <summary>
        /// Id holds the hero id, while identity for equality and hashing comes from ServerIndexId.
        /// </summary>
        public class HeroInfo : UnitInfo
        {
            public HeroInfo(int pServerIndexId, int pHeroId, int pLevel, int pSkillLevel, int pTalentId) : base(pHeroId, pLevel)
            {
                this.SkillLevel = pSkillLevel;
                this.TalentId = pTalentId;
                this.ServerIndexId = pServerIndexId;
            }

            public int ServerIndexId { get; private set; }

            public int SkillLevel { get; private set; }

            public int TalentId { get; private set; }

            /// <summary>
            /// Starts false, and SetUsed only sets it to true; nothing in this class clears it.
            /// </summary>
            public bool isUsed { get; private set; }

            public void SetUsed()
            {
                isUsed = true;
            }

            // result if the servers ids are the same
            public override bool Equals(object obj)
            {
                HeroInfo other = obj as HeroInfo;
                // Only ServerIndexId counts, so heroes with different ids or levels but the same
                // ServerIndexId are equal, and a HeroInfo never equals a plain UnitInfo.
                return other != null && other.ServerIndexId == this.ServerIndexId;
            }
            public override int GetHashCode()
            {
                // Uses ServerIndexId alone so the hash agrees with Equals.
                return ServerIndexId;
            }

            public override bool Equals(UnitInfo obj)
            {
                // Sends the typed overload through the object overload so both give the same
                // answer; null yields false because the as cast gives null.
                return Equals((object)obj);
            }

            public override UnitType GetUnitType()
            {
                return UnitType.Hero;
            }

            public override string ToString()
            {
                return string.Format("[Id={0}, Level={1}, ServerIndexId={2}, SkillLevel={3}]", Id, Level, ServerIndexId, SkillLevel);
            }
        }

        private Dictionary<UnitInfo, int> soldierData;
        private List<HeroInfo> heroData;
        private UnitInfo selected;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerAttackingArmySharedData"/> class.
        /// </summary>
        public PlayerAttackingArmySharedData(Dictionary<UnitInfo, int> pSoldierData, List<HeroInfo> pHeroData)
        {
            // Keeps the caller's dictionary and list themselves rather than copies, so changes on
            // either side are seen by both; neither is checked for null.
            soldierData = pSoldierData;
            heroData = pHeroData;
        }

        public ICollection<UnitInfo> GetSoldierData()
        {
            return soldierData.Keys;
        }

        /// <summary>
        /// Gets the soldier quantity for the specific Id and Level.
        /// </summary>
        /// <returns>The quantity. Returns 0 if child not in collection.</returns>
        /// <param name="pId">Identifier.</param>
        /// <param name="pLevel">Level.</param>
        public int GetSoldierQuantity(int pId, int pLevel)
        {
            int ret = 0;
            // The temporary key works because of value equality: GetSoldierQuantity(7, 2) finds
            // the entry stored under a separate UnitInfo(7, 2), and a missing pair gives 0.
            UnitInfo tmpChild = new UnitInfo(pId, pLevel);
            if (soldierData.ContainsKey(tmpChild))
            {
                ret = soldierData[tmpChild];
            }
            return ret;
        }

        public ICollection<HeroInfo> GetHeroData()
        {
            // Returns the internal list itself, so a caller can add or remove heroes through it.
            return heroData;
        }

        /// <summary>
        /// Returns -1 and leaves isHero untouched when nothing is selected; otherwise it sets
        /// isHero and returns either the hero's ServerIndexId or the soldier's Id, which only
        /// isHero tells apart.
        /// </summary>
        public int GetSelectedID(ref bool isHero)
        {
            if (selected == null)
                return -1;

            isHero = (selected.GetUnitType() == UnitType.Hero);
            if (isHero)
            {
                return (selected as HeroInfo).ServerIndexId;
            }
            else
            {
                return selected.Id;
            }
        }

        public void UpdateSelected(UnitInfo pSelected)
        {
            this.selected = pSelected;
        }

        public UnitInfo GetUnit(int pID)
        {
            // Matches on Id only, so when several levels of one soldier Id exist it returns the
            // first key in enumeration order; it returns null if there is no match.
            foreach (UnitInfo unit in soldierData.Keys)
            {
                if (unit.Id == pID)
                {
                    return unit;
                }
            }
            return null;
        }

        public HeroInfo GetHero(int pServerIndexId)
        {
            // List.Find returns the first hero with that ServerIndexId, or null.
            HeroInfo child = heroData.Find(x=>x.ServerIndexId == pServerIndexId);
            return child;
        }

        public string GetDebugString()
        {
            string ret = "Soldiers [(Id, Level) Quantity]: ";
            foreach (KeyValuePair<UnitInfo, int> kvp in soldierData)
            {
                ret += "[" + kvp.Key + ", " + kvp.Value + "], ";
            }
            ret += "\nHeros: ";
            foreach (HeroInfo child in heroData)
            {
                ret += child + ", ";
            }
            // A null selection is appended as an empty string.
            ret += "\nSelected Unit is " + selected;
            return ret;
        }
    }
}
