/*
 * Draws a fill meter with an icon over a resource building or a barrack, showing how full its
 * storage or troop space is. SetToBuilding records the building, loads the capacity for its level
 * through UpdateMax, and subscribes to the matching shared data container. Each container change
 * sets currentAmount and redraws the bar as currentAmount divided by maxAmount. Select and
 * deselect notifications for the same building show and hide the meter, a completed build raises
 * the level and capacity, and a model change retargets the followed transform. OnDestroy removes
 * the subscriptions made in Awake and SetToBuilding.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.DC;

///@cond DOXYGEN_SHOW_INTERNAL
namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingMeter : TargetFollowingUI
    {   
        // Button Icons
        private const string COLLECT_MONEY_ICON = "button_menu_cash";
        private const string COLLECT_BOOZE_ICON = "button_menu_booze";
        private const string HIRE_ICON = "button_menu_hire";

        [SerializeField]
        private UIProgressBar AmountBar;
        [SerializeField]
        private UISprite Icon;
        [SerializeField]
        private UISprite BarSprite;

        /// <summary>
        /// Starts at 1 so UpdateBar has a non-zero divisor before UpdateMax runs; building types
        /// that UpdateMax does not handle keep this value.
        /// </summary>
        [SerializeField]
        private float maxAmount = 1f;

        private int uniqueID;
        private int typeID;
        [SerializeField]
        private int level;

        /// <summary>
        /// Stored amount for resource buildings, or summed troop space for a barrack.
        /// </summary>
        [SerializeField]
        private float currentAmount;

        /// <summary>
        /// Only the container matching the building type gets assigned; the other stays null, which
        /// OnDestroy checks before unsubscribing.
        /// </summary>
        private DataContainer<ArmyCampSharedData> campDataContainer;
        private DataContainer<ResourcesBuildingSharedData> resourceBuildingDataContainer;

        public TargetFollowingMeter()
        {
        }
        
        void Awake()
        {
            // Offsets the base class uses to place the meter above its target. The meter starts
            // hidden, so it appears only once its building is selected.
            SpaceOffsetY    = 1;
            ScreenOffsetY   = 40;

            Show(false);

            // Listeners are registered before the building is known; each handler compares against
            // uniqueID, so notifications for other buildings are ignored.
            NotificationCenter.Instance.AddListener<int, Transform>(BuildingManagerNotification.BUILDING_MODEL_CHANGED,   ModelChangeHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_COMPLETED, BuildCompleteHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_SELECTED, BuildingSelectHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_DESELECTED, BuildingDeselectHandler);
            NotificationCenter.Instance.AddListener(GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME, GameReloadHandler);
        }

        private void GameReloadHandler()
        {
            // A reload request destroys the meter; OnDestroy then removes its listeners.
            DestroyObject(gameObject);
        }

        public void SetToBuilding(int pUniqueServerID, int pBuildingType, int pLevel)
        {
            uniqueID   = pUniqueServerID;
            typeID = pBuildingType;
            // Negative levels are clamped to 0 because level indexes the level tables in
            // UpdateMax.
            level  = Mathf.Max (0, pLevel);

            // Capacity is loaded before subscribing, so the first data push below divides by the
            // real maximum.
            UpdateMax();

            switch(typeID)
            {
                case (int)BuildingDataBag.BuildingType.GoldMine:
                case (int)BuildingDataBag.BuildingType.ManaMine:
                case (int)BuildingDataBag.BuildingType.GoldVault:
                case (int)BuildingDataBag.BuildingType.ManaVault:
                    // All four resource building types share one container fetched by a fixed
                    // name. The handler is called once right away, so the bar shows the stored
                    // amount without waiting for a change.
                    resourceBuildingDataContainer = DataCenter.Instance.GetData<SharedData.ResourcesBuildingSharedData>("JALVEDOR.SharedData.ResourcesBuildingSharedData.Data");
                    resourceBuildingDataContainer.OnDataChanged += ResourceBuildingDataChangeHandler;

                    ResourceBuildingDataChangeHandler(resourceBuildingDataContainer.Data);

                    // Gold mine and gold vault get the cash icon and a green bar; mana mine and
                    // mana vault get the booze icon and a blue bar.
                    Icon.spriteName = (typeID == (int)BuildingDataBag.BuildingType.GoldMine || typeID == (int)BuildingDataBag.BuildingType.GoldVault) ? COLLECT_MONEY_ICON : COLLECT_BOOZE_ICON;
                    BarSprite.color = (typeID == (int)BuildingDataBag.BuildingType.GoldMine || typeID == (int)BuildingDataBag.BuildingType.GoldVault) ? Color.green : Color.blue;
                    break;
                case (int)BuildingDataBag.BuildingType.Barrack:
                    // Barracks use a per-building container found from the unique ID, and get the
                    // hire icon and a red bar. Other building types subscribe to nothing.
                    campDataContainer = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(uniqueID));
                    campDataContainer.OnDataChanged += CampDataChangeHandler;

                    CampDataChangeHandler(campDataContainer.Data);

                    Icon.spriteName = HIRE_ICON;
                    BarSprite.color = Color.red;
                    break;
            }
        }

        private void Show(bool pIsShow)
        {
            // Position updates are switched together with visibility, so a hidden meter stops
            // tracking its target.
            isUpdatingPosition = pIsShow;
            NGUITools.SetActive(AmountBar.gameObject, pIsShow);
            NGUITools.SetActive(Icon.gameObject, pIsShow);
        }

        private void BuildingSelectHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			if(uniqueID == pInfo.indexId)
			{
				Show(true);
			}
        }

		private void BuildingDeselectHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			if(uniqueID == pInfo.indexId)
            {
                Show(false);
            }
        }

        private void ModelChangeHandler(int pUniqueID, Transform pSceneObjectTransform)
		{
			if(uniqueID == pUniqueID)
			{
				followingData.target = pSceneObjectTransform;
			}
        }

        private void CampDataChangeHandler(ArmyCampSharedData pCampData)
        {
            // Sums space over completed soldiers, e.g. 3 of a unit with space 2 plus 1 with space
            // 5 gives 11. The barrack's SoldiersTotalNumber is the maximum it is compared against.
            int space = 0;
            SoldierData data;
            foreach(ArmyCampSharedData.SoldierCompleted soldier in pCampData.GetCompletedSoldiers())
            {
                data = GameData.Instance.SoldierData.GetSoldierData(soldier.SoldierId);
                space += data.Space * soldier.Quantity;
            }
            currentAmount = space;

            UpdateBar();
        }

        private void ResourceBuildingDataChangeHandler(ResourcesBuildingSharedData pData)
        {
            // A building with no stored entry counts as empty rather than keeping its last amount.
            // For example, 250 stored against a capacity of 1000 fills the bar to 0.25.
            if(pData.HasBuildingStoredAmount(uniqueID))
            {
                currentAmount = pData.GetBuildingStoredAmount(uniqueID);
            }
            else
            {
                currentAmount = 0;
            }
            UpdateBar();
        }

        private void BuildCompleteHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            if(uniqueID == pInfo.indexId)
            {
                // Each completion raises the level by one, so the capacity is re-read from the
                // next entry of the level table.
                ++level;
                    UpdateMax();
            }
        }

        private void UpdateMax()
        {
            switch(typeID)
            {
                case (int)BuildingDataBag.BuildingType.GoldMine:
                    BuildingData<MineBuildingLevelData> data = GameData.Instance.BuildingData.GetGoldMineData();
                    // Each level table is indexed directly by level, so level must lie within that
                    // table's bounds.
                    maxAmount = data.Levels[level].StorageAmount;
                    break;
                case (int)BuildingDataBag.BuildingType.GoldVault:
                    BuildingData<StorageBuildingLevelData> data1 = GameData.Instance.BuildingData.GetGoldStorageData();
                    maxAmount = data1.Levels[level].StorageAmount;
                    break;
                case (int)BuildingDataBag.BuildingType.ManaMine:
                    BuildingData<MineBuildingLevelData> data2 = GameData.Instance.BuildingData.GetManalMineData();
                    maxAmount = data2.Levels[level].StorageAmount;
                    break;
                case (int)BuildingDataBag.BuildingType.ManaVault:
                    BuildingData<StorageBuildingLevelData> data3 = GameData.Instance.BuildingData.GetManaStorageData();
                    maxAmount = data3.Levels[level].StorageAmount;
                    break;
                case (int)BuildingDataBag.BuildingType.Barrack:
                    BuildingData<BarrackBuildingLevelData> soldierCampData = GameData.Instance.BuildingData.GetBarrackData();
                    maxAmount = soldierCampData.Levels[level].SoldiersTotalNumber;
                    break;
            }

            UpdateBar();
        }

        private void UpdateBar()
        {
            // No clamp is applied here, so an amount above the maximum passes a ratio above 1 to
            // the progress bar.
            AmountBar.value     =  currentAmount/maxAmount;
        }

        protected override void OnDestroy()
        {
            // Unsubscribes only the containers SetToBuilding assigned, then removes each listener
            // added in Awake before the base cleanup runs.
            if(campDataContainer != null)
            {
                campDataContainer.OnDataChanged -= CampDataChangeHandler;
            }

            if(resourceBuildingDataContainer != null)
            {
                resourceBuildingDataContainer.OnDataChanged -= ResourceBuildingDataChangeHandler;
            }

            NotificationCenter.Instance.RemoveListener<int, Transform>(BuildingManagerNotification.BUILDING_MODEL_CHANGED,   ModelChangeHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_COMPLETED, BuildCompleteHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_SELECTED, BuildingSelectHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_DESELECTED, BuildingDeselectHandler);
            NotificationCenter.Instance.RemoveListener(GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME, GameReloadHandler);
            base.OnDestroy();
        }
    }
}
///@endcond
