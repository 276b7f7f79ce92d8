/*
 * Shared base for defending buildings. The constructor looks up the level's defense data, computes
 * the footprint's center tile, and creates the attackers-in-sight set. Subclasses refill that set
 * on a throttle and publish it through AttackersOnSightChanged.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.Core;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BattleDefensiveBuildingEntity : BattleBuildingEntity
	{
		protected const float ATTACKERS_CHECK_INTERVAL = 0.5f;

        protected HashSet<AbstractBattleMobileUnit> attackersOnSight;
        public event Action<ICollection<AbstractBattleMobileUnit>> AttackersOnSightChanged;
        public ICollection<AbstractBattleMobileUnit> AttackersOnSight { get { return attackersOnSight; } }

        public BattleMobileUnitManager mobileUnitManager { get; private set; }

		protected Point2D buildingCenter;
        protected DefendableBuildingLevelData levelData;

		protected float attackersCheckedTimestamp;

		public BattleDefensiveBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BattleMobileUnitManager pUnitManager, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject) : base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
		{
			this.attackersOnSight = new HashSet<AbstractBattleMobileUnit>();
            this.mobileUnitManager = pUnitManager;
            this.levelData = GameData.Instance.BuildingData.GetBuildingLevelData(pEntityData.ID, pLevel) as DefendableBuildingLevelData;
			// Half sizes come from a right shift, rounding down: a 3x3 building gets offset (1,1)
			// and a 4x4 gets (2,2).
			this.buildingCenter = this.TopLeftCoords + new Point2D(this.Size.x >> 1, this.Size.y >> 1);
			// MinValue makes the first throttled check pass on the very first update.
			this.attackersCheckedTimestamp = float.MinValue;
		}

        public virtual void AddDefender(AbstractBattleMobileUnit pBattleDefenderUnit) { }

        protected void OnAttackersOnSightChanged()
        {
            if(this.AttackersOnSightChanged != null)
            {
                // Listeners receive the live set itself, which subclasses clear and refill on the
                // next check, so a listener must copy it to keep a snapshot.
                this.AttackersOnSightChanged(this.attackersOnSight);
            }
        }
	}
}
