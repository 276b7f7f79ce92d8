/*
 * Builds the attacking army from new-guide data instead of the player's camps and trained heroes,
 * and deploys without camp bookkeeping. Soldiers are added under camp id -1, and both camp
 * overrides are empty, so only the total counts change and no camp lookup is made when dropping.
 * Heroes are never treated as dead and get negative server ids counting down from -2.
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

namespace JALVEDOR.CCMafia.Battle
{
    public class TutorialAttackingArmyManager : PlayerAttackingArmyManager
    {
        /// <summary>
        /// The first guide hero gets -2 and the second -3, and so on. Every hero drop, however,
        /// passes this starting value as its server id.
        /// </summary>
        private const int FAKE_HERO_SERVERID_START = -2;

        public TutorialAttackingArmyManager(BattleController pController) : base(pController)
        {
            
        }

        public override void Initialize()
        {
            //Soldiers
            ICollection<NewGuideDataItem> armySoldierData = GameData.Instance.NewGuideData.GetNewGuideSoldiers().GetItems();
            foreach(NewGuideDataItem item in armySoldierData)
            {
                AddSoldier(item.ID, item.Level, item.Num, -1);
                battleController.MobileUnitManager.PreCacheAttackingSoldiers(item.ID, item.Level, item.Num);
            }

            //Heroes            
            ICollection<NewGuideDataItem> guideHeroData = GameData.Instance.NewGuideData.GetNewGuideHeros().GetItems();
            int heroServerId = 0;
            foreach(NewGuideDataItem item in guideHeroData)
            {
                // item.Num serves as the skill level here, with talent fixed at 1, while the
                // precache call uses the same Num as a count. For example, Num 3 gives skill level
                // 3 and caches 3 copies.
                AddHero(FAKE_HERO_SERVERID_START-heroServerId, item.ID, item.Level, item.Num, 1, false);
                battleController.MobileUnitManager.PreCacheAttackingHeros(item.ID, item.Level, item.Num);
                ++heroServerId;
            }

            heroData.Sort(uc);

            UpdateSelection(GetNextSelectedUnit(null));

            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_SOLDIER", SelectUnitNotificationHandler);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_HERO", SelectHeroNotificationHandler);
            IsInitialized = true;
        }

        /// <summary>
        /// Same flow as the base handler, but with camp id -1, the fixed hero server id and no drop
        /// sounds.
        /// </summary>
        public override void GroundGridTouchedEventHandler(Point2D pPoint)
        {

            if(selectedUnit != null)
            {
                PlayerAttackingArmySharedData.UnitInfo newSelection = null;                
                if(selectedUnit.GetUnitType() == PlayerAttackingArmySharedData.UnitType.Soldier)
                {                    
                    battleController.MobileUnitManager.AddAttackerSoldier(pPoint, selectedUnit.Id, selectedUnit.Level, -1);
                    newSelection = UpdateDeployedSoldier(selectedUnit, -1);
                }
                else if(selectedUnit.GetUnitType() == PlayerAttackingArmySharedData.UnitType.Hero)
                {
                    PlayerAttackingArmySharedData.HeroInfo info = selectedUnit as PlayerAttackingArmySharedData.HeroInfo;
                    battleController.MobileUnitManager.AddAttackerHero(pPoint, info.Id, FAKE_HERO_SERVERID_START,
                                                                       info.Level, info.SkillLevel, info.TalentId);
                    newSelection = UpdateDeployedHero(selectedUnit);
                }

                UpdateSelection(newSelection);
            }
        }

        /// <summary>
        /// Empty so that no per-camp data is kept for guide soldiers.
        /// </summary>
        protected override void AddSoldierToArmyCampData(PlayerAttackingArmySharedData.UnitInfo pInfo, int pQuantity, int pArmyCampId)
        {        }

        /// <summary>
        /// Empty to match the add override, since no camp entries exist to decrement.
        /// </summary>
        protected override void RemoveSoldierFromArmyCampData(PlayerAttackingArmySharedData.UnitInfo pInfo, int pArmyCampId)
        {        }        
    }
}
