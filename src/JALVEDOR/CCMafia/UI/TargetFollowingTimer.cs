/*
 * Shows a countdown bar and time label above a building, or above a hero waiting to revive, and
 * destroys itself when the time runs out or its building finishes. SetData starts the countdown
 * from the real time since startup, and OnUpdate recomputes it every frame through SetProgress.
 * setHeroRespawn switches the icon and height, and watches hero data so the timer goes away once
 * that hero's death end time has passed. Select and deselect notifications for the same building
 * shift the bar by the menu offset unless IgnoreSelectionMove was called. Remove unsubscribes
 * everything and destroys the GameObject.
 */
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingTimer : TargetFollowingUI
    {
        private const string LEVEL_UP_ICON = "button_menu_levelup";
        private const string REVIVE_ICON = "button_menu_revive";
        /// <summary>
        /// Screen-space heights: a building timer sits at 80 and a revive timer at 80 - 60 = 20.
        /// While the building is selected, either one moves by -375, to -295 or -355.
        /// </summary>
        private const int NORMAL_Y_OFFSET = 80;
        private const int REVIVE_Y_OFFSET_ADD = -60;
        private const int MENU_Y_OFFSET_ADD = -375;

        [SerializeField] private UIProgressBar ProgressBar;
        [SerializeField] private UILabel TimeLabel;
        [SerializeField] private UISprite Icon;

        private int time;
        /// <summary>
        /// Matched against the indexId in notification info. For revive timers it holds the id
        /// given to SetData, which HeroDataChangeHanlder looks up as a hero base id.
        /// </summary>
        private int buildingIndex = -1;
        private float startTime;
        private int totalTime = 1;
        private int baseHeightOffset = 0;
        private bool isIgnoringSelectReposition = false;

        private DataContainer<PlayerHeroData> playerHeroDataContainer;

        private void Awake()
        {
            // Set before the manager calls SetToStageTarget, which copies the offset fields into
            // followingData.
            SpaceOffsetY = 1;
            NotificationCenter.Instance.AddListener(GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME, GameReloadHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_CANCELLED, BuildFinishHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_COMPLETED, BuildFinishHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_DELETED, BuildFinishHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_DESELECTED,BuildingDeselectHandler);
            NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_SELECTED, BuildingSelectHandler);
        }

        private void BuildingSelectHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            if (pInfo.indexId == buildingIndex && !isIgnoringSelectReposition)
            {
                ScreenOffsetY = baseHeightOffset + MENU_Y_OFFSET_ADD;

                // Changing ScreenOffsetY alone does not move anything. The new offsets must be
                // copied into followingData and pushed to the manager for the bar to move now.
                followingData.SetOffsets(SpaceOffsetX, SpaceOffsetY, SpaceOffsetZ, ScreenOffsetX, ScreenOffsetY);
                manager.UpdateSingleItem(followingData);
            }
        }

        private void BuildingDeselectHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            if (pInfo.indexId == buildingIndex && !isIgnoringSelectReposition)
            {
                ScreenOffsetY = baseHeightOffset;
                followingData.SetOffsets(SpaceOffsetX, SpaceOffsetY, SpaceOffsetZ, ScreenOffsetX, ScreenOffsetY);
                manager.UpdateSingleItem(followingData);
            }
        }

        private void GameReloadHandler()
        {
            Remove();
        }

        protected override void OnUpdate()
        {
            SetProgress();
        }

        public void SetData(int pID, int pTime, int pTotalTime)
        {
            buildingIndex = pID;
            time = pTime;
            // Measured with realtimeSinceStartup, so the countdown is not affected by
            // Time.timeScale.
            startTime = Time.realtimeSinceStartup;
            totalTime = pTotalTime;

            SetProgress();

            Icon.spriteName = LEVEL_UP_ICON;
            baseHeightOffset = NORMAL_Y_OFFSET;
            // The manager calls SetData, and setHeroRespawn for heroes, before SetToStageTarget,
            // so this offset is the one copied into followingData.
            ScreenOffsetY = baseHeightOffset;
        }

        public void setHeroRespawn()
        {
            playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.HERO_INFO_LIST);
            // This subscription is dropped in Remove, which null-checks the container because
            // building timers never set it.
            playerHeroDataContainer.OnDataChanged += HeroDataChangeHanlder;

            Icon.spriteName = REVIVE_ICON;
            baseHeightOffset = NORMAL_Y_OFFSET + REVIVE_Y_OFFSET_ADD;
            ScreenOffsetY = baseHeightOffset;
        }

        public void IgnoreSelectionMove()
        {
            isIgnoringSelectReposition = true;
        }

        private void HeroDataChangeHanlder(PlayerHeroData pData)
        {
            HeroEntity heroInfoByID = pData.GetHeroInfoByHeroBaseId(buildingIndex);

            // A missing hero, or a death end time at or before the current timestamp, ends the
            // revive countdown.
            if (heroInfoByID == null || heroInfoByID.DeathEndTime <= Time.GetCurrentTimeStampSec())
            {
                Remove();
            }
        }

        private void SetProgress()
        {
            // Cast truncates toward zero. With time 30, startTime 100.0 and now 112.4, the value
            // is 17.6, shown as 17. At -0.6 it is still 0 and shown, so removal comes once the
            // value reaches -1.
            int remainingTime = (int)(time + startTime - Time.realtimeSinceStartup);

            if (remainingTime >= 0)
            {
                TimeLabel.text = UIUtil.GetTimeString(remainingTime);
                // Fraction remaining, so the bar empties over time: 17 of 60 seconds gives about
                // 0.28.
                ProgressBar.value = (float)remainingTime / totalTime;
                ProgressBar.ForceUpdate();
            }
            else
            {
                Remove();
            }
        }

        private void BuildFinishHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            if (pInfo.indexId == buildingIndex)
            {
                Remove();
            }
        }

        private void Remove()
        {
            // All listeners from Awake, and the hero data subscription, are dropped before
            // destroying, so no handler fires on a destroyed timer.
            NotificationCenter.Instance.RemoveListener(GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME, GameReloadHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_CANCELLED, BuildFinishHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_COMPLETED, BuildFinishHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_DELETED, BuildFinishHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_DESELECTED, BuildingDeselectHandler);
            NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.BUILDING_SELECTED, BuildingSelectHandler);

            if (playerHeroDataContainer != null)
            {
                playerHeroDataContainer.OnDataChanged -= HeroDataChangeHanlder;
            }

            GameObject.Destroy(gameObject);
        }

        protected override void OnDestroy()
        {
            Remove();
            base.OnDestroy();
        }
    }
}
