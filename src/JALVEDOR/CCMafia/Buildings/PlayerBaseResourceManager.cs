/*
 * Tracks the player's resource factories and vaults and keeps their shown amounts and the player's
 * storage caps current. A repeating timer ticks each factory, announces factories that became
 * ready to collect, and publishes factory amounts to a shared data container. When player data
 * changes, the gold and mana totals are spread across the vaults of that type in list order. Each
 * type's capacity is the sum of its vaults' StorageAmount and is written to MaxGold or MaxMana. A
 * collection request is sent to the server, and the reply sets the factory's remaining amount. The
 * timer runs only between Start and Stop.
 */
namespace JALVEDOR.CCMafia.Buildings {
    using JALVEDOR.CCMafia.Data;
    using JALVEDOR.CCMafia.Network;
    using JALVEDOR.CCMafia.SharedData;
    using JALVEDOR.DC;
    using static JALVEDOR.NC.Manager.BuildingManagerNotification;
    using JALVEDOR.Timers;
    using System.Collections.Generic;

    public class PlayerBaseResourceManager {
        /// <summary>
        /// Interval handed to the Timer; each elapsed tick drives TimerUpdate.
        /// </summary>
        private const float UPDATE_INTERVAL = 5.0f;

        /// <summary>
        /// Player data is read for gold and mana totals and caps, and is watched so that vault
        /// contents follow changes.
        /// </summary>
        private DataContainer<PlayerData> playerDataContainer;
        /// <summary>
        /// Shared container created by this class. It holds a stored amount per building index id
        /// for other readers.
        /// </summary>
        private DataContainer<ResourcesBuildingSharedData> buildingResourcesContainer;

        private Timer updateTimer;
        /// <summary>
        /// Buildings arrive through the create and upgrade events and stay until Clear; list order
        /// decides which vault fills first.
        /// </summary>
        private List<PlayerResourceFactoryBuildingEntity> playerFactories;
        private List<PlayerResourceVaultBuildingEntity> playerVaults;

        /// <summary>
        /// Last totals spread into the vaults. A matching value lets DistributeResourcesIntoVaults
        /// skip the work.
        /// </summary>
        private int lastDistributedGold;
        private int lastDistributedCrystal;

        public PlayerBaseResourceManager(PlayerBaseBuildingManager pManager) {
            Manager = pManager;
            playerFactories = new List<PlayerResourceFactoryBuildingEntity>();
            playerVaults = new List<PlayerResourceVaultBuildingEntity>();

            updateTimer = new Timer(UPDATE_INTERVAL);

            updateTimer.Elapsed += TimerUpdate;

            Manager.BuildingCreatedEvent += BuildingCreatedEventHandler;
            Manager.BuildingUpgradedEvent += BuildingUpgradedEventHandler;

            playerDataContainer = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID);
            // A player-data change re-evaluates factory indicators and redistributes both
            // resources.
            playerDataContainer.OnDataChanged += PlayerDataChangedHandler;

            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_GAINRESBUILDING>(OnMessageReceived_MSG_RESP_GAINRESBUILDING, CCMafiaServerConnection.StateGame);

            NC.NotificationCenter.Instance.AddListener<int>(NC.Manager.BuildingManagerNotification.FACTORY_RESOURCES_COLLECTION_REQUEST, OnCollectingResourcesRequestedNotification);
            NC.NotificationCenter.Instance.AddListener(NC.Manager.BuildingManagerNotification.REFRESH_DATA_FACTORIES_READY_TO_COLLECT, OnRefreshReadyToCollectFactories);

            ResourcesBuildingSharedData data = new ResourcesBuildingSharedData();

            // The shared container is created, not fetched, so this manager owns the initial
            // instance of that entry.
            buildingResourcesContainer = DataCenter.Instance.CreateData<ResourcesBuildingSharedData>(ResourcesBuildingSharedData.SHARED_DATA, data);

            lastDistributedGold = 0;
            lastDistributedCrystal = 0;
        }

        public PlayerBaseBuildingManager Manager {
            get;
            private set;
        }

        /// <summary>
        /// Sum of all gold vault capacities; it is 0 while no gold vault is tracked.
        /// </summary>
        public float MaxGoldStorage {
            get { return GetMaxStorage(Data.BuildingDataBag.BuildingType.GoldVault); }
        }

        public float MaxCrystalStorage {
            get { return GetMaxStorage(Data.BuildingDataBag.BuildingType.ManaVault); }
        }

