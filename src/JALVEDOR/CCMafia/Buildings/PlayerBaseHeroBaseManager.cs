/*
 * Keeps the player's hero-base buildings and the hero data in step. Each hero-base building that
 * registers is stored under its index id, and the hero it holds gets that id as its site. A
 * set-base request arrives as a notification and is passed to HeroManager only when no earlier
 * request is pending. The server's reply takes the hero off the building, moves the site id from
 * the old occupant to the new hero, and spawns that hero. The pending flag clears on the spawn
 * callback, on a reply that spawns nothing, or on a game disconnect. A hero's death sets its
 * respawn end time and refreshes the base that hero sits at.
 */
namespace JALVEDOR.CCMafia.Buildings {
    using JALVEDOR.CCMafia.Data;
    using JALVEDOR.CCMafia.Hero;
    using JALVEDOR.CCMafia.Network;
    using JALVEDOR.CCMafia.SharedData;
    using JALVEDOR.CCMafia.Units;
    using JALVEDOR.DC;
    using JALVEDOR.NC;
    using System.Collections.Generic;

    public class PlayerBaseHeroBaseManager {

        public DataContainer<PlayerHeroData> playerHeroDataContainer;
        /// <summary>
        /// Hero-base buildings keyed by IndexId, which is the same number stored in
        /// HeroEntity.HeroSiteID. It is filled only from BuildingRegisteredEvent and emptied only
        /// by Clear.
        /// </summary>
        private Dictionary<int, PlayerHeroBaseBuildingEntity> heroBaseDictionary;
        /// <summary>
        /// Guards against sending a second set-base request while one is pending. It is cleared
        /// when a hero finishes spawning, when the reply leads to no spawn, or the game connection drops.
        /// </summary>
        private bool isAlreadySpawningHero;

        public PlayerBaseHeroBaseManager(PlayerBaseBuildingManager pManager) {
            BuildingManager = pManager;
            BuildingManager.BuildingRegisteredEvent += BuildingRegisteredEventHandler;

            heroBaseDictionary = new Dictionary<int,PlayerHeroBaseBuildingEntity>();

            playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.HERO_INFO_LIST);

            CCMafiaServerConnection.Instance.RegisterOnGameServer<MSG_RESP_SETHEROBASE>(OnMessageReceived_MSG_RESP_SETHEROBASE);
            NC.NotificationCenter.Instance.AddListener<int>(NC.Manager.HeroManagerNotification.HERO_KILLED, UpdateKilledHero);
            NC.NotificationCenter.Instance.AddListener<int, int>(NC.Manager.HeroManagerNotification.HERO_REQUEST_SET_BASE, OnRequestSetHeroBase);
            CCMafiaServerConnection.Instance.RegisterOnDisconnectDelegate(OnDisconnect, CCMafiaServerConnection.StateGame);
        }

        public PlayerBaseBuildingManager BuildingManager {
            get;
            private set;
        }


        /// <summary>
        /// Disposes each tracked hero-base building and forgets it. The event and network
        /// subscriptions stay in place until Dispose.
        /// </summary>
        public void Clear() {
            foreach (KeyValuePair<int, PlayerHeroBaseBuildingEntity> pair in heroBaseDictionary) {
                pair.Value.Dispose();
            }
            heroBaseDictionary.Clear();
        }

        public void Dispose() {
            BuildingManager.BuildingRegisteredEvent -= BuildingRegisteredEventHandler;
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SETHEROBASE>(OnMessageReceived_MSG_RESP_SETHEROBASE);
            NC.NotificationCenter.Instance.RemoveListener<int>(NC.Manager.HeroManagerNotification.HERO_KILLED, UpdateKilledHero);
            NC.NotificationCenter.Instance.RemoveListener<int, int>(NC.Manager.HeroManagerNotification.HERO_REQUEST_SET_BASE, OnRequestSetHeroBase);
            CCMafiaServerConnection.Instance.UnregisterOnDisconnectDelegate(OnDisconnect);
        }

        private void OnDisconnect() {
            isAlreadySpawningHero = false;
        }

        /// <summary>
        /// Only an entity that is a PlayerHeroBaseBuildingEntity and also has the HeroBase building
        /// type is tracked. Registering the same index id again replaces the earlier entry.
        /// </summary>
        private void BuildingRegisteredEventHandler(object pSender, BuildingManagerEventArgs pEventArgs) {
            PlayerHeroBaseBuildingEntity entity = pEventArgs.Entity as PlayerHeroBaseBuildingEntity;

            if (entity != null && BuildingDataBag.GetBuildingType(entity.EntityData.ID) == BuildingDataBag.BuildingType.HeroBase) {
                heroBaseDictionary[entity.IndexId] = entity;

                int heroId = entity.BuildingHeroStorage;
                int siteId = entity.IndexId;
                HeroEntity HeroEntity = playerHeroDataContainer.Data.GetHeroInfoByID(heroId);

                if (HeroEntity != null) {
                    // The site id is always written onto the hero object, but it is saved and
                    // broadcast only when it is positive. A building with index id 0 or less is
                    // therefore never announced as a hero's site.
                    HeroEntity.HeroSiteID = siteId;
                    if(siteId > 0) {
                        playerHeroDataContainer.Data.ModifyHeroEntity(heroId, HeroEntity);
                        playerHeroDataContainer.NotifyChange();
                    }
                }
            }
        }

