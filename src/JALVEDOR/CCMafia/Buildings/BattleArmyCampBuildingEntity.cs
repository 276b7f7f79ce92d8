using System;
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Buildings
{
    // this is military version of the building entity.
    /// <summary>
    /// Extends the stateful functionalities of a building by battle specific functions
    /// </summary>
    public class BattleArmyCampBuildingEntity : BattleDefensiveBuildingEntity
    {
        /// <summary>
        /// Defender soldiers of this body
        /// </summary>
        List<BattleSoldierDefenderMobileUnit> defenderSoldiers;

        /// <summary>
        /// Constructor. Delegates it to the base type
        /// </summary>
        public BattleArmyCampBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BattleMobileUnitManager pUnitManager, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject)
            : base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            defenderSoldiers = new List<BattleSoldierDefenderMobileUnit>();
        }

        public void AddDefender(BattleSoldierDefenderMobileUnit pBattleDefenderUnit)
        {
            defenderSoldiers.Add(pBattleDefenderUnit);
        }

        public override void Update()
        {
            base.Update();
            // "Attack Scans per second determines how fast traps trigger and cast spells. Tougher monsters and higher level monsters scan more frequently. "

            // we check for agressors on sight every 0.5s
            float now = Time.realtimeSinceStartup;
            // Scans run at most once per 0.5s of real time, unaffected by Time.timeScale.
            if ((now - attackersCheckedTimestamp) > 0.5f)
            {
                // clear the already known attackers
                attackersOnSight.Clear();

                // find new ones!
                mobileUnitManager.GetAttackersOnRange(this.buildingCenter, (float)levelData.Defense.Range, attackersOnSight);

                attackersCheckedTimestamp = now;

                // notify
                this.OnAttackersOnSightChanged();
            }
            
            // Note: we're not attacking dwellers now, as they never use the "attack" tactic
        }
    }
}
