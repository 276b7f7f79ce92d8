/*
 * Drives an attacker that is hitting a building. It turns toward the building, fires through a
 * WeaponAttackSynchronizer at the unit's attack interval, and leaves when the building falls, the
 * unit dies or a retaliation target is chosen. Hits on the unit are captured through an event
 * subscribed in the constructor and kept for a single process call, where retaliation rules weigh
 * fighting back against continuing on the building. Initialize supplies the target that OnEnter,
 * OnProcess and the debug output read. A destroyed nearby wall sends a unit that is attacking a
 * wall back to Deployed to choose again.
 */
using System;
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using DataBag = JALVEDOR.CCMafia.Data.BuildingDataBag;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.StateMachine;

namespace JALVEDOR.CCMafia.Battle
{
    public class UnitHittingBuildingState : BattleState
    {
        #region atributes
        
        private const float             MAX_WALL_RANGE = 30;
        /// <summary>
        /// Starts at float.MaxValue, which makes time minus lastTimeHitTarget hugely negative, so
        /// the timer alone cannot fire the first hit; that hit comes from the facing callback,
        /// which forces it.
        /// </summary>
        private             float       lastTimeHitTarget;
        private             WeaponAttackSynchronizer weaponAttackSynchronizer;
        private BattleSettingsData                   battleSettingsData;
        /// <summary>
        /// The mobile unit that dealt regular damage since the last process call; it is cleared at
        /// the end of every OnProcess.
        /// </summary>
        private AbstractBattleMobileUnit             attackerSinceLastUpdate;
        #endregion
        
        public UnitHittingBuildingState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, global::JALVEDOR.StateMachine.StateMachine<int> pMachine) 
            : base(pController, pMobileUnit, pMachine)
        {
            lastTimeHitTarget       = float.MaxValue;

            weaponAttackSynchronizer = new WeaponAttackSynchronizer(pMobileUnit);
            // Subscribed for the lifetime of the state object rather than per entry, and removed
            // in Dispose.
            Unit.entityWasHitEvent += OnBeingHit;
            JALVEDOR.DC.DataContainer<JALVEDOR.CCMafia.SharedData.BattleSettingsData> battleSettings = JALVEDOR.DC.DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            battleSettingsData = battleSettings.Data;
        }

        public BattleBuildingEntity BuildingTarget { get; private set; }
        public Point2D              PositionToAttack { get; private set; }
        
        
        public override void Dispose()
        {
            Unit.entityWasHitEvent -= OnBeingHit;
            base.Dispose();
        }

        /// <summary>
        /// Non-regular damage is ignored, and an attacker that is not a mobile unit is recorded as
        /// null by the as cast.
        /// </summary>
        private void OnBeingHit(Damage pDamage)
        {
            if (!pDamage.IsRegularDamage())
                return;

            attackerSinceLastUpdate = pDamage.AttackerEntity as AbstractBattleMobileUnit;
        }

        #region init
        public void Initialize(BattleBuildingEntity pTarget, Point2D pAimedPos)
        {
            PositionToAttack = pAimedPos;
            BuildingTarget = pTarget;

            weaponAttackSynchronizer.SetTarget(pTarget);
        }
        #endregion
        #region StateMachine
        public override void OnEnter()
        {
            attackerSinceLastUpdate = null;

            weaponAttackSynchronizer.Init();


            FaceTarget();

            Controller.WallDestroyed += WallDestroyedEventHandler;
        }

        /// <summary>
        /// Checks run in priority order and only one runs per call: death, then retaliation, then a
        /// destroyed target, then hitting. In a call where an attacker is recorded and retaliation
        /// is enabled, the building is neither checked nor hit, even if the unit decides not to
        /// switch.
        /// </summary>
        public override void OnProcess()
        {
            if(!Unit.IsAlive)
            {
                OnUnitDead();
            }
            else if (attackerSinceLastUpdate != null && battleSettingsData.DoUnitsRetaliate)
            {
                bool retaliate = ShouldSwitchTargets(attackerSinceLastUpdate);
                if (retaliate)
                {
                    AttackNewTarget(attackerSinceLastUpdate);
                    attackerSinceLastUpdate = null;
                }
            }
            else if (BuildingTarget.IsDestroyed)
            {
                // A destroyed target is left only once no Attack animation is playing, so the
                // swing in progress finishes first.
                if (weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation == null ||
                    !weaponAttackSynchronizer.MobileUnit.MeshAnimator.CurrentAnimation.Name.Equals("Attack"))
                    OnTargetDestroyed();
            }
            else
            {
                CheckHittingTarget();
            }

            // we just didnt attack (or dont care about) the attacker for some reason, so we reset it here
            attackerSinceLastUpdate = null;
        }

