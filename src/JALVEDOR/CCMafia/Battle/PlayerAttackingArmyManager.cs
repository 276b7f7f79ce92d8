/*
 * Tracks the player's attacking army during a battle and drops the selected unit wherever the
 * ground grid is touched. Initialize gathers completed soldiers from each army camp and living
 * trained heroes from shared data, precaches them, and picks a first selection. Soldier counts are
 * kept twice: as a total per unit and as a count per army camp, so each drop can be charged to a
 * camp that still holds that unit. Heroes are single-use and are marked used when dropped. Each
 * selection change, from a drop or from a select notification, is pushed into the shared army
 * data, and its container is notified. Dispose removes the listeners that Initialize adds.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.NC;
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Audio;

namespace JALVEDOR.CCMafia.Battle
{
    public class PlayerAttackingArmyManager
    {
        /// <summary>
        /// Registered in the DataCenter at construction; its NotifyChange is raised after every
        /// selection update.
        /// </summary>
        protected DataContainer<PlayerAttackingArmySharedData> attackingArmyDataContainer = null;
        protected PlayerAttackingArmySharedData attackingArmyData = null;

        /// <summary>
        /// Total deployable count per soldier unit across all camps. RemoveSoldier sets exhausted
        /// entries to 0 rather than removing them.
        /// </summary>
        protected Dictionary<PlayerAttackingArmySharedData.UnitInfo, int> soldierData;
        protected List<PlayerAttackingArmySharedData.HeroInfo> heroData;
        /// <summary>
        /// Per-camp soldier counts keyed by camp id; a camp is removed once it holds no soldiers.
        /// </summary>
        private Dictionary<int, ArmyCampSoldierData> armyCampSoldierData;

        protected PlayerAttackingArmySharedData.UnitInfo selectedUnit;
        protected BattleController battleController;

        /// <summary>
        /// Defines the display order: heroData is sorted once with it, and soldier keys are sorted
        /// with it on every GetSortedSoldierData call.
        /// </summary>
        protected PlayerAttackingArmySharedData.UnitComparer uc = new PlayerAttackingArmySharedData.UnitComparer();

        public PlayerAttackingArmyManager(BattleController pController)
        {
            soldierData = new Dictionary<PlayerAttackingArmySharedData.UnitInfo, int>();
            heroData = new List<PlayerAttackingArmySharedData.HeroInfo>();
            armyCampSoldierData = new Dictionary<int, ArmyCampSoldierData>();
            attackingArmyData = new PlayerAttackingArmySharedData(soldierData, heroData);
            attackingArmyDataContainer = DataCenter.Instance.CreateData<PlayerAttackingArmySharedData>("JALVEDOR.SharedData.PlayerAttackingArmySharedData", attackingArmyData);

            this.battleController = pController;
            // Stays false until Initialize has loaded the army and hooked the selection listeners.
            IsInitialized = false;
        }

        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// Loads soldiers, then heroes. It sorts the heroes, selects a first unit and subscribes to
        /// selection notifications. The same soldier at the same level in two camps adds to one
        /// total while each camp keeps its own count.
        /// </summary>
        public virtual void Initialize()
        {
            //Soldiers
            DataContainer<ICollection<int>> armyCampIdsContainer = DataCenter.Instance.GetData<ICollection<int>>("JALVEDOR.CCMafia.SharedData.BuildingManagerData.PLAYERS_ARMY_CAMP_IDS");
            ICollection<int> armyCampIds = armyCampIdsContainer.Data;
            DataContainer<TrainingCenterSharedData> trainingCenterSharedDataContainer = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data");
            TrainingCenterSharedData trainingCenterSharedData = trainingCenterSharedDataContainer.Data;

            foreach (int armyCampId in armyCampIds)
            {
                DataContainer<ArmyCampSharedData> armyCampSharedDataContainer = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(armyCampId));
                foreach (ArmyCampSharedData.SoldierCompleted soldierCompleted in armyCampSharedDataContainer.Data.GetCompletedSoldiers())
                {
                    // Get soldier
                    int soldierId = soldierCompleted.SoldierId;
                    // The training center level is offset by one; for example, a returned 2 gives
                    // level 3.
                    int level = trainingCenterSharedData.GetLevelForSoldier(soldierCompleted.SoldierId) + 1;                    
                    int numberOfSoldiersDeployable = soldierCompleted.Quantity;

                    AddSoldier(soldierId, level, numberOfSoldiersDeployable, armyCampId);
                    battleController.MobileUnitManager.PreCacheAttackingSoldiers(soldierId, level, numberOfSoldiersDeployable);
                }
            }

            //Heroes
            DataContainer<PlayerHeroData> playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
            PlayerHeroData dataOfTrainedHeroes = playerHeroDataContainer.Data;
            foreach (KeyValuePair<int, HeroEntity> iter in dataOfTrainedHeroes.GetHeroMap())
            {
                HeroEntity hero = iter.Value;
                // Only heroes with a positive HeroSiteID are considered. A hero whose DeathEndTime
                // is still in the future is passed as dead and not added by AddHero, yet is still
                // precached on the next line.
                if (hero.HeroSiteID > 0)
                {
                    int heroSkillLevel = hero.CalculateSkillLevel();
                    AddHero(hero.ServerIndexId, hero.HeroID, hero.Lvl, heroSkillLevel, hero.TalentId, 
                            hero.DeathEndTime > Time.GetCurrentTimeStampSec());
                    battleController.MobileUnitManager.PreCacheAttackingHeros(hero.HeroID, hero.Lvl, 1);
                }
            }

            // GetNextSelectedUnit walks heroData in place, so the hero order it uses is the order
            // set by this one sort.
            heroData.Sort(uc);
            // Passing null skips the keep-current-soldier rule, so the first unused hero is
            // chosen, or else the first soldier in comparer order with a positive count.
            UpdateSelection(GetNextSelectedUnit(null));

            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_SOLDIER", SelectUnitNotificationHandler);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_HERO", SelectHeroNotificationHandler);
            IsInitialized = true;
        }

        /// <summary>
        /// Does nothing when no unit is selected. A soldier drop is charged to the first camp found
        /// holding that unit and plays the unit-drop sound. A hero drop uses the hero's own server
        /// id and plays the boss-drop sound. Either way, the selection then moves on, possibly to
        /// null.
        /// </summary>
        public virtual void GroundGridTouchedEventHandler(Point2D pPoint)
        {
            if(selectedUnit != null)
            {
                PlayerAttackingArmySharedData.UnitInfo newSelection = null;

                if(selectedUnit.GetUnitType() == PlayerAttackingArmySharedData.UnitType.Soldier)
                {
                    ArmyCampSoldierData data = FindArmyCampWithSoldier(selectedUnit);
                    battleController.MobileUnitManager.AddAttackerSoldier(pPoint, selectedUnit.Id, selectedUnit.Level, data.ArmyCampId);
                    SoundFXManager.Instance.PlaySoundFX("Battle_Drop_Unit");
                    newSelection = UpdateDeployedSoldier(selectedUnit, data.ArmyCampId);
                }
                else if(selectedUnit.GetUnitType() == PlayerAttackingArmySharedData.UnitType.Hero)
                {
                    PlayerAttackingArmySharedData.HeroInfo info = selectedUnit as PlayerAttackingArmySharedData.HeroInfo;
                    battleController.MobileUnitManager.AddAttackerHero(pPoint, info.Id, info.ServerIndexId, info.Level, info.SkillLevel, info.TalentId);
                    SoundFXManager.Instance.PlaySoundFX("Battle_Drop_Boss");
                    newSelection = UpdateDeployedHero(selectedUnit);
                }

                UpdateSelection(newSelection);
            }
        }

        /// <summary>
        /// True if any soldier total is above zero or any hero is unused; zero-count soldier
        /// entries and used heroes do not count.
        /// </summary>
        public bool HasAttackers()
        {
            int numberOfAttackableSoldiers = 0;
            int numberOfAttackableHeroes = 0;

            foreach(KeyValuePair<PlayerAttackingArmySharedData.UnitInfo, int> iter in soldierData)
            {
                if(iter.Value > 0)
                    ++numberOfAttackableSoldiers;
            }
            foreach(PlayerAttackingArmySharedData.HeroInfo hero in heroData)
            {
                if (!hero.isUsed)
                    ++numberOfAttackableHeroes;
            }

            return numberOfAttackableSoldiers > 0 || numberOfAttackableHeroes > 0;
        }

        /// <summary>
        /// Adds to the running total for this soldier id and level, then records the same quantity
        /// against the given camp.
        /// </summary>
        protected void AddSoldier(int pSoldierId, int pLevel, int pQuantity, int pArmyCampId)
        {
            PlayerAttackingArmySharedData.UnitInfo info = new PlayerAttackingArmySharedData.UnitInfo(pSoldierId, pLevel);

            int numberOfSoldiers = 0;
            if(soldierData.ContainsKey(info))
            {
                numberOfSoldiers = soldierData[info];
            }
            numberOfSoldiers += pQuantity;
            soldierData[info] = numberOfSoldiers;

            AddSoldierToArmyCampData(info, pQuantity, pArmyCampId);
        }

        /// <summary>
        /// Overridable so a subclass can skip camp bookkeeping.
        /// </summary>
        protected virtual void AddSoldierToArmyCampData(PlayerAttackingArmySharedData.UnitInfo pInfo, int pQuantity, int pArmyCampId)
        {
            ArmyCampSoldierData data = null;
            if(armyCampSoldierData.ContainsKey(pArmyCampId))
            {
                data = armyCampSoldierData[pArmyCampId];
            }
            else
            {
                data = new ArmyCampSoldierData(pArmyCampId);
                armyCampSoldierData[pArmyCampId] = data;
            }
            data.AddSoldier(pInfo, pQuantity);
        }

        /// <summary>
        /// Takes one soldier from the total, flooring at 0 and keeping the key. It throws if this
        /// id and level were never added. The unit is then also removed from the camp's count.
        /// </summary>
        protected void RemoveSoldier(int pSoldierId, int pLevel, int pArmyCampId)
        {
            PlayerAttackingArmySharedData.UnitInfo info = new PlayerAttackingArmySharedData.UnitInfo(pSoldierId, pLevel);
            int numberOfSoldiers = soldierData[info];
            numberOfSoldiers--;
            if (numberOfSoldiers <= 0)
            {
                soldierData[info] = 0;
            }
            else
            {
                soldierData[info] = numberOfSoldiers;
            }

            RemoveSoldierFromArmyCampData(info, pArmyCampId);
        }

        /// <summary>
        /// Decrements the camp's count and drops the camp once it is empty, so
        /// FindArmyCampWithSoldier no longer finds it.
        /// </summary>
        protected virtual void RemoveSoldierFromArmyCampData(PlayerAttackingArmySharedData.UnitInfo pInfo, int pArmyCampId)
        {
            ArmyCampSoldierData data = armyCampSoldierData[pArmyCampId];
            bool removed = data.RemoveSoldier(pInfo);

            if(data.IsEmpty())
            {
                armyCampSoldierData.Remove(data.ArmyCampId);
            }
        }

        /// <summary>
        /// Returns the first camp in dictionary enumeration order that still holds the unit, or
        /// null when none does.
        /// </summary>
        private ArmyCampSoldierData FindArmyCampWithSoldier(PlayerAttackingArmySharedData.UnitInfo pInfo)
        {
            ArmyCampSoldierData result = null;
            foreach(KeyValuePair<int, ArmyCampSoldierData> iter in armyCampSoldierData)
            {
                if(iter.Value.ContainsSoldier(pInfo))
                {
                    result = iter.Value;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new sorted list of all soldier keys, including those whose count has reached
        /// 0.
        /// </summary>
        private List<PlayerAttackingArmySharedData.UnitInfo> GetSortedSoldierData()
        {
            List<PlayerAttackingArmySharedData.UnitInfo> sortedList = new List<PlayerAttackingArmySharedData.UnitInfo>(soldierData.Keys);
            sortedList.Sort(uc);
            return sortedList;
        }

        /// <summary>
        /// Dead heroes are not added; no check is made for a hero being added twice.
        /// </summary>
        protected void AddHero(int pServerIndexId, int pHeroId, int pLevel, int pSkillLevel, int pTalentId, bool pIsDead)
        {
            if (pIsDead)
                return;
            PlayerAttackingArmySharedData.HeroInfo info = new PlayerAttackingArmySharedData.HeroInfo(pServerIndexId, pHeroId, pLevel, pSkillLevel, pTalentId);
            heroData.Add(info);
        }

        /// <summary>
        /// Marks the matching hero as used rather than removing it, so the list keeps its sorted
        /// order while selection and HasAttackers skip the hero.
        /// </summary>
        private void RemoveHero(PlayerAttackingArmySharedData.HeroInfo pHero)
        {
            heroData.Find((PlayerAttackingArmySharedData.HeroInfo x) => x == pHero).SetUsed();
        }

        /// <summary>
        /// Looks the unit up by id in the shared army data and makes it the selection, replacing
        /// whatever was selected.
        /// </summary>
        protected void SelectUnitNotificationHandler(int pID)
        {
            UpdateSelection(attackingArmyData.GetUnit(pID));            
        }

        protected void SelectHeroNotificationHandler(int pServerIndexId)
        {
			UpdateSelection(attackingArmyData.GetHero(pServerIndexId));		
        }

        /// <summary>
        /// The order matters: the local field is set first, then the shared data, and only then are
        /// listeners notified.
        /// </summary>
        protected void UpdateSelection(PlayerAttackingArmySharedData.UnitInfo pNewSelection)
        {
            selectedUnit = pNewSelection;
            attackingArmyData.UpdateSelected(pNewSelection);
            attackingArmyDataContainer.NotifyChange();
        }

        protected PlayerAttackingArmySharedData.UnitInfo UpdateDeployedSoldier(
            PlayerAttackingArmySharedData.UnitInfo pSelectedUnit, int pArmyCampId)
        {
            RemoveSoldier(pSelectedUnit.Id, pSelectedUnit.Level, pArmyCampId);

            PlayerAttackingArmySharedData.UnitInfo nextSelectedUnit = GetNextSelectedUnit(pSelectedUnit);
            return nextSelectedUnit;
        }

        protected PlayerAttackingArmySharedData.UnitInfo UpdateDeployedHero(
            PlayerAttackingArmySharedData.UnitInfo pSelectedUnit)
        {
            RemoveHero(pSelectedUnit as PlayerAttackingArmySharedData.HeroInfo);

            PlayerAttackingArmySharedData.UnitInfo nextSelectedUnit = GetNextSelectedUnit(pSelectedUnit);
            return nextSelectedUnit;
        }

        /// <summary>
        /// If the current soldier has more left, it stays selected even while heroes are unused.
        /// Otherwise, the first unused hero in sorted order is chosen, then the first soldier in
        /// comparer order with a positive count, else null. Example: dropping the last of soldier A
        /// while hero H is unused selects H.
        /// </summary>
        protected PlayerAttackingArmySharedData.UnitInfo GetNextSelectedUnit(PlayerAttackingArmySharedData.UnitInfo pCurrentSelection)
        {
            // Rules: Soldier can be selected again as long as we still have soldier.
            //          Select first available hero until no avaialble hero is left
            //          When no hero is available, select the soldier with the highest rank
            PlayerAttackingArmySharedData.UnitInfo newSelection = null;

            List<PlayerAttackingArmySharedData.HeroInfo> sortedHeroes = heroData;
            List<PlayerAttackingArmySharedData.UnitInfo> sortedSoldiers = GetSortedSoldierData();
            
            // Every time we put a soldier down, we go back to the same slot if we have more soldiers of the same type
            if (pCurrentSelection != null && soldierData.ContainsKey(pCurrentSelection) && soldierData[pCurrentSelection] > 0) 
            {
                // last selected unit is a soldier and we have more of that type, keep it selected
                newSelection = pCurrentSelection;                
            }
            else
            {
                // Select hero first if there is any
                for (int i = 0; i < sortedHeroes.Count; ++i)
                {                    
                    if (!heroData[i].isUsed)
                    {
	                    return heroData[i];
                    }
                }
                
                // Select the best available soldier
                for (int i = 0; i < sortedSoldiers.Count; ++i)
                {
                    if(soldierData[sortedSoldiers[i]] > 0)
                    {
						return sortedSoldiers[i];
                    }
                }
            }

            return newSelection;
        }
        
        /// <summary>
        /// Detaches the two selection listeners added by Initialize; the DataCenter entry is left
        /// as is.
        /// </summary>
        public virtual void Dispose()
        {
            NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_SOLDIER", SelectUnitNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_HERO", SelectHeroNotificationHandler);
        }

        /// <summary>
        /// Soldier counts held by one army camp. Unlike the outer totals, entries are removed when
        /// they reach zero, so ContainsSoldier means "still has at least one".
        /// </summary>
        private class ArmyCampSoldierData
        {
            Dictionary<PlayerAttackingArmySharedData.UnitInfo, int> soldierData;
            public ArmyCampSoldierData(int pArmyCampId)
            {
                soldierData = new Dictionary<PlayerAttackingArmySharedData.UnitInfo, int>();
                ArmyCampId = pArmyCampId;
            }

            public int ArmyCampId { get; private set; }

            public bool IsEmpty()
            {
                return soldierData.Count <= 0;
            }

            public bool ContainsSoldier(PlayerAttackingArmySharedData.UnitInfo pUnit)
            {
                return soldierData.ContainsKey(pUnit);
            }

            public void AddSoldier(PlayerAttackingArmySharedData.UnitInfo pUnit, int pQuantity)
            {
                int currentValue = 0;
                if(soldierData.ContainsKey(pUnit))
                {
                    currentValue = soldierData[pUnit];
                }
                currentValue += pQuantity;
                soldierData[pUnit] = currentValue;
            }

            /// <summary>
            /// Returns false without change if the camp does not hold the unit; otherwise it takes
            /// one and removes the entry at zero.
            /// </summary>
            public bool RemoveSoldier(PlayerAttackingArmySharedData.UnitInfo pUnit)
            {
                bool result = false;
                if(soldierData.ContainsKey(pUnit))
                {
                    int numberOfSoldiers = soldierData[pUnit];
                    numberOfSoldiers--;
                    if (numberOfSoldiers <= 0)
                    {
                        soldierData.Remove(pUnit);
                    }
                    else
                    {
                        soldierData[pUnit] = numberOfSoldiers;
                    }

                    result = true;
                }
                return result;
            }
        }
    }
}
