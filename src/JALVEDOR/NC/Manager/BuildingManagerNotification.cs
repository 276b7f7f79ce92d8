using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.UI;
using UnityEngine;

namespace JALVEDOR.NC.Manager {
    /// <summary>
    /// Message keys and parameter structs for building actions.
    /// </summary>
    [NotificationKeyContainerAttribute]
    public static class BuildingManagerNotification { //All notification objects are included here even if they're not handled by BuildingManager because it's so central to almost all Game actions
        #region Contants

        /// <summary>
        /// Each key repeats this prefix in full as a literal.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Manager.Building.";

        /**
  * response from 
  * @param0 void
  */
        public const string STARTUP_BUILDINGS_LOADED = "JALVEDOR.NC.Manager.Building.STARTUP_BUILDINGS_LOADED";

        /**
  * response from 
  * @param0 void
  */
        public const string PLAYER_BASE_FULLY_LOADED = "JALVEDOR.NC.Manager.Building.PLAYER_BASE_FULLY_LOADED";

        /// <summary>
        /// Sent once the army camps of the player base have loaded.
        /// </summary>
        public const string PLAYER_BASE_ARMY_CAMPS_LOADED = "JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED";

        //Ghost Building

        /**
  * response from FactionMenuState, LibraryMenuState, TrainingCenterMenuState, BuildingManager or WorldMapManager
  *
  * @param0 BuildingInfo
  * @param1 bool
  **/
        public const string DO_CREATE_GHOST_BUILDING = "JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING";

        /**
  * response from FactionMenuState, LibraryMenuState, TrainingCenterMenuState, WarehouseMenuState, ArmyMenuState, BuildingManager or WorldMapManager
  *
  * @param0 BuildingInfo
  * @param1 TopLeftCoords
  * @param2 bool
  **/
        public const string DO_CREATE_GHOST_BUILDING_WITH_POSITION = "JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING_WITH_POSITION";

        //Building

        /**
  * response from UI Purchase Button
  *
  * @param0 TransactionInfo
  **/
        public const string DO_UPGRADE_BUILDING = "JALVEDOR.NC.Manager.Building.DO_UPGRADE_BUILDING";

        /**
  * response from UpgradeBuildingSection(UI)
  *
  * @param0 TransactionInfo
  **/
        public const string DO_CANCEL_BUILDING = "JALVEDOR.NC.Manager.Building.DO_CANCEL_BUILDING";

        /**
  * response from UpgradeBuildingSection(UI)
  *
  * @param0 BuildingInfo
  * @param1 bool
  **/
        public const string DO_SPEED_BUILDING = "JALVEDOR.NC.Manager.Building.DO_SPEED_BUILDING";

        /**
  * response from UpgradeBuildingSection(UI)
  *
  * @param0 BuildingInfo
  * @param1 bool
  **/
        public const string DO_SELL_BUILDING = "JALVEDOR.NC.Manager.Building.DO_SELL_BUILDING";

        /**
  * response from ???
  *
  * @param0 BuildingInfo
  **/
        public const string DO_DELETE_BUILDING = "JALVEDOR.NC.Manager.Building.DO_DELETE_BUILDING";
        
        //Ghost Building
        
        /**
  * response from BuildingDetailView(UI) and DeltaSectionIntegrationListener
  *
  * @param0 BuildingInfo
  * @param1 bool
  **/
        public const string DO_CONFIRM_GHOST_BUILDING = "JALVEDOR.NC.Manager.Building.DO_CONFIRM_GHOST_BUILDING";

        /**
  * response from CreateBuildingDetailSection(UI) and DeltaSectionIntegrationListener
  *
  * @param0 BuildingInfo
  **/
        public const string DO_CANCEL_GHOST_BUILDING = "JALVEDOR.NC.Manager.Building.DO_CANCEL_GHOST_BUILDING";

        /**
  * response from
  *
  * @param1 BuildingInfo
  */
        public const string DO_ADD_WORKER = "JALVEDOR.NC.Manager.Building.DO_ADD_WORKER";

        /// <summary>
        /// The next three keys are used for showing defend areas, swapping towers and deselecting.
        /// </summary>
        public const string SHOW_DEFEND_AREA = "JALVEDOR.NC.Manager.Building.SHOW_DEFEND_AREA";

        public const string DO_TOWER_SWAP = "JALVEDOR.NC.Manager.Building.DO_TOWER_SWAP";

        public const string DO_DESELECT = "JALVEDOR.NC.Manager.Building.DO_DESELECT";

        /**
  * response between Building and BuildingManger
  *
  * @param0 BuildingInfo
  **/
        public const string BUILDING_SELECTED = "JALVEDOR.NC.Manager.Building.BUILDING_SELECTED";

        /**
  * response between Building and BuildingManger
  *
  * @param0 BuildingInfo
  **/
        public const string BUILDING_DESELECTED = "JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED";

        /**
  * response between Building and BuildingManger
  *
  * @param0 BuildingInfo
  **/
        public const string BUILDING_MOVED = "JALVEDOR.NC.Manager.Building.BUILDING_MOVED";