        private void PlayerDataChangedHandler(PlayerData pPlayerData) {
            UpdateFactoriesNotificationGraphics();

            // Mana is spread first, then gold. The cache in DistributeResourcesIntoVaults turns a
            // change that leaves a total unchanged into no work for that resource.
            DistributeResourcesIntoVaults(pPlayerData.Mana, (int)Data.BuildingDataBag.BuildingType.ManaVault);
            DistributeResourcesIntoVaults(pPlayerData.Gold, (int)Data.BuildingDataBag.BuildingType.GoldVault);
        }

        public void Stop() {
            // Pauses ticking. Factories stop advancing until Start runs again.
            updateTimer.Pause();
        }

        public void Start() {
            updateTimer.Start();
        }

        /// <summary>
        /// Each factory advances by the timer's elapsed time. Update returns true when the factory
        /// should be announced as ready to collect.
        /// </summary>
        private void TimerUpdate(Timer pTimer) {
            float elapsed = pTimer.TimeElapsed;

            foreach (var factory in playerFactories) {
                bool notify = factory.Update(elapsed);

                if (notify) {
                    NotifyFactoryReadyToCollect(factory);
                }

                // Update the notification graphics
                factory.UpdateReadyToCollectGraphics(!IsStorageMaxedOut((Data.BuildingDataBag.BuildingType)factory.EntityData.ID));
            }

            // Only factory amounts change on a tick, so the shared data is patched in place
            // without the reset that UpdateBuildingStoredAmountSharedData does.
            UpdateFactoryStoredAmountSharedData();
        }

        private void UpdateFactoriesNotificationGraphics() {
            foreach (var factory in playerFactories) {
                factory.UpdateReadyToCollectGraphics(!IsStorageMaxedOut((Data.BuildingDataBag.BuildingType)factory.EntityData.ID));
            }
        }

        /// <summary>
        /// The factory check comes first and returns, so one entity is handled once; other building
        /// types are ignored.
        /// </summary>
        private void BuildingUpgradedEventHandler(object pSender, BuildingManagerEventArgs pEventArgs) {
            PlayerResourceFactoryBuildingEntity factoryEntity = pEventArgs.Entity as PlayerResourceFactoryBuildingEntity;
            if (factoryEntity != null) {
                UpgradeFactory(factoryEntity);
                return;
            }

            PlayerResourceVaultBuildingEntity vaultEntity = pEventArgs.Entity as PlayerResourceVaultBuildingEntity;
            if (vaultEntity != null) {
                UpgradeVault(vaultEntity);
                return;
            }
        }

        private void BuildingCreatedEventHandler(object pSender, BuildingManagerEventArgs pEventArgs) {
            if (pEventArgs.Entity is PlayerResourceFactoryBuildingEntity) {
                ProcessFactory((PlayerResourceFactoryBuildingEntity)pEventArgs.Entity);
            }
            else if (pEventArgs.Entity is PlayerResourceVaultBuildingEntity) {
                ProcessVault((PlayerResourceVaultBuildingEntity)pEventArgs.Entity);
            }
        }

        /// <summary>
        /// A new factory that is already full is announced at once, without waiting for a tick.
        /// </summary>
        private void ProcessFactory(PlayerResourceFactoryBuildingEntity pEntity) {
            playerFactories.Add(pEntity);

            if (pEntity.IsReadyToCollect) {
                NotifyFactoryReadyToCollect(pEntity);
            }

            UpdateBuildingStoredAmountSharedData();
        }

        /// <summary>
        /// Adding a vault raises that type's cap to the new sum. The current total is then
        /// redistributed with the cache bypassed, so the new vault gets content even though the
        /// total did not change.
        /// </summary>
        private void ProcessVault(PlayerResourceVaultBuildingEntity pEntity) {
            playerVaults.Add(pEntity);

            int maxStorage = GetMaxStorage((BuildingDataBag.BuildingType)pEntity.EntityData.ID);
            DataContainer<PlayerData> container = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID);

            if (pEntity.EntityData.ID == (int)BuildingDataBag.BuildingType.ManaVault) {
                container.Data.MaxMana = maxStorage;

                DistributeResourcesIntoVaults(container.Data.Mana, pEntity.EntityData.ID, true);
            }
            else if (pEntity.EntityData.ID == (int)BuildingDataBag.BuildingType.GoldVault) {
                container.Data.MaxGold = maxStorage;

                DistributeResourcesIntoVaults(container.Data.Gold, pEntity.EntityData.ID, true);
            }

