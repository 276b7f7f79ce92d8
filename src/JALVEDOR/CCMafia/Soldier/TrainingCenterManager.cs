/*
 * Tracks which soldier types the local player has unlocked, their levels and the one upgrade in
 * progress, and keeps that state in step with the server. UI notifications only send upgrade
 * requests; local state changes when the server answers. The level list rebuilds everything, an
 * upgrade response starts the timer, and a completion clears it and raises one level. After the
 * level list and after a completion, dependency rules unlock further soldiers. One
 * TrainingCenterSharedData instance backs two DataCenter containers, and each change is announced
 * through one or both of them.
 */
using JALVEDOR.CCMafia.Network;
using JALVEDOR.NC;
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.Authentication;

namespace JALVEDOR.CCMafia.Soldier
{
    public class TrainingCenterManager
    {
        /// <summary>
        /// Levels are stored 0-based; every soldier unlocked by the code below starts here.
        /// </summary>
        const int INITIAL_SOLDIER_LEVEL = 0;

        #region singleton behaviour
        static TrainingCenterManager instance;

        public static TrainingCenterManager Instance
        {
            // Returns null until Create has been called.
            get { return instance; }
        }

        public static void Create()
        {
            if (instance == null)
            {
                instance = new TrainingCenterManager();
            }
        }
        #endregion

        // ---------------- class memebers -----------------
        SharedData.TrainingCenterSharedData sharedData;
        DataContainer<SharedData.TrainingCenterSharedData> sharedDataContainer;
        DataContainer<SharedData.TrainingCenterSharedData> soldiersUpgradedSharedDataContainer;

        TrainingCenterManager()
        {
            this.sharedData = new SharedData.TrainingCenterSharedData();
            this.sharedDataContainer = DataCenter.Instance.CreateData<SharedData.TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data", sharedData);
            // Both containers are created from the same sharedData under different keys; upgrade
            // start notifies only the first, level changes notify both.
            this.soldiersUpgradedSharedDataContainer = DataCenter.Instance.CreateData<SharedData.TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.SoldierUpgradedData", sharedData);

            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADESOLDIER>(OnMessageReceived_MSG_RESP_UPGRADESOLDIER, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADESOLDIERCOMPLETE>(OnMessageReceived_MSG_RESP_UPGRADESOLDIERCOMPLETE, CCMafiaServerConnection.StateGame);

            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.TrainingCenter.TRAINING_CENTER_UPGRADE_SOLDIER", UpgradeSoldierNotificationHandler);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.TrainingCenter.TRAINING_CENTER_SPEED_UPGRADE_SOLDIER", SpeedUpgradeSoldierNotificationHandler);
        }
        public void Clear()
        {
            // Resets the data, then notifies both containers so listeners of either key see the
            // empty state.
            this.sharedData.Clear();
            soldiersUpgradedSharedDataContainer.NotifyChange();
            sharedDataContainer.NotifyChange();
        }

       void TestUpdate()
       {
          if (Input.GetKeyDown(KeyCode.U))
          {
              NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.TrainingCenter.TRAINING_CENTER_UPGRADE_SOLDIER", 1);
          }
       }

        // ------------------ class methods ----------

        public bool CanBuildSoldier(int pSoldierId)
        {
            return sharedData.IsSoldierAvailable(pSoldierId);
        }

        public int GetSoldierLevel(int pSoldierId)
        {
            return this.sharedData.GetLevelForSoldier(pSoldierId);
        }

        private void UpgradeSoldierNotificationHandler(int pSoldierId)
        {
            // Only sends the request; state changes when MSG_RESP_UPGRADESOLDIER arrives.
            MSG_REQUEST_UPGRADESOLDIER request = MsgFactory.Create<MSG_REQUEST_UPGRADESOLDIER>();

            request.SoldierId = pSoldierId;
            CCMafiaServerConnection.Instance.SendMessage(request);
        }

        private void SpeedUpgradeSoldierNotificationHandler()
        {
            // No soldier id is set; the request carries only its type.
            MSG_REQUEST_SPEEDUPGRADESOLDIER request = MsgFactory.Create<MSG_REQUEST_SPEEDUPGRADESOLDIER>();
            
            CCMafiaServerConnection.Instance.SendMessage(request);
        }
        public bool IsSoldierAvailable(int pSoldierId)
        {
            return sharedData.IsSoldierAvailable(pSoldierId);
        }

        public SoldierLevelData GetSoldierLevelData(int pSoldierId)
        {
            SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
            int currentLevelForSoldier = sharedData.GetLevelForSoldier(pSoldierId);
            // The stored level is used directly as the LevelData index, so level 0 reads the first
            // entry.
            return soldierData.LevelData[currentLevelForSoldier];
        }

