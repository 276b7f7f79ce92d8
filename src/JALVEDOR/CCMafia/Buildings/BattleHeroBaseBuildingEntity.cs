/*
 * Hero base building during battle. It takes its health and damage bonus percentages from the
 * level's HeroAddin, or zero when the level data is not hero-base data, and keeps a list of
 * defender heroes. Every half second of real time it rebuilds the set of attackers within its
 * defense range and raises the change event.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BattleHeroBaseBuildingEntity : BattleDefensiveBuildingEntity
	{
        public float HeroHealthBonusPercent { get; private set; }
        public float HeroDamageBonusPercent { get; private set; }

		private List<BattleHeroDefenderMobileUnit> defenderHeroes;

        public BattleHeroBaseBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BattleMobileUnitManager pUnitManager, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject) : base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
		{
			this.defenderHeroes = new List<BattleHeroDefenderMobileUnit>();

            HeroBaseBuildingLevelData heroBaseLevelData = this.levelData as HeroBaseBuildingLevelData;
            if(heroBaseLevelData != null)
            {
                this.HeroHealthBonusPercent = heroBaseLevelData.HeroAddin;
                this.HeroDamageBonusPercent = heroBaseLevelData.HeroAddin;
            }
            else
            {
                this.HeroHealthBonusPercent = 0;
                this.HeroDamageBonusPercent = 0;
            }
		}
        public override void Update()
        {
            base.Update();
            // realtimeSinceStartup ignores Unity's time scale, so this throttle follows wall-clock
            // time even when game time is slowed.
            float timestamp = UnityEngine.Time.realtimeSinceStartup;
            if(timestamp - this.attackersCheckedTimestamp > BattleDefensiveBuildingEntity.ATTACKERS_CHECK_INTERVAL)
            {
                this.attackersOnSight.Clear();
                this.mobileUnitManager.GetAttackersOnRange(this.buildingCenter, this.levelData.Defense.Range, this.attackersOnSight);
                this.attackersCheckedTimestamp = timestamp;
                this.OnAttackersOnSightChanged();
            }
        }

		/// <summary>
		/// This is an overload, not an override: a caller holding a BattleDefensiveBuildingEntity
		/// reference reaches the base no-op instead.
		/// </summary>
		public void AddDefender(BattleHeroDefenderMobileUnit pBattleDefenderUnit)
		{
			this.defenderHeroes.Add(pBattleDefenderUnit);
		}
	}
}