        /// <summary>
        /// Never switches away from the four tower types. For a wall, it switches only when the
        /// attacker is within reach and can be killed faster than both the wall and the attacker
        /// would kill this unit. For any other building it always switches. Example with
        /// coefficients of 1: an attacker with 100 health against my 20 damage per second takes 5
        /// s, a wall with 300 health takes 15 s, and the attacker's 10 damage per second against my
        /// 80 health takes 8 s, so an attacker in range is engaged.
        /// </summary>
        protected virtual bool ShouldSwitchTargets(AbstractBattleMobileUnit pAttackerUnit)
        {
            bool shouldSwitch = true;

            var   buildingId     = (DataBag.BuildingType) BuildingTarget.EntityData.ID;
            bool  isDamagingTarget = IsDamagingBuilding(buildingId);

            if (isDamagingTarget)
            {
                shouldSwitch = false;
            }
            else
            {
                if(buildingId == DataBag.BuildingType.Wall)
                {
                    bool isInRange = IsAttackerWithinRange(pAttackerUnit);

                    float timeForMeToKillAttacker = TimeForMeToKillAttacker(pAttackerUnit);

                    float timeForMeToKillWall = TimeForMeToKillWall(BuildingTarget);

                    bool timeToKillIsLessCostly = timeForMeToKillAttacker < timeForMeToKillWall;    // less seconds is better

                    float timeForAttackerToKillMe = TimeForAttackerToKillMe(pAttackerUnit);

                    bool iCanKillAttackerFirst = timeForMeToKillAttacker < timeForAttackerToKillMe;

                    shouldSwitch = isInRange && timeToKillIsLessCostly && iCanKillAttackerFirst;
                }
            }
            return shouldSwitch;
        }

        private static bool IsDamagingBuilding(DataBag.BuildingType buildingId)
        {
            bool isDamagingTarget = buildingId == DataBag.BuildingType.WatchTower
                                    || buildingId == DataBag.BuildingType.MagicTower
                                    || buildingId == DataBag.BuildingType.ArcherTower
                                    || buildingId == DataBag.BuildingType.CannonTower;
            return isDamagingTarget;
        }

        private float TimeForAttackerToKillMe(AbstractBattleMobileUnit pAttackerUnit)
        {
            // Each time estimate divides the target's health by damage per second scaled by the
            // attack/defence coefficient. A zero product gives positive infinity for positive
            // health, so that side counts as never finishing.
            float damageCoefficient = BattleUtils.GetDamageCoefficient(pAttackerUnit.AttackType, Unit.DefenseType);

            float timeForAttackerToKillMe = Unit.CurrentHealth / (pAttackerUnit.DamagePerSecond * damageCoefficient);
            return timeForAttackerToKillMe;
        }

        private float TimeForMeToKillAttacker(AbstractBattleMobileUnit pAttackerUnit)
        {
            float damageCoefficient = BattleUtils.GetDamageCoefficient(Unit.AttackType, pAttackerUnit.DefenseType);
            float timeForMeToKillAttacker = pAttackerUnit.CurrentHealth / (Unit.DamagePerSecond * damageCoefficient);
            return timeForMeToKillAttacker;
        }

        private float TimeForMeToKillWall(BattleBuildingEntity pWall)
        {
            // The wall's level data must be a DefendableBuildingLevelData, because its
            // Defense.Type sets the coefficient.
            DefendableBuildingLevelData levelData = GameData.Instance.BuildingData.GetBuildingLevelData(pWall.EntityData.ID, pWall.Level) as DefendableBuildingLevelData;


            float damageCoefficient = BattleUtils.GetDamageCoefficient(Unit.AttackType, levelData.Defense.Type);

            float timeForMeToKillWall = pWall.CurrentHealth / (Unit.DamagePerSecond * damageCoefficient);
            return timeForMeToKillWall;
        }

