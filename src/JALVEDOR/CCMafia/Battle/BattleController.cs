/*
 * Owns one battle's ground grid, building managers and mobile unit manager, and drives them frame
 * by frame. The constructor sets up the pools, registers a shared BattleData object in the
 * DataCenter, reads the battle settings, and wires the building and mobile unit managers to each
 * other. StartBattle hooks Update into the per-frame event, where units update first, then
 * buildings, then pending shared-data notifications are flushed. Five notification listeners let
 * settings messages wipe out whole groups of units or buildings, spread over frames by coroutines.
 * Dispose tears all of this down and removes those listeners.
 */
using System;
using System.Collections;
using JALVEDOR.AI;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
    public class BattleController
    {
        /// <summary>
        /// Battle state shown to the UI; the setters below write to it and then flag its container
        /// for notification.
        /// </summary>
        protected BattleData battleSharedData;
        
        protected DataContainer<BattleData> battleSharedDataContainer;

        protected BattleSettingsData battleSettingsData;

        public BattleController(GameObject pParent, Grid pOverrideGrid = null)
        {
            ParentObject = pParent;
            GroundGrid = pOverrideGrid;
            if (GroundGrid == null)
            {
                // Without an override, an 84 by 84 grid at the world origin is built.
                GroundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), Vector3.zero);
            }
            BattlePool.Create(ParentObject);
            LoadingManager.Create();

            battleSharedData = new BattleData();
            battleSharedDataContainer = DataCenter.Instance.CreateData<BattleData>("JALVEDOR.SharedData.BattleData", battleSharedData);

            var battleSettingsDataContainer = DataCenter.Instance.GetData<BattleSettingsData>(SharedData.BattleSettingsData.BATTLE_SETTINGS);
            battleSettingsData = battleSettingsDataContainer.Data;

            // The building manager must exist before the mobile unit manager, which takes it as a
            // constructor argument; the back-reference is set right after.
            InitBuildingManager();

            MobileUnitManager = new BattleMobileUnitManager(BuildingManager, this, battleSharedData, battleSharedDataContainer);
            BuildingManager.MobileUnitManager = MobileUnitManager;

            //NotificationCentor Message Subscribe
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_HEROS", KillAllAttackingHerosNotificationHandler);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_SOLDIERS", KillAllAttackingSoldiersNotificationHandler);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_HEROS", KillAllDefendingHerosNotificationHandler);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_SOLDIERS", KillAllDefendingSoldiersNotificationHandler);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_BUILDINGS", DestroyAllBuildingsNotificationHandler);
        }

        public event Action<BattleBuildingEntity> WallDestroyed;

        public BattleBuildingManager BuildingManager { get; protected set; }

        public BattleDestroyedBuildingManager DestroyedBuildingManager { get; protected set; }

        public BattleMobileUnitManager MobileUnitManager { get; protected set; }

        public Grid GroundGrid { get; protected set; }

        public GameObject ParentObject { get; protected set; }

        public bool IsBattleStarted { get; protected set; }

        /// <summary>
        /// Removes Update from the frame event and unhooks the five notification listeners, so
        /// neither the frame loop nor a settings message reaches the managers disposed here.
        /// </summary>
        public virtual void Dispose()
        {
            battleSharedData = null;
            battleSharedDataContainer = null;
            BuildingManager.Dispose();
            MobileUnitManager.Dispose();
            if (DestroyedBuildingManager != null)
            {
                DestroyedBuildingManager.Dispose();
            }
            GroundGrid.Clear();
            GroundGrid = null;
            MonoBehaviourUtility.Instance.OnUpdateEvent -= Update;
            BattlePool.Dispose();
            LoadingManager.Dispose();

            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_HEROS", KillAllAttackingHerosNotificationHandler);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_SOLDIERS", KillAllAttackingSoldiersNotificationHandler);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_HEROS", KillAllDefendingHerosNotificationHandler);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_SOLDIERS", KillAllDefendingSoldiersNotificationHandler);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_BUILDINGS", DestroyAllBuildingsNotificationHandler);
        }

        protected virtual void InitBuildingManager()
        {
            BuildingManager = new BattleBuildingManager(GroundGrid, ParentObject, this, battleSharedData, battleSharedDataContainer);
            DestroyedBuildingManager = new BattleDestroyedBuildingManager(this);
        }

        /// <summary>
        /// Update runs only between this call and Dispose. FinishBattle stops the units but leaves
        /// Update subscribed.
        /// </summary>
        public virtual void StartBattle()
        {
            IsBattleStarted = true;
            MonoBehaviourUtility.Instance.OnUpdateEvent += Update;
        }

        /// <summary>
        /// Halts every living unit and, when the settings ask for mobile unit logging, saves the
        /// mobile unit manager's data, then marks the battle as not started.
        /// </summary>
        public virtual void FinishBattle()
        {
            MobileUnitManager.StopAllAliveUnits();
            if (battleSettingsData.ShouldLogMobileUnit)
            {
                MobileUnitManager.SaveData();
            }
            IsBattleStarted = false;
        }

        public void SetUIReferenceToBattleCamera(Camera battleCamera)
        {
            battleSharedData.BattleCamera = battleCamera;
            // The change is not pushed at once. The container is flagged, and the
            // ExecuteScheduledNotification call in Update acts on it, so several setter calls in
            // one frame are handled by that single call.
            battleSharedDataContainer.ScheduledNotificationRequested = true;
        }

        public void SetUIHonorForWinning(int pHonorForWinning)
        {
            battleSharedData.HonorForWinning = pHonorForWinning;
            battleSharedDataContainer.ScheduledNotificationRequested = true;
        }

        public void SetUIHonorForLosing(int pHonorForLosing)
        {
            battleSharedData.HonorForLosing = pHonorForLosing;
            battleSharedDataContainer.ScheduledNotificationRequested = true;
        }

        /// <summary>
        /// The scheduled notification runs last, after units and buildings have updated in this
        /// frame.
        /// </summary>
        protected void Update()
        {
            MobileUnitManager.Update();
            BuildingManager.Update();
            battleSharedDataContainer.ExecuteScheduledNotification();
        }

        /// <summary>
        /// Raises WallDestroyed only when something is subscribed; with no subscribers the call
        /// does nothing.
        /// </summary>
        public void WallWasDestoyed(BattleBuildingEntity destoyedWall)
        {
            if (WallDestroyed != null)
            {
                WallDestroyed(destoyedWall);
            }
        }

        /// <summary>
        /// Collects every defending soldier by querying from the grid centre with a range that
        /// spans the grid. For the default grid the centre is (84 &gt;&gt; 1, 84 &gt;&gt; 1) = (42,
        /// 42), and the range is 84 * 84 = 7056, far beyond the 84-tile width. The list is
        /// pre-sized for 256 entries and handed to the KillUnits coroutine.
        /// </summary>
        private void KillAllDefendingSoldiersNotificationHandler()
        {
            AStarList<AbstractBattleMobileUnit> unitList = new AStarList<AbstractBattleMobileUnit>();
            unitList.Reserve(256);
            MobileUnitManager.GetDefendingSoldiersInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, unitList);
            MonoBehaviourUtility.Instance.StartCoroutine(KillUnits(unitList));
        }

        /// <summary>
        /// Same query and kill as the defending soldier handler, for attacking soldiers.
        /// </summary>
        private void KillAllAttackingSoldiersNotificationHandler()
        {
            AStarList<AbstractBattleMobileUnit> unitList = new AStarList<AbstractBattleMobileUnit>();
            unitList.Reserve(256);
            MobileUnitManager.GetAttackingSoldiersInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, unitList);
            MonoBehaviourUtility.Instance.StartCoroutine(KillUnits(unitList));
        }

        /// <summary>
        /// Same pattern, for defending heroes.
        /// </summary>
        private void KillAllDefendingHerosNotificationHandler()
        {
            AStarList<AbstractBattleMobileUnit> unitList = new AStarList<AbstractBattleMobileUnit>();
            unitList.Reserve(256);
            MobileUnitManager.GetDefendingHerosInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, unitList);
            MonoBehaviourUtility.Instance.StartCoroutine(KillUnits(unitList));
        }

        /// <summary>
        /// Same pattern, for attacking heroes.
        /// </summary>
        private void KillAllAttackingHerosNotificationHandler()
        {
            AStarList<AbstractBattleMobileUnit> unitList = new AStarList<AbstractBattleMobileUnit>();
            unitList.Reserve(256);
            MobileUnitManager.GetAttackingHerosInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, unitList);
            MonoBehaviourUtility.Instance.StartCoroutine(KillUnits(unitList));
        }

        /// <summary>
        /// Deals 1,000,000 damage to one unit per frame and yields after each, so a list of N units
        /// takes N frames. An empty list ends the coroutine at once.
        /// </summary>
        private IEnumerator KillUnits(System.Collections.Generic.IList<AbstractBattleMobileUnit> pUnitList)
        {
            for (int i = 0; i < pUnitList.Count; i++)
            {
                AbstractBattleMobileUnit mobileUnit = pUnitList[i];
                float humongousDamageAmount = 1000000.0f;
                Damage damage = new Damage(humongousDamageAmount, UnitCategory.DefenseBuilding, AttackType.Ranged, DamageType.None);
                mobileUnit.ReceiveDamage(damage);
                yield return null;
            }
        }

        /// <summary>
        /// Gathers all buildings using the same centre and grid-wide range as the unit handlers.
        /// </summary>
        private void DestroyAllBuildingsNotificationHandler()
        {
            AStarList<BattleBuildingEntity> buildingList = new AStarList<BattleBuildingEntity>();
            buildingList.Reserve(256);
            BuildingManager.GetBuildingsInRange(new Point2D(GroundGrid.Size.x >> 1, GroundGrid.Size.y >> 1), GroundGrid.Size.x * GroundGrid.Size.y, buildingList);
            MonoBehaviourUtility.Instance.StartCoroutine(DestroyBuildings(buildingList));
        }

        /// <summary>
        /// Works like KillUnits but for buildings, and the damage carries AttackType.Destructive
        /// rather than Ranged.
        /// </summary>
        private IEnumerator DestroyBuildings(System.Collections.Generic.IList<BattleBuildingEntity> pBuildingList)
        {
            for (int i = 0; i < pBuildingList.Count; i++)
            {
                BattleBuildingEntity building = pBuildingList[i];
                float humongousDamageAmount = 1000000.0f;
                Damage damage = new Damage(humongousDamageAmount, UnitCategory.DefenseBuilding, AttackType.Destructive, DamageType.None);
                building.ReceiveDamage(damage);
                yield return null;
            }
        }
    }
}