        /**
  * response between Building and BuildingManger
  *
  * @param0 BuildingInfo
  **/
        public const string BUILDING_COMPLETED = "JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED";

        /**
  * response between Building and BuildingManger
  *
  * @param0 BuildingInfo
  **/
        public const string BUILDING_CANCELLED = "JALVEDOR.NC.Manager.Building.BUILDING_CANCELLED";

        /**
  * response from BuildingManager(Manager) to HUDManager(Manger)
  *
  * @param0 BuildingInfo
  **/
        public const string BUILDING_DELETED = "JALVEDOR.NC.Manager.Building.BUILDING_DELETED";

        /**
  * response between Building and BuildingManger
  *
  * @param0 BuildingInfo
  **/
        public const string BUILDING_INIT = "JALVEDOR.NC.Manager.Building.BUILDING_INIT";

        /**
  * response between BuildingManger and HUDManger
  *
  * @param0 BuildingInfo
  **/
        public const string BUILDING_MODEL_CHANGED = "JALVEDOR.NC.Manager.Building.BUILDING_MODEL_CHANGED";

        /**
  * request from BuildingManager(Manager) to BuildingDetailSection(UI)
  *
  * @param0 GhostBuildingNotyficationParams
  **/
        public const string REQUEST_CREATE_BUILDING = "JALVEDOR.NC.Manager.Building.REQUEST_CREATE_BUILDING";

        /**
  * request from BuildingManager(Manager) to UpgradeBuildingSection(UI)
  *
  * @param0 BuildInfo 
  **/
        public const string REQUEST_UPGRADE_BUILDING = "JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING";

        /**
  * request from BuildingManager(Manager) to UpgradeBuildingSection(UI)
  *
  * @param0 BuildInfo 
  **/
        public const string REQUEST_DELETE_BUILDING = "JALVEDOR.NC.Manager.Building.REQUEST_DELETE_BUILDING";

        /**
  * response from HeroController
  *
  * @param0 Command
  * @param1 BuildingInfo
  **/
        public const string HERO_KILLED = "JALVEDOR.NC.Manager.Building.HERO_KILLED";

        /**
  * response from DefaultGhostBuilding
  *
  * @param1 GhostBuildingInfo
  **/
        public const string GHOST_BUILDING_VALID_POSITION_UPDATE = "JALVEDOR.NC.Manager.Building.GHOST_BUILDING_VALID_POSITION_UPDATE";

        /**
  * response from BuildingManager upon instantiating a ghost building.
  *
  * @param1 GhostBuildingInfo
  **/
        public const string GHOST_BUILDING_INSTANTIATED = "JALVEDOR.NC.Manager.Building.GHOST_BUILDING_INSTANTIATED";

        //Factory
        /**
  * from Factory Logic
  *
  * @param0 BuildingInfo
  **/
        public const string FACTORY_READY_TO_COLLECT = "JALVEDOR.NC.Manager.Building.FACTORY_READY_TO_COLLECT";

        /**
  * from Factory Logic
  *
  * @param0 BuildingInfo
  **/
        public const string FACTORY_RESOURCES_COLLECTED = "JALVEDOR.NC.Manager.Building.FACTORY_RESOURCES_COLLECTED";

        /**
  * from Factory Logic
  *
  * @param0 BuildingInfo
  **/
        public const string FACTORY_RESOURCES_COLLECTION_REQUEST = "JALVEDOR.NC.Manager.Building.FACTORY_RESOURCES_COLLECTION_REQUEST";
        /// <summary>
        /// Refreshes the data of the factories that are ready to collect.
        /// </summary>
        public const string REFRESH_DATA_FACTORIES_READY_TO_COLLECT = "JALVEDOR.NC.Manager.Building.REFRESH_DATA_FACTORIES_READY_TO_COLLECT";

        public const string DO_CREATE_BUILDING = "JALVEDOR.NC.Manager.Building.DO_CREATE_BUILDING";
        #endregion

        #region Notification Param Classes

        /// <summary>
        /// Parameters that identify a placed building and its state.
        /// </summary>
        public struct BuildingInfo {
            public int indexId;
            public BaseBuildingData data;
            public int level;
            public int remainingUpgradeTime;
            public Transform transform;
            public Point2D topLeftCoords;
        }

        /// <summary>
        /// Parameters for a factory, including the camera used to show it.
        /// </summary>
        public struct FactoryBuildingInfo {
            public int indexId;
            public BaseBuildingData data;
            public int level;
            public Transform transform;
            public Camera gameCamera;
        }

        /// <summary>
        /// Parameters for a ghost building: its transform and whether its spot is valid.
        /// </summary>
        public struct GhostBuildingInfo {
            public Transform transform;
            public bool isValidPosition;
        }

        /// <summary>
        /// Parameters for swapping a tower to another type, optionally paid with gems.
        /// </summary>
        public struct TowerSwapInfo {
            public int BuildingInstanceId;
            public TowerTypeSwapSection.TowerType DesiredTowerType;
            public bool UseGems;
        }

        /// <summary>
        /// Parameters for a paid building action, optionally paid with gems.
        /// </summary>
        public struct TransactionInfo {
            public int buildingId;
            public bool useGems;
        }
        #endregion

    }
}