        public string GetCreatingDebugString()
        {
            return sharedData.GetDebugString();
        }

        #region server notifications handlers

        private void OnMessageReceived_MSG_RESP_SOLDIERLEVEL(JALVEDOR.Network.IMessage pMsg)
        {
            MSG_RESP_SOLDIERLEVEL msg = NetMsg.Cast<MSG_RESP_SOLDIERLEVEL>(pMsg);
            // Level lists for any other user id are ignored.
            if (msg.UserId == JALVEDOR.CCMafia.Authentication.AuthManager.Instance.UserID)
            {
                if (msg.UpgradeSoldierId >= 0)
                {
                    // Turns remaining seconds into an absolute end time: NeedTime 3600 at now
                    // 1,000,000 gives 1,003,600.
                    sharedData.SetSoldierUpgradingInfo(msg.UpgradeSoldierId, (int)msg.NeedTime + Time.GetCurrentTimeStampSec());
                }
                else
                {
                    // Soldier -1 with time 0 marks that no upgrade is running.
                    sharedData.SetSoldierUpgradingInfo(-1, 0);
                }

                // Rebuilt from scratch: soldier 1 is set to level 0 before the loop so it is
                // available even when the list is empty, and a listed entry for soldier 1
                // overrides it.
                sharedData.ResetAvailableSoldiersData();
                sharedData.SetSoldierLevel(1, INITIAL_SOLDIER_LEVEL);
                for (int i = 0; i < msg.DataLen; ++i)
                {
                    sharedData.SetSoldierLevel(msg.Data[i].SoldierId, msg.Data[i].Level);
                }
                // Dependants are unlocked only after every listed level is stored, then both
                // containers are notified.
                UpdateSharedData();
                sharedDataContainer.NotifyChange();
                soldiersUpgradedSharedDataContainer.NotifyChange();
            }
        }
        /// <summary>
        /// Unlocks at level 0 each soldier that isn't yet available but whose dependency soldier is
        /// available at stored level &gt;= SoldierLevel - 1, comparing the required level with the
        /// 0-based stored one. Example: requirement 3, dependency stored at 2, 2 &gt;= 2, unlocked.
        /// This is one pass in array order, so a soldier unlocked here can unlock another only when
        /// that one comes later.
        /// </summary>
        private void UpdateSharedData()
        {
            SoldierData[] allSoldiers = GameData.Instance.SoldierData.SoldierData;
            foreach (SoldierData soldierData in allSoldiers)
            {
                if (sharedData.IsSoldierAvailable(soldierData.Id))
                {
                    continue;
                }

                SoldierData.Dependency conditionForThisSoldier = soldierData.SoldierDependency;

                if (sharedData.IsSoldierAvailable(conditionForThisSoldier.SoldierId))
                {
                    int currentLevelForTheConditionSoldier = sharedData.GetLevelForSoldier(conditionForThisSoldier.SoldierId);
                    if (currentLevelForTheConditionSoldier >= conditionForThisSoldier.SoldierLevel - 1)
                    {
                        sharedData.SetSoldierLevel(soldierData.Id, INITIAL_SOLDIER_LEVEL);
                    }
                }
            }
        }
        private void OnMessageReceived_MSG_RESP_UPGRADESOLDIER(JALVEDOR.Network.IMessage pMsg)
        {
            MSG_RESP_UPGRADESOLDIER msg = NetMsg.Cast<MSG_RESP_UPGRADESOLDIER>(pMsg);

            // Same seconds-to-end-time conversion as the level list, but with no user id check,
            // and only sharedDataContainer is notified.
            sharedData.SetSoldierUpgradingInfo(msg.SoldierId, msg.NeedTime + Time.GetCurrentTimeStampSec());
            sharedDataContainer.NotifyChange();
        }


        private void OnMessageReceived_MSG_RESP_UPGRADESOLDIERCOMPLETE(JALVEDOR.Network.IMessage pMsg)
        {
            MSG_RESP_UPGRADESOLDIERCOMPLETE msg = NetMsg.Cast<MSG_RESP_UPGRADESOLDIERCOMPLETE>(pMsg);

            // Clears the timer, then adds one to the locally stored level (e.g. 2 becomes 3),
            // since the message is read only for its soldier id.
            sharedData.SetSoldierUpgradingInfo(-1, 0);
            int nextSoldierLevel = sharedData.GetLevelForSoldier(msg.SoldierId) + 1;
            sharedData.SetSoldierLevel(msg.SoldierId, nextSoldierLevel);
            // The new level can meet another soldier's dependency, so the unlock pass runs again
            // before both containers are notified.
            UpdateSharedData();
            sharedDataContainer.NotifyChange();
            soldiersUpgradedSharedDataContainer.NotifyChange();
        }
        #endregion
    }
}