        private bool IsAttackerWithinRange(AbstractBattleMobileUnit pAttackerUnit)
        {
            bool isInRange = BattleUtils.IsInRange(Unit, pAttackerUnit.CurrentPosition);
            return isInRange;
        }

        private void AttackNewTarget(AbstractBattleMobileUnit pNewTarget)
        {
            // Retaliation goes straight to MovingToUnit and initialises that state with the
            // attacker.
            Machine.ChangeToState((int)AttackerState.MovingToUnit);
            UnitMovingToUnitState newState = Machine.GetState((int)AttackerState.MovingToUnit) as UnitMovingToUnitState;
            newState.Initialize(pNewTarget);
        }

        public override void OnExit()
        {
            // Clears the synchronizer target and removes the wall subscription added in OnEnter,
            // so repeated entries do not stack handlers.
            weaponAttackSynchronizer.SetTarget(null);

            Controller.WallDestroyed -= WallDestroyedEventHandler;
        }

        #endregion

        #region events
        /// <summary>
        /// Called once the unit has turned to the building; it forces the first hit regardless of
        /// the interval.
        /// </summary>
        private void OnUnitFacingTarget()
        {
            CheckHittingTarget(true);
        }

        private void OnUnitDead()
        {
            Machine.ChangeToState((int)AttackerState.Dying);
        }

        private void OnTargetDestroyed()
        {
            // Back to Deployed so the deployed state picks the next target.
            Machine.ChangeToState((int)AttackerState.Deployed);

        }

        /// <summary>
        /// Reacts only when the current target is itself a wall, a different wall was destroyed,
        /// and that wall's top-left corner is within 30 units, compared squared against 900.
        /// Example: an offset of (10, 20) gives 500 and triggers re-selection, while (18, 24) gives
        /// exactly 900 and does not. No change is requested while the machine is already changing
        /// state.
        /// </summary>
        private void WallDestroyedEventHandler(BattleBuildingEntity pWallDestoyed)
        {
            const float lesserThan30Squared = 900f;

            bool  isTargetAWall        = BuildingTarget.IsWall();
            float distanceToWallSquared = (Unit.CurrentPosition - pWallDestoyed.TopLeftCoords).MagnitudeSquared;
            bool  isOnWallRange         = distanceToWallSquared < lesserThan30Squared;
            bool  needsToCheckForNewTarget = isTargetAWall
                                                && isOnWallRange;

            // is destroying any other than my current building target?
            if (needsToCheckForNewTarget && BuildingTarget != pWallDestoyed && !Machine.IsChangingState)
            {
                Machine.ChangeToState((int)AttackerState.Deployed);
            }
        }
        #endregion

        #region private methods

        private void CheckHittingTarget(bool pHitAnyway = false)
        {
            float time = Time.realtimeSinceStartup;
            // Uses real time since startup, unaffected by time scale. A hit fires once strictly
            // more than AttackInterval has passed since the last one, or at once when forced.
            if (time - lastTimeHitTarget > Unit.AttackInterval || pHitAnyway)
            {
                lastTimeHitTarget = time;

                weaponAttackSynchronizer.PerformAttack();
            }
        }

        private void FaceTarget()
        {
            // Aims at the building's centre. The right shift halves each size with truncation, so
            // a 3x3 building at (10, 10) gives (11, 11).
            Point2D targetCoords = BuildingTarget.TopLeftCoords + new Point2D(BuildingTarget.Size.x >> 1, BuildingTarget.Size.y >> 1);
            Unit.FacePoint(targetCoords, OnUnitFacingTarget);
        }

        private bool IsTargetOnRange()
        {
            return BattleUtils.IsInRange(Unit, PositionToAttack);
        }
        #endregion

        #region debug
        public override void FillDebugStateData(StateDebugData pDebugData)
        {
            pDebugData.AddData("Name", BuildingTarget.EntityData.Name);
            pDebugData.AddData("Target Health", BuildingTarget.CurrentHealth.ToString());
            pDebugData.AddData("Attack At", PositionToAttack.ToString());
        }
        #endregion
    }
}