            // NotifyChange runs even for a vault whose ID matches neither vault type, which leaves
            // the data unchanged.
            container.NotifyChange();
        }

        /// <summary>
        /// An upgraded factory that is not yet tracked is added as if newly created; a tracked one
        /// needs nothing here.
        /// </summary>
        private void UpgradeFactory(PlayerResourceFactoryBuildingEntity pEntity) {
            bool success = playerFactories.Contains(pEntity);
            if (!success) {
                ProcessFactory(pEntity);
            }
        }

        /// <summary>
        /// A tracked vault has only its type's cap recomputed, and its contents are not
        /// redistributed. An untracked vault goes through the full ProcessVault path.
        /// </summary>
        private void UpgradeVault(PlayerResourceVaultBuildingEntity pEntity) {
            bool success = playerVaults.Contains(pEntity);
            if (success) {
                BuildingDataBag.BuildingType type = (BuildingDataBag.BuildingType)pEntity.EntityData.ID;

                int maxStorage = GetMaxStorage(type);
                DataContainer<PlayerData> container = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID);

                if (type == BuildingDataBag.BuildingType.ManaVault) {
                    container.Data.MaxMana = maxStorage;
                }
                else if (type == BuildingDataBag.BuildingType.GoldVault) {
                    container.Data.MaxGold = maxStorage;
                }
                container.NotifyChange();
            }
            else {
                ProcessVault(pEntity);
            }
        }

        /// <summary>
        /// Only mine types map to a resource; any other type counts as not full. Example: Gold 1000
        /// with MaxGold 1000 counts as full for a GoldMine.
        /// </summary>
        private bool IsStorageMaxedOut(BuildingDataBag.BuildingType pFactoryType) {
            if (pFactoryType == BuildingDataBag.BuildingType.ManaMine) {
                return playerDataContainer.Data.Mana >= playerDataContainer.Data.MaxMana;
            }
            else if (pFactoryType == BuildingDataBag.BuildingType.GoldMine) {
                return playerDataContainer.Data.Gold >= playerDataContainer.Data.MaxGold;
            }

            return false;
        }

        /// <summary>
        /// Sums StorageAmount over the vaults whose ID equals the type, and returns 0 when none
        /// match.
        /// </summary>
        private int GetMaxStorage(BuildingDataBag.BuildingType pFactoryType) {
            int total = 0;
            foreach (var vault in playerVaults) {
                if (vault.EntityData.ID == (int)pFactoryType) {
                    total += vault.StorageAmount;
                }
            }

            return total;
        }

        private void NotifyFactoryHasBeenCollected(PlayerResourceFactoryBuildingEntity pEntity) {
            FactoryBuildingInfo info = new FactoryBuildingInfo();
            GetFactoryNotificationInfo(pEntity, ref info);

            NC.NotificationCenter.Instance.Notify(NC.Manager.BuildingManagerNotification.FACTORY_RESOURCES_COLLECTED, info);
        }

        /// <summary>
        /// GetFactoryNotificationInfo reads SceneObject.transform, so a factory without a scene
        /// object is not announced.
        /// </summary>
        private void NotifyFactoryReadyToCollect(PlayerResourceFactoryBuildingEntity pEntity) {
            if (pEntity.SceneObject == null) {
                return;
            }

            FactoryBuildingInfo info = new FactoryBuildingInfo();
            GetFactoryNotificationInfo(pEntity, ref info);

            NC.NotificationCenter.Instance.Notify(NC.Manager.BuildingManagerNotification.FACTORY_READY_TO_COLLECT, info);
        }

        /// <summary>
        /// Re-announces every factory that is already ready to collect, for listeners that need the
        /// current set again.
        /// </summary>
        private void OnRefreshReadyToCollectFactories() {
            foreach (var factory in playerFactories) {
                if (factory.IsReadyToCollect) {
                    NotifyFactoryReadyToCollect(factory);
                }
            }
        }

        /// <summary>
        /// The first factory with a matching index id is sent to the server; an unknown id sends
        /// nothing.
        /// </summary>
        private void OnCollectingResourcesRequestedNotification(int pBuildingIndexId) {
            foreach (var factory in playerFactories) {
                if (factory.IndexId == pBuildingIndexId) {
                    SendResourceCollectionServerMessage(factory);
                    break;
                }
            }
        }

        private void SendResourceCollectionServerMessage(PlayerResourceFactoryBuildingEntity pEntity) {
            MSG_REQUEST_GAINRESBUILDING requestMessage = MsgFactory.Create<MSG_REQUEST_GAINRESBUILDING>();
            requestMessage.IndexId = pEntity.IndexId;

            CCMafiaServerConnection.Instance.SendMessage(requestMessage);
        }

        /// <summary>
        /// A reply for an unknown factory index is ignored; otherwise the server's Storage value
        /// becomes the factory's amount before listeners are told.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_GAINRESBUILDING(global::JALVEDOR.Network.IMessage pMessage) {
            MSG_RESP_GAINRESBUILDING response = NetMsg.Cast<MSG_RESP_GAINRESBUILDING>(pMessage);
            PlayerResourceFactoryBuildingEntity entity = FindFactoryWithId(response.IndexId);
            if (entity != null) {
                entity.SetAmountAfterCollection(response.Storage);
                NotifyFactoryHasBeenCollected(entity);
            }
        }

        /// <summary>
        /// Spreads a resource total over the vaults of one type. Each vault's SetContent receives
        /// what the previous vault's call returned. Example: with a total of 1500, if the first
        /// vault's call returns 500, the next vault is offered 500.
        /// </summary>
        private void DistributeResourcesIntoVaults(int pNewValue, int pBuildingType, bool pIgnoreCache = false) {

            // Any type other than GoldVault uses the crystal cache.
            bool gold = pBuildingType == (int)BuildingDataBag.BuildingType.GoldVault;
            // ignore cached value if needed, and won't write update if value remains the same.
            if (!pIgnoreCache) {
                if (gold && lastDistributedGold == pNewValue) {
                    return;
                }
                else if (!gold && lastDistributedCrystal == pNewValue) {
                    return;
                }
            }

            int resourcesLeft = pNewValue;
            foreach (var vault in playerVaults) {
                if (vault.EntityData.ID == pBuildingType) {
                    resourcesLeft = vault.SetContent(resourcesLeft);
                }
            }

            // The cache records the total requested, not the amount that fitted into the vaults.
            if (gold) {
                lastDistributedGold = pNewValue;
            }
            else {
                lastDistributedCrystal = pNewValue;
            }

            // After vault contents change, the whole shared table is rebuilt.
            UpdateBuildingStoredAmountSharedData();
        }

        private void UpdateFactoryStoredAmountSharedData() {
            ResourcesBuildingSharedData buildingSharedData = buildingResourcesContainer.Data;

            foreach (var factory in playerFactories) {
                // The cast truncates StoredAmount to an int.
                buildingSharedData.SetBuildingStoredAmount(factory.IndexId, (int)factory.StoredAmount);
            }

            buildingResourcesContainer.NotifyChange();
        }

        private void UpdateBuildingStoredAmountSharedData() {
            ResourcesBuildingSharedData buildingSharedData = buildingResourcesContainer.Data;
            // Resetting first means any index id no longer in the lists drops out of the shared
            // table.
            buildingSharedData.ResetData();

            foreach (var factory in playerFactories) {
                buildingSharedData.SetBuildingStoredAmount(factory.IndexId, (int)factory.StoredAmount);
            }

            foreach (var vault in playerVaults) {
                buildingSharedData.SetBuildingStoredAmount(vault.IndexId, vault.StoredAmount);
            }

            buildingResourcesContainer.NotifyChange();
        }

        private PlayerResourceFactoryBuildingEntity FindFactoryWithId(int pIndexId) {
            foreach (var factory in playerFactories) {
                if (factory.IndexId == pIndexId) {
                    return factory;
                }
            }
            return null;
        }

        /// <summary>
        /// Requires pFactory.SceneObject to be non-null. gameCamera is always left null.
        /// </summary>
        private void GetFactoryNotificationInfo(PlayerResourceFactoryBuildingEntity pFactory, ref FactoryBuildingInfo pInfo) {
            pInfo.data = pFactory.EntityData;
            pInfo.indexId = pFactory.IndexId;
            pInfo.level = pFactory.Level;
            pInfo.transform = pFactory.SceneObject.transform;
            pInfo.gameCamera = null;
        }

        /// <summary>
        /// Empties both lists and the shared table. Zeroing the caches means the next non-zero
        /// total is distributed again. The timer and subscriptions are left as they are.
        /// </summary>
        public void Clear() {
            playerFactories.Clear();
            playerVaults.Clear();
            lastDistributedCrystal = 0;
            lastDistributedGold = 0;
            buildingResourcesContainer.Data.ResetData();
            buildingResourcesContainer.NotifyChange();
        }
    }
}