        private void OnMessageReceived_MSG_RESP_SETHEROBASE(JALVEDOR.Network.IMessage pMessage) {
            MSG_RESP_SETHEROBASE response = NetMsg.Cast<MSG_RESP_SETHEROBASE>(pMessage);
            HeroEntity heroEntity = playerHeroDataContainer.Data.GetHeroInfoByID(response.HeroIndexId);
            // The hero that occupies the reply's building is looked up before anything changes, so
            // this is the previous occupant, or null if the base was empty.
            HeroEntity currentHeroEntity = playerHeroDataContainer.Data.GetHeroInfoByHeroBaseId(response.BuildingIndexId);
            PlayerHeroBaseBuildingEntity buildingEntity;
            heroBaseDictionary.TryGetValue(response.BuildingIndexId, out buildingEntity);

            // The building's current hero is despawned first, on every path, so the old unit never
            // stays on the base; a building without a spawner is skipped.
            if (buildingEntity != null && buildingEntity.UnitSpawner != null) {
                buildingEntity.UnitSpawner.DespawnHero();
            }

            if (heroEntity != null) {
                // The old occupant is cleared before the new hero is assigned. If the reply puts
                // the same hero back on the same base, both lookups name that hero and the later
                // write for its id leaves it at the building id.
                if (currentHeroEntity != null) {
                    currentHeroEntity.HeroSiteID = 0;
                    playerHeroDataContainer.Data.ModifyHeroEntity(currentHeroEntity.ServerIndexId, currentHeroEntity);
                }
                heroEntity.HeroSiteID = response.BuildingIndexId;
                playerHeroDataContainer.Data.ModifyHeroEntity(response.HeroIndexId, heroEntity);
                playerHeroDataContainer.NotifyChange();

                // A known building stores the hero and spawns it; OnNewHeroSpawned then clears the
                // pending flag. With no such building nothing spawns, so the flag is cleared here,
                // otherwise every later request would be dropped.
                if (buildingEntity != null) {
                    buildingEntity.BuildingHeroStorage = response.HeroIndexId;
                    buildingEntity.SpawnNewUnit(heroEntity.HeroID, OnNewHeroSpawned);
                }
                else {
                    isAlreadySpawningHero = false;
                }
            }
            else {
                // A reply that names no known hero empties the base: no spawn follows, so the flag
                // is released at once.
                isAlreadySpawningHero = false;
                //find previous hero in siteID, make it 0
                heroEntity = HeroManager.Instance.getHeroEntityByHeroBaseId(response.BuildingIndexId);
                if (heroEntity != null) {
                    heroEntity.HeroSiteID = 0;
                    playerHeroDataContainer.Data.ModifyHeroEntity(heroEntity.ServerIndexId, heroEntity);
                    playerHeroDataContainer.NotifyChange();
                }
            }
        }

        private void OnNewHeroSpawned(BuildingBoundMobileUnit pUnit) {
            isAlreadySpawningHero = false;
        }

        /// <summary>
        /// While a request is pending, further set-base requests are dropped, not queued.
        /// </summary>
        private void OnRequestSetHeroBase(int pSiteId, int pHeroId) {
            if (isAlreadySpawningHero == false) {
                HeroManager.Instance.RequestSetHeroBase(pSiteId, pHeroId);
                isAlreadySpawningHero = true;
            }
        }

        private void UpdateKilledHero(int pHeroIndexId) {
            // A negative hero index id is ignored.
            if (pHeroIndexId < 0) {
                return;
            }
            HeroEntity deadHeroEntity = playerHeroDataContainer.Data.GetHeroInfoByID(pHeroIndexId);
            // The respawn time is level times 10 below level 40, or times 15 from level 40 up,
            // reduced by HeroRessurrection percent. Example: level 30 with 20 percent gives 30 *
            // 10 * 0.8 = 240; level 40 with 20 percent gives 40 * 15 * 0.8 = 480. A value of 100
            // percent gives 0.
            deadHeroEntity.DeathEndTime = deadHeroEntity.Lvl * (deadHeroEntity.Lvl < 40 ? 10 : 15) * (1.0f - playerHeroDataContainer.Data.HeroRessurrection / 100.0f);
            // Adding the current timestamp in seconds turns the duration into an absolute end
            // time.
            deadHeroEntity.DeathEndTime += Time.GetCurrentTimeStampSec();
            playerHeroDataContainer.NotifyChange();
            // A hero whose site id is not a registered hero base, for example when the hero has
            // no base (site id 0), has no building to update.
            PlayerHeroBaseBuildingEntity buildingEntity;
            if (heroBaseDictionary.TryGetValue(deadHeroEntity.HeroSiteID, out buildingEntity)) {
                buildingEntity.UpdateHeroStatus();
            }
        }
    }
}
