/*
 * Keeps a pooled status bar following each building, soldier and hero in the current battle,
 * driven by changes to the shared battle data. Awake subscribes to the battle data container and
 * runs the change handler once on the current data. Each run spawns bars through CreateStatusBar
 * only for keys not yet in the three ID lists. Bars report back through StatusBarRemovedCallback,
 * which frees their key so the same unit can get a new bar later. Either battle-finished
 * notification hides the manager.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingBattleUIManager : TargetFollowingUIManagerBase
    {
        [SerializeField] private GameObject StatusBarPrefab;

        /// <summary>
        /// Set on the first handler run that passes the null checks. From then on the pool is not
        /// registered again and buildings are not scanned again, so later data changes add bars
        /// only for soldiers and heroes.
        /// </summary>
        private bool hasRegisteredToPool = false;

        /// <summary>
        /// Keys that currently have a bar, one list per unit kind. For example, soldier key 12 gets
        /// a bar on the first change and is skipped on later ones; it gets a new bar only after the
        /// callback removes 12.
        /// </summary>
        private List<int> buildingBarIDs = new List<int>();
        private List<int> soldierBarIDs = new List<int>();
        private List<int> heroBarIDs = new List<int>();

        private DataContainer<BattleData> battleDataContainer;

        protected override void Awake()
        {
            base.Awake();

            battleDataContainer = DataCenter.Instance.GetData<BattleData>(BattleData.BATTLE_DATA_ID);
            battleDataContainer.OnDataChanged += BattleDataChangeHandler;
            // Run once directly so units already in the data get bars without waiting for a change
            // event.
            BattleDataChangeHandler(battleDataContainer.Data);

			NotificationCenter.Instance.AddListener<BattleResultData>(PVPBattleNotification.PVP_BATTLE_HAS_FINISHED, BattleFinishedNotificationHandler);
			NotificationCenter.Instance.AddListener<BattleResultData>(MissionBattleNotification.MISSION_BATTLE_HAS_FINISHED, BattleFinishedNotificationHandler);
        }

        private void BattleDataChangeHandler(BattleData pData)
        {
            // Bars need the battle camera to project their targets, so nothing is created until
            // both exist. Returning early leaves hasRegisteredToPool false, so a later change
            // still registers the pool.
            if (pData == null || pData.BattleCamera == null)
            {
                return;
            }

            TargetFollowingStatus tFStatus;
            var soldierEnumerator = pData.SoldierData.GetEnumerator();
            var heroEnumerator = pData.HeroData.GetEnumerator();
            

            if (!hasRegisteredToPool)
            {
                var buildingEnumerator = pData.BuildingData.GetEnumerator();

                int count = 0;
                count += pData.BuildingData.Count;
                count += pData.SoldierData.Count;
                count += pData.HeroData.Count;
                BattlePool.Instance.RegisterPrefab(StatusBarPrefab, count + 245); //245 is the maximum enemies on a map

                hasRegisteredToPool = true;

                while (buildingEnumerator.MoveNext())
                {
                    if (!buildingBarIDs.Contains(buildingEnumerator.Current.Key))
                    {
                        tFStatus = CreateStatusBar(buildingEnumerator.Current.Value.Transform, pData.BattleCamera);
                        tFStatus.InitForBuilding(buildingEnumerator.Current.Key, StatusBarRemovedCallback);
                        buildingBarIDs.Add(buildingEnumerator.Current.Key);
                    }
                }
            }

            while (soldierEnumerator.MoveNext())
            {
                if (!soldierBarIDs.Contains(soldierEnumerator.Current.Key))
                {
                    tFStatus = CreateStatusBar(soldierEnumerator.Current.Value.Transform, pData.BattleCamera);
                    tFStatus.InitForSoldier(soldierEnumerator.Current.Key, soldierEnumerator.Current.Value.AttackUnit, StatusBarRemovedCallback);
                    soldierBarIDs.Add(soldierEnumerator.Current.Key);
                }
            }

            while (heroEnumerator.MoveNext())
            {
                if (!heroBarIDs.Contains(heroEnumerator.Current.Key))
                {
                    tFStatus = CreateStatusBar(heroEnumerator.Current.Value.Transform, pData.BattleCamera);
                    tFStatus.InitForHero(heroEnumerator.Current.Key, heroEnumerator.Current.Value.Level, heroEnumerator.Current.Value.TalentId, 
                        heroEnumerator.Current.Value.AttackUnit, StatusBarRemovedCallback);
                    heroBarIDs.Add(heroEnumerator.Current.Key);
                }
            }
        }

        private void BattleFinishedNotificationHandler(BattleResultData pData)
        {
            // Hides this manager's GameObject for both PVP and mission results; the result data is
            // not read.
            NGUITools.SetActive(gameObject, false);
        }

        private void StatusBarRemovedCallback(int pID, TargetFollowingStatus.StatusType type)
        {
            // Removes the key only from the list for the bar's kind, so equal IDs in different
            // kinds do not clash. An unknown key does nothing.
            switch (type)
            {
                case TargetFollowingStatus.StatusType.Building:
                    if (buildingBarIDs.Contains(pID))
                    {
                        buildingBarIDs.Remove(pID);
                    }
                    break;
                case TargetFollowingStatus.StatusType.Hero:
                    if (heroBarIDs.Contains(pID))
                    {
                        heroBarIDs.Remove(pID);
                    }
                    break;
                case TargetFollowingStatus.StatusType.Soldier:
                    if (soldierBarIDs.Contains(pID))
                    {
                        soldierBarIDs.Remove(pID);
                    }
                    break;
            }
        }

        private TargetFollowingStatus CreateStatusBar(Transform pTarget, Camera pCamera)
        {
            // Bars come from the battle pool, which is why the prefab is registered in
            // BattleDataChangeHandler before any bar is spawned.
            TargetFollowingStatus tFStatus = BattlePool.Instance.SpawnFollowingStatusBar(StatusBarPrefab, gameObject);

            tFStatus.SetToStageTarget(pTarget, pCamera, HUDCamera, uiScale, this);
            return tFStatus;
        }

        protected override void OnDestroy()
        {
            // Drops the same handlers Awake added, so the data container and notification center
            // keep no reference to this destroyed manager.
            battleDataContainer.OnDataChanged -= BattleDataChangeHandler;

            NotificationCenter.Instance.RemoveListener<BattleResultData>(PVPBattleNotification.PVP_BATTLE_HAS_FINISHED, BattleFinishedNotificationHandler);
            NotificationCenter.Instance.RemoveListener<BattleResultData>(MissionBattleNotification.MISSION_BATTLE_HAS_FINISHED, BattleFinishedNotificationHandler);

            base.OnDestroy();
        }
    }
}
