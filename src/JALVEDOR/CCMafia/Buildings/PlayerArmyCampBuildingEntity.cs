/*
 * Tracks an army camp's soldiers in two collections. The first maps each soldier id to its count
 * of finished soldiers. The second is an ordered training queue whose first entry is the one
 * currently counting down. Completed soldiers are spawned as mobile units through a
 * PlayerArmyCampUnitSpawner, and each spawn counts toward soldierLoadingTarget so that
 * SoldiersLoaded fires once the initial batch is in. Snapshots of both collections are written
 * into one ArmyCampSharedData and published through two DataCenter entries keyed by the building's
 * index id, but only when the Update...SharedData methods are called.
 */
using System;
using System.Collections.Generic;

using JALVEDOR.DC;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Soldier;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Units;

using JALVEDOR.NC;

using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
    public class PlayerArmyCampBuildingEntity : PlayerBuildingEntity
    {
        public event Action<PlayerArmyCampBuildingEntity> SoldiersLoaded;
        
        //[completedSoldierId, SoldierCompletedInfo]
        private Dictionary<int, SoldierCompletedInfo> completedSoldierData;
        /// <summary>
        /// The list is in training order. GetSoldierCreatingInfo keeps at most one entry per
        /// soldier id and appends new ids at the end.
        /// </summary>
        private LinkedList<SoldierCreatingInfo> creatingSoldierData;
        /// <summary>
        /// Both DataCenter entries are created with this one instance, and each Update...SharedData
        /// call rewrites only its own part of it.
        /// </summary>
        private ArmyCampSharedData sharedData;
        
        private DataContainer<ArmyCampSharedData> completedSoldierSharedData;
        private DataContainer<ArmyCampSharedData> creatingSoldierSharedData;
        
        private PlayerArmyCampUnitSpawner unitSpawner;
        
        /// <summary>
        /// Zero before any load, positive while that many spawned units are still awaited, and -1
        /// once loading is over; at -1, new soldiers no longer add to it.
        /// </summary>
        private int soldierLoadingTarget;
        
        public PlayerArmyCampBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, int pRemainingUpgradeTime, Point2D pTopLeftCoord, GameObject pInstantiatedObject)
            : base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject)
        {
            completedSoldierData = new Dictionary<int, SoldierCompletedInfo>();
            creatingSoldierData = new LinkedList<SoldierCreatingInfo>();
            
            sharedData = new ArmyCampSharedData();
            completedSoldierSharedData = DataCenter.Instance.CreateData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(pIndexId), sharedData);
            creatingSoldierSharedData = DataCenter.Instance.CreateData<ArmyCampSharedData>(ArmyCampSharedData.GetCreatingSoldierSharedDataId(pIndexId), sharedData);
            
            unitSpawner = new PlayerArmyCampUnitSpawner(this);
            unitSpawner.MobileUnitSpawned += MobileUnitSpawnedEventHandler;
            
            PlayerBaseBuildingManager aPlayerBaseBuildingManager = pBuildingMan as PlayerBaseBuildingManager;
            if (aPlayerBaseBuildingManager != null)
            {
                aPlayerBaseBuildingManager.BuildingDeselectedEvent += BuildingDeselectedEventHandler;
            }
            
            // The army-camps-loaded notification sets the target to -1, which ends load tracking
            // for this camp without firing SoldiersLoaded.
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED", SetTargetLoadNone);
            
            soldierLoadingTarget = 0;
        }
        
        public bool IsCreatingSoldiers()
        {
            return creatingSoldierData.Count > 0;
        }
        
        public bool IsCreatingSoldier(int pSoldierId)
        {
            return GetSoldierCreatingInfo(pSoldierId, true) != null;
        }
        
        public bool HasCompletedSoldiers()
        {
            return completedSoldierData.Count > 0;
        }
        
        public bool HasCompletedSoldier(int pSoldierId)
        {
            return completedSoldierData.ContainsKey(pSoldierId);
        }
        
        private void MobileUnitSpawnedEventHandler(BuildingBoundMobileUnit pUnit)
        {
            // Example: three soldiers added during load set the target to 3. The third spawn
            // brings it to 0, fires SoldiersLoaded once and parks the target at -1, so later
            // spawns are ignored.
            if (soldierLoadingTarget > 0)
            {
                soldierLoadingTarget--;
                if (soldierLoadingTarget <= 0)
                {
                    // loading done
                    OnSoldiersLoaded();
                    soldierLoadingTarget = -1;
                }
            }
        }
        
        private void OnSoldiersLoaded()
        {
            if (SoldiersLoaded != null)
            {
                SoldiersLoaded(this);
            }
        }
        
        public void ResetCompletedSoldiers()
        {
            completedSoldierData.Clear();
        }
        
        public void ResetSoldiersBeingCreated()
        {
            creatingSoldierData.Clear();
        }
        
        public void AddCompleteSoldier(int pSoldierId, int pSoldierCount = 1)
		{
			PerformAddingNewCompleteSoldier(pSoldierId, pSoldierCount);
        }
        
        private void PerformAddingNewCompleteSoldier(int pSoldierId, int pSoldierCount)
        {
            SoldierCompletedInfo aInfo = null;
            if (completedSoldierData.ContainsKey(pSoldierId))
            {
                aInfo = completedSoldierData[pSoldierId];
            }
            else
            {
                aInfo = new SoldierCompletedInfo(pSoldierId);
                completedSoldierData[pSoldierId] = aInfo;
            }
            // The target grows before SpawnNewUnit is called, so any spawn event raised during
            // that call already finds these units counted.
            if (soldierLoadingTarget >= 0)
            {
                soldierLoadingTarget += pSoldierCount;
            }
            
            unitSpawner.SpawnNewUnit(pSoldierId, pSoldierCount);
            
            aInfo.Quantity += pSoldierCount;
        }
        
        private void SetTargetLoadNone()
        {
            soldierLoadingTarget = -1;
        }
        
        /// <summary>
        /// The soldier must already be in the training queue, because the lookup returns null
        /// otherwise and the removal dereferences it. The removal counts as a cancellation, so the
        /// remaining entry's timestamp is not advanced.
        /// </summary>
        public void SpeedUpSoldier(int pSoldierId, int pSoldierCount = 1)
        {
            SoldierCreatingInfo aSoldierCreationInfo = GetSoldierCreatingInfo(pSoldierId, true);
            PerformRemovingSoldierBeingCreated(aSoldierCreationInfo, true, pSoldierCount);
            PerformAddingNewCompleteSoldier(pSoldierId, pSoldierCount);
        }
        
        public void UpdateSoldiersBeingCreated(int pSoldierId, int pSoldierCount, int pNeedTime)
        {
            // A new entry starts with Timestamp 0, which the check below turns into the current
            // time. An existing entry keeps its start time and only gains quantity and time.
            SoldierCreatingInfo aSoldierInfo = GetSoldierCreatingInfo(pSoldierId);
            aSoldierInfo.Quantity += pSoldierCount;
            aSoldierInfo.TotalTime += pNeedTime;

            if (aSoldierInfo.Timestamp <= 0)
            {
                aSoldierInfo.Timestamp = Time.GetCurrentTimeStampSec();
            }
        }
        
        /// <summary>
        /// Searches linearly by soldier id. Unless pReturnNullIfNotFound is true, a missing id gets
        /// a new empty entry appended to the back of the queue, so this lookup can change the
        /// queue.
        /// </summary>
        private SoldierCreatingInfo GetSoldierCreatingInfo(int pSoldierId, bool pReturnNullIfNotFound = false)
        {
            SoldierCreatingInfo aInfo = null;
            foreach (var aCreatingSoldierInfo in creatingSoldierData)
            {
                if (aCreatingSoldierInfo.SoldierId == pSoldierId)
                {
                    aInfo = aCreatingSoldierInfo;
                    break;
                }
            }
            
            if (aInfo == null && !pReturnNullIfNotFound)
            {
                aInfo = new SoldierCreatingInfo(pSoldierId);
                creatingSoldierData.AddLast(aInfo);
            }
            
            return aInfo;
        }
        
        public void CancelSoldiersBeingCreated(int pSoldierId, int pRemainingTime)
        {
			// Removes a single queued soldier of this id and treats it as cancelled.
			SoldierCreatingInfo aInfo = GetSoldierCreatingInfo(pSoldierId, true);
			PerformRemovingSoldierBeingCreated(aInfo, true, 1);
        }
        
        private void PerformRemovingSoldierBeingCreated(SoldierCreatingInfo pSoldierCreatingInfo, bool pWasCancelled, int pQuantity)
        {
            pSoldierCreatingInfo.Quantity -= pQuantity;
            if (pSoldierCreatingInfo.Quantity <= 0)
            {
                // The queue cannot be empty here because it holds this entry, and the head check
                // must run before the removal.
                bool aWasFirstElem = creatingSoldierData.First.Value == pSoldierCreatingInfo;
                // LinkedList.Remove uses the overridden Equals, so it matches by soldier id.
                creatingSoldierData.Remove(pSoldierCreatingInfo);
                if (creatingSoldierData.Count > 0 && aWasFirstElem)
                {
                    // if it was the first element and we have more in queue, 
                    // update the first element so the new training time is considered
                    SoldierCreatingInfo aPreviouslySecondElem = creatingSoldierData.First.Value;
                    int aCurrentTimestamp = Time.GetCurrentTimeStampSec();
                    // Starting the new head at the current time gives it a full training period
                    // from now.
                    aPreviouslySecondElem.Timestamp = aCurrentTimestamp;
                }
            }
            else
            {
                // Example: build time 20 and three queued with TotalTime 60. One finishing leaves
                // quantity 2 and TotalTime 40 and moves Timestamp from 1000 to 1020, so the next
                // soldier starts where the last ended. A cancel leaves the start at 1000.
                pSoldierCreatingInfo.TotalTime -= GetCreationTime(pSoldierCreatingInfo.SoldierId) * pQuantity;
                if (!pWasCancelled)
                {
                    pSoldierCreatingInfo.Timestamp += GetCreationTime(pSoldierCreatingInfo.SoldierId) * pQuantity;
                }
            }
        }
        
        /// <summary>
        /// Precondition: an entry for this id is queued. One soldier moves from the queue to the
        /// completed map and is spawned.
        /// </summary>
        public void ProcessSoldierCreated(int pSoldierId)
        {
            SoldierCreatingInfo aInfo = GetSoldierCreatingInfo(pSoldierId, true);
            PerformRemovingSoldierBeingCreated(aInfo, false, 1);
            PerformAddingNewCompleteSoldier(pSoldierId, 1);
        }
        
        public void DeleteExistingSoldier(int pSoldierId)
        {
            SoldierCompletedInfo aInfo = null;
            if (completedSoldierData.ContainsKey(pSoldierId))
            {
                aInfo = completedSoldierData[pSoldierId];
            }
            // Precondition: the id is in the completed map, since aInfo is used here without a
            // null check.
            aInfo.Quantity--;

            unitSpawner.DespawnUnit(pSoldierId);
            if (aInfo.Quantity <= 0)
            {
                // Entries at zero are dropped so that HasCompletedSoldier and HasCompletedSoldiers
                // reflect only soldiers still present.
                completedSoldierData.Remove(aInfo.SoldierId);
            }
        }
        
        public void UpdateCompletedSoldiersSharedData()
        {
            sharedData.ResetCompletedSoldiers();
            foreach (var aEntry in completedSoldierData)
            {
                ArmyCampSharedData.SoldierCompleted aAux = new ArmyCampSharedData.SoldierCompleted(aEntry.Key, aEntry.Value.Quantity);
                sharedData.AddCompletedSoldier(ref aAux);
            }
            // Only the completed container is notified, although the shared object also holds
            // creating data.
            completedSoldierSharedData.NotifyChange();
        }
        
        public void UpdateCreatingSoldiersSharedData()
        {
            sharedData.ResetCreatingSoldiers();
            foreach (var aInfo in creatingSoldierData)
            {
                int aTimePerSoldier = GetCreationTime(aInfo.SoldierId);
                // TotalTime covers every queued soldier of this id, so subtracting the others'
                // time leaves the current soldier's time. Example: TotalTime 40, quantity 2 and 20
                // per soldier give 20; with Timestamp 1020 the end tick is 1040.
                int aTotalTime = aInfo.TotalTime - (aTimePerSoldier * (aInfo.Quantity - 1));
                int aEndTick = (aTotalTime) + aInfo.Timestamp;
                ArmyCampSharedData.SoldierCreating aAux = new ArmyCampSharedData.SoldierCreating(aInfo.SoldierId, aInfo.Quantity, aEndTick, aTimePerSoldier);
                sharedData.AddCreatingSoldier(ref aAux);
            }
            creatingSoldierSharedData.NotifyChange();
        }
        
        private int GetCreationTime(int pSoldierId)
        {
            SoldierData aSoldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
            int aSoldierLevel = 0;
            // If the training center has no level for this soldier, the level 0 build time is used
            // and a warning is logged.
            if (TrainingCenterManager.Instance.IsSoldierAvailable(pSoldierId)) 
            {
                aSoldierLevel = TrainingCenterManager.Instance.GetSoldierLevel(pSoldierId);
            }
            else
            {
                Debug.LogWarning("WARNING FROM JORDAN: soldier level information is not available at this point. If the BuildTime is different for each level, issues will arise, not only at this point.");
            }
            // The level serves as an index into LevelData.
            return aSoldierData.LevelData[aSoldierLevel].BuildTime;
        }
        
        /// <summary>
        /// Runs on every deselection reported by the manager and tells the spawner whether the
        /// deselected building is this camp.
        /// </summary>
        private void BuildingDeselectedEventHandler(object sender, BuildingSelectionEventArgs e)
        {
            BuildingEntity aBuilding = e.Entity as BuildingEntity;
			if(aBuilding != null)
			{
	            unitSpawner.NotifyBuildingReplaced(aBuilding == this);
			}
        }
        
        public string GetDebugString()
        {
            string aDebugString = "---------------"+"\n";
            foreach (var aCompleteSoldier in completedSoldierData)
            {
                aDebugString += (aCompleteSoldier.Value.ToString())+"\n";
            }
            aDebugString += "---"+"\n";
            foreach (var aCreatingSoldier in creatingSoldierData)
            {
                aDebugString += (aCreatingSoldier.ToString())+"\n";
            }
            aDebugString += "---------------"+"\n";
            return aDebugString;
        }
        
        public override void Dispose()
        {
            completedSoldierData.Clear();
            creatingSoldierData.Clear();
            
            // The ids are rebuilt from IndexId the same way the constructor built them.
            DataCenter.Instance.Remove(ArmyCampSharedData.GetCompletedSoldierSharedDataId(IndexId));
            DataCenter.Instance.Remove(ArmyCampSharedData.GetCreatingSoldierSharedDataId(IndexId));
            
            PlayerBaseBuildingManager aPlayerBaseBuildingManager = Manager as PlayerBaseBuildingManager;
            if (aPlayerBaseBuildingManager != null)
            {
                aPlayerBaseBuildingManager.BuildingDeselectedEvent -= BuildingDeselectedEventHandler;
            }
            
            soldierLoadingTarget = 0;
            
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED", SetTargetLoadNone);
            
            SoldiersLoaded = null;
            unitSpawner.Dispose();
            
            // Base disposal runs last, so this camp's registrations are released before the scene
            // object is destroyed.
            base.Dispose();
        }
        
        private class SoldierCompletedInfo
        {
            public SoldierCompletedInfo(int pSoldierId)
            {
                SoldierId = pSoldierId;
            }
            
            public int SoldierId { get; private set; }
            public int Quantity { get; set; }
            
            /// <summary>
            /// Equality and hash use only SoldierId, so two entries with the same id are equal
            /// whatever their counts.
            /// </summary>
            public override bool Equals(object obj)
            {
                SoldierCompletedInfo aInfo = obj as SoldierCompletedInfo;
                if (aInfo == null)
                    return false;
                return aInfo.SoldierId == SoldierId;
            }
            
            public override int GetHashCode()
            {
                return SoldierId;
            }
            
            public override string ToString()
            {
                return string.Format("[SoldierCompletedInfo: SoldierId={0}, Quantity={1}]", SoldierId, Quantity);
            }
        }
        
        private class SoldierCreatingInfo : SoldierCompletedInfo
        {
            public SoldierCreatingInfo(int pSoldierId) : base(pSoldierId)
            {
                TotalTime = 0;
                Timestamp = 0;
                Quantity = 0;
            }
            
            /// <summary>
            /// TotalTime is the summed build time still owed for all queued soldiers of this id.
            /// Timestamp is when the current one started, in Time.GetCurrentTimeStampSec units.
            /// </summary>
            public int TotalTime { get; set; }
            public int Timestamp { get; set; }
            
            public override string ToString()
            {
                return string.Format("[SoldierCreatingInfo: SoldierId={0}, Quantity={1} TotalTime={2}, Timestamp={3}]", SoldierId, Quantity, TotalTime, Timestamp);
            }
        }
    }
}
