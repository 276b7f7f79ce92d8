/*
 * Spawns UI that follows buildings in the player's base, in response to building notifications. It
 * creates a menu on selection, build buttons over a ghost building, a resource collection
 * animation, countdown timers for construction, upgrade, deletion and hero revival, and meters on
 * some buildings. Each handler adds a child of this object from the matching prefab with
 * NGUITools.AddChild, configures the component, then calls SetToStageTarget with the current base
 * camera, the HUD camera and uiScale. The base camera comes from a shared data container and is
 * replaced whenever that container changes. OnDestroy removes every listener added in Awake.
 */
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingUIManager : TargetFollowingUIManagerBase
    {
        [SerializeField] private GameObject BuildingMenuPrefab;
        [SerializeField] private GameObject BuildButtonsPrefab;
        [SerializeField] private GameObject ResourcesCollectionAnimPrefab;
        [SerializeField] private GameObject TimerBarPrefab;
        [SerializeField] private GameObject MeterPrefab;

        /// <summary>
        /// Camera the base is seen through. Each spawned element receives it as the camera its
        /// target is projected with.
        /// </summary>
        private Camera mainbaseCamera;
        private DataContainer<Camera> cameraContainer;

        protected override void Awake()
        {
            base.Awake();

            cameraContainer = DataCenter.Instance.GetData<Camera>(PlayerBaseContextData.PLAYER_BASE_CAMERA);
            // Takes the current camera now. CameraChangeHandler keeps the field current
            // afterwards, so elements spawned later use the latest camera.
            mainbaseCamera = cameraContainer.Data;
            cameraContainer.OnDataChanged += CameraChangeHandler;

            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_SELECTED, BuildingSelectHandler);
            NotificationCenter.Instance.AddListener<WallRowManagerNotification.WallRowInfo>(WallRowManagerNotification.WALL_ROW_SELECTED, WallRowSelectHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.GhostBuildingInfo>(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, GhostBuildingInstantiatedHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.FactoryBuildingInfo>(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTED, ResourcesCollectedHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_CREATE_BUILDING, BuildConstructionHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_UPGRADE_BUILDING, BuildConstructionHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_DELETE_BUILDING, BuildDeleteHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_INIT, BuildInitHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_COMPLETED, BuildCompleteHandler);
            NotificationCenter.Instance.AddListener<int, int, Transform>(BuildingManagerNotification.HERO_KILLED, BuildingHeroKilledHandler);
        }

        private void CameraChangeHandler(Camera pCamera)
        {
            mainbaseCamera = pCamera;
        }

        private void BuildingSelectHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            TargetFollowingMenu tFMenu = NGUITools.AddChild(gameObject, BuildingMenuPrefab).GetComponent<TargetFollowingMenu>();

            tFMenu.BuildingSelected(pInfo);
            tFMenu.SetToStageTarget(pInfo.transform, mainbaseCamera, HUDCamera, uiScale, this);
        }

        private void WallRowSelectHandler(WallRowManagerNotification.WallRowInfo pInfo)
        {
        }

        private void GhostBuildingInstantiatedHandler(BuildingManagerNotification.GhostBuildingInfo pInfo)
        {
            TargetFollowingBuildButtons tFBuildButtons = NGUITools.AddChild(gameObject, BuildButtonsPrefab).GetComponent<TargetFollowingBuildButtons>();

            // Tells the buttons whether the ghost currently sits on a valid position.
            tFBuildButtons.PositionChangeHandler(pInfo.isValidPosition);
            tFBuildButtons.SetToStageTarget(pInfo.transform, mainbaseCamera, HUDCamera, uiScale, this);
        }

        private void ResourcesCollectedHandler(BuildingManagerNotification.FactoryBuildingInfo pInfo)
        {
            HudResourcesCollectionAnim hudResourcesCollectionAnim = NGUITools.AddChild(gameObject, ResourcesCollectionAnimPrefab).GetComponent<HudResourcesCollectionAnim>();

            // Besides being positioned, the animation is scaled directly with uiScale, and
            // StartAnim runs only after its target is set.
            hudResourcesCollectionAnim.SetData(pInfo.data.ID);
            hudResourcesCollectionAnim.SetScale(uiScale);
            hudResourcesCollectionAnim.SetToStageTarget(pInfo.transform, mainbaseCamera, HUDCamera, uiScale, this);
            hudResourcesCollectionAnim.StartAnim();
        }

        private void BuildConstructionHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            // A level offset of 1 takes the next level's upgrade time as the bar's total.
            // Selection moves stay enabled, so the timer shifts when this building's menu opens.
            MakeBuildingTimer(pInfo, 1, false);
        }

        private void BuildDeleteHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            // Deletion takes the current level's upgrade time as the total and ignores selection
            // moves.
            MakeBuildingTimer(pInfo, 0, true);
        }

        private void BuildInitHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            // At init, meters are made only for a level of 0 or more and one of the five data IDs
            // listed below.
            if (pInfo.level >= 0)
            {
                if (pInfo.data.ID == 3 || pInfo.data.ID == 4 || pInfo.data.ID == 5
                    || pInfo.data.ID == 6 || pInfo.data.ID == 7)
                {
                    MakeMeter(pInfo);
                }
            }
        }

        private void BuildCompleteHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            // On completion, a meter is made only when the reported level is exactly -1, for the
            // same five data IDs as BuildInitHandler.
            if (pInfo.level == -1)
            {
                if (pInfo.data.ID == 3 || pInfo.data.ID == 4 || pInfo.data.ID == 5
                    || pInfo.data.ID == 6 || pInfo.data.ID == 7)
                {
                    MakeMeter(pInfo);
                }
            }
        }

        private void MakeBuildingTimer(BuildingManagerNotification.BuildingInfo pInfo, int pLevelOffset = 0, bool pIgnoreSelectionReposition = true)
        {
            TargetFollowingTimer tFTimer = NGUITools.AddChild(gameObject, TimerBarPrefab).GetComponent<TargetFollowingTimer>();
            // For example, upgrading a level 2 building reads level 3's UpgradeTime as totalTime,
            // while remainingUpgradeTime starts the countdown. Deleting the same building reads
            // level 2's.
            GeneralBuildingLevelData dataAtNextLevel = GameData.Instance.BuildingData.GetBuildingLevelData(pInfo.data.ID, pInfo.level + pLevelOffset);
            tFTimer.SetData(pInfo.indexId, pInfo.remainingUpgradeTime, dataAtNextLevel.UpgradeTime);
            tFTimer.SetToStageTarget(pInfo.transform, mainbaseCamera, HUDCamera, uiScale, this);

            // Called after SetToStageTarget because it only affects later select and deselect
            // notifications.
            if (pIgnoreSelectionReposition)
            {
                tFTimer.IgnoreSelectionMove();
            }
        }

        private void BuildingHeroKilledHandler(int pIndexId, int pRemainingTime, Transform pTransform)
        {
            TargetFollowingTimer tFTimer = NGUITools.AddChild(gameObject, TimerBarPrefab).GetComponent<TargetFollowingTimer>();

            tFTimer.SetData(pIndexId, pRemainingTime, pRemainingTime);       //set total_time equal to remainingTime. Hero timer has no steps 
            // Runs after SetData and before SetToStageTarget, so the revive icon and lower offset
            // replace the building defaults before the offsets are copied.
            tFTimer.setHeroRespawn();
            tFTimer.SetToStageTarget(pTransform, mainbaseCamera, HUDCamera, uiScale, this);
        }

        private void MakeMeter(BuildingManagerNotification.BuildingInfo pInfo)
        {
            TargetFollowingMeter tFMeter = NGUITools.AddChild(gameObject, MeterPrefab).GetComponent<TargetFollowingMeter>();

            // The meter gets its index id, data ID and level before being attached to the building
            // transform.
            tFMeter.SetToBuilding(pInfo.indexId, pInfo.data.ID, pInfo.level);
            tFMeter.SetToStageTarget(pInfo.transform, mainbaseCamera, HUDCamera, uiScale, this);
        }
        protected override void OnDestroy()
        {
            // Unsubscribes the camera handler and all ten notification listeners added in Awake,
            // before the base cleanup.
            cameraContainer.OnDataChanged -= CameraChangeHandler;

            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_SELECTED, BuildingSelectHandler);
            NotificationCenter.Instance.RemoveListener<WallRowManagerNotification.WallRowInfo>(WallRowManagerNotification.WALL_ROW_SELECTED, WallRowSelectHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.GhostBuildingInfo>(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, GhostBuildingInstantiatedHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.FactoryBuildingInfo>(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTED, ResourcesCollectedHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_CREATE_BUILDING, BuildConstructionHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_UPGRADE_BUILDING, BuildConstructionHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_DELETE_BUILDING, BuildDeleteHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_INIT, BuildInitHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_COMPLETED, BuildCompleteHandler);
            NotificationCenter.Instance.RemoveListener<int, int, Transform>(BuildingManagerNotification.HERO_KILLED, BuildingHeroKilledHandler);

            base.OnDestroy();
        }
    }
}
