/*
 * Builds a radial menu of action buttons over a selected building and keeps it in step with
 * building events. BuildingSelected clears any old buttons, records the building and sets the
 * title. It then asks TargetFollowingMenuButtonFactory for the buttons allowed by the building's
 * level data, its type and its upgrade state, and lays them on an arc. Notifications about this
 * building rebuild the menu, while selecting any building, deselecting or deleting this one, wall
 * row events and a game reload close it. Dispose removes every listener and the hero data
 * subscription, then destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using static JALVEDOR.NC.Manager.BuildingManagerNotification;
using static JALVEDOR.NC.Manager.WallRowManagerNotification;

using JALVEDOR.Core;
using JALVEDOR.DC;

using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Tutorial;

namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingMenu : TargetFollowingUI
    {
        /// <summary>
        /// Distance of each button from the menu centre.
        /// </summary>
        const int BUTTON_RADIUS = 200;         //In Virtual Pixels
        /// <summary>
        /// Angle between neighbouring buttons along the arc.
        /// </summary>
        const int BUTTON_DEGREE_DIFFERENCE = 36;

        public UILabel MenuTitle;
        public GameObject CresentBacking;
        public GameObject MenuButtonPrefab; //TargetFollowingMenuButton

        private List<TargetFollowingMenuButton> buttonList = new List<TargetFollowingMenuButton>(); 
        private JALVEDOR.CCMafia.Data.BaseBuildingData buildingData;
        private int buildingLevel;
        /// <summary>
        /// A value of -1 means no building. Incoming notifications are compared against this id to
        /// tell whether they concern this menu.
        /// </summary>
        private int uniqueServerID = -1;
        private BuildingInfo buildingInfo;
        /// <summary>
        /// Kept while a HeroBase menu is built, so its change subscription can be removed later.
        /// </summary>
        private DataContainer<PlayerHeroData> playerHeroDataContainer;

        private void Awake()
        {
            SpaceOffsetY = 1.0f;

            // Upgrade, create, completion, cancellation and delete events all rebuild the menu
            // when they carry this building's id.
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_CREATE_BUILDING", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_CANCELLED", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_DELETE_BUILDING", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));

            // Selecting any building closes the menu; deselecting or deleting only closes it when
            // the id matches.
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", new NotifyDelegate<BuildingInfo>(BuildingSelectHandler));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", new NotifyDelegate<BuildingInfo>(BuildingDeselectHandler));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DELETED", new NotifyDelegate<BuildingInfo>(BuildingDeselectHandler));

            JALVEDOR.NC.NotificationCenter.Instance.AddListener<WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_UPGRADED", new NotifyDelegate<WallRowInfo>(WallRowSelectHandler));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", new NotifyDelegate<WallRowInfo>(WallRowDeselectHandler));

            JALVEDOR.NC.NotificationCenter.Instance.AddListener<int, Transform>("JALVEDOR.NC.Manager.Building.BUILDING_MODEL_CHANGED", new NotifyDelegate<int, Transform>(ModelChangeHandler));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", new NotifyDelegate(GameReloadHandler));    
        }

        /// <summary>
        /// The order of the checks below sets the order of buttons along the arc, from left to
        /// right.
        /// </summary>
        public void BuildingSelected(BuildingInfo pInfo)
        {
            Clear();

            buildingInfo = pInfo;
            uniqueServerID = pInfo.indexId;
            buildingData = pInfo.data;
            // A negative level is clamped to 0 for the data lookups, but the raw pInfo.level is
            // checked again further down.
            buildingLevel = Mathf.Max(0, pInfo.level);

            // Only buildings with more than one level show the level in the title.
            if (JALVEDOR.CCMafia.Data.GameData.Instance.BuildingData.GetBuildingLevelCount(buildingData.ID) > 1)
            {
                setTitle(JALVEDOR.CCMafia.Data.GameData.Instance.Textdata.GetTextEntry(buildingData.NameId).Text, buildingLevel);
            }
            else
            {
                setTitle(JALVEDOR.CCMafia.Data.GameData.Instance.Textdata.GetTextEntry(buildingData.NameId).Text);
            }

            // Each code in ButtonType enables buttons here: 1 info, 2 level up, 9 cancel and
            // finish now, 3 the Arena, Barrack or RelicHall actions, 4 collect, 5 swap, 6 train, 7
            // sell and 8 remove.
            int[] buttonTypes = JALVEDOR.CCMafia.Data.GameData.Instance.BuildingData.GetBuildingLevelData(buildingData.ID, buildingLevel).ButtonType;

            TargetFollowingMenuButtonFactory factory = new TargetFollowingMenuButtonFactory(buildingInfo.indexId, buildingInfo.data.ID, buildingLevel, MenuButtonPrefab, gameObject);
            TargetFollowingMenuButton tempButton;

            if (Contains(buttonTypes, 1))
            {
                tempButton = factory.CreateInfoButton();
                buttonList.Add(tempButton);
            }

            // Walls get a full-row button whatever their button codes.
            if (buildingData.ID == (int)BuildingDataBag.BuildingType.Wall)
            {
                tempButton = factory.CreateFullRowButton();
                buttonList.Add(tempButton);
            }

            // Level up, swap and remove appear only when no upgrade time remains; cancel and
            // finish now appear only while some does.
            if (Contains(buttonTypes, 2) && pInfo.remainingUpgradeTime <= 0)
            {
                tempButton = factory.CreateLevelUpButton();
                buttonList.Add(tempButton);
            }

            if (pInfo.remainingUpgradeTime > 0 && Contains(buttonTypes, 9))
            {
                tempButton = factory.CreateCancelButton();
                buttonList.Add(tempButton);

                // The finish-now button is built with the remaining upgrade time.
                tempButton = factory.CreateFinishNowButton(pInfo.remainingUpgradeTime);
                buttonList.Add(tempButton);
            }

            // With a negative level the menu stops after the info, full-row, level-up and upgrade
            // buttons, and CresentBacking is not updated on this path.
            if (pInfo.level < 0)
            {
                SetButtonPositions(buttonList);
                return;
            }

            if (Contains(buttonTypes, 3))
            {
                if (buildingData.ID == (int)BuildingDataBag.BuildingType.Arena)
                {
                    tempButton = factory.CreateFightClubDefenseButton();
                    buttonList.Add(tempButton);
                    tempButton = factory.CreateEnterFightClubButton();
                    buttonList.Add(tempButton);
                }

                if (buildingData.ID == (int)BuildingDataBag.BuildingType.Barrack)
                {
                    tempButton = factory.CreateHireButton();
                    buttonList.Add(tempButton);

                    if (TutorialUICollector.Instance != null) // do not check listener, it is not workable
                    {                           
                        // Points the hire button's tutorial marker at HIRE until that step is
                        // complete, then at HIRE2, passing 2 in both cases.
                        TutorialStepItem tutorialStepItem = tempButton.GetComponentInChildren<TutorialStepItem>();
                        if (!TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.HIRE))
                        {
                            tutorialStepItem.SetGuideStep(TutorialManager.GameTutorial.HIRE, 2);
                        }
                        else
                        {
                            tutorialStepItem.SetGuideStep(TutorialManager.GameTutorial.HIRE2, 2);
                        }
                    }
                }

                if (buildingData.ID == (int)BuildingDataBag.BuildingType.RelicHall)
                {
                    tempButton = factory.CreateMagicButton();
                    buttonList.Add(tempButton);
                }
            }

            if (Contains(buttonTypes, 4))
            {
                // GoldMine collects money; any other building with code 4 collects booze.
                if (buildingData.ID == (int)BuildingDataBag.BuildingType.GoldMine)
                {
                    tempButton = factory.CreateCollectButton((int)CollectionManager.CollectionType.MONEY);
                }
                else
                {
                    tempButton = factory.CreateCollectButton((int)CollectionManager.CollectionType.BOOZE);
                }

                buttonList.Add(tempButton);
            }

            if (Contains(buttonTypes, 5) && pInfo.remainingUpgradeTime <= 0)
            {
                tempButton = factory.CreateSwapButton();
                buttonList.Add(tempButton);
            }

            if (Contains(buttonTypes, 6))
            {
                tempButton = factory.CreateTrainButton();
                buttonList.Add(tempButton);
            }

            if (Contains(buttonTypes, 7))
            {
                tempButton = factory.CreateSellButton();
                buttonList.Add(tempButton);
            }

            if (Contains(buttonTypes, 8) && pInfo.remainingUpgradeTime <= 0)
            {
                tempButton = factory.CreateRemoveButton();
                buttonList.Add(tempButton);
            }

            // HeroAltar and HeroBase buttons ignore the button codes.
            if (buildingInfo.data.ID == (int)BuildingDataBag.BuildingType.HeroAltar)
            {
                tempButton = factory.CreateEnterAltarButton();
                buttonList.Add(tempButton);
            }

            // create revive button, init delegate connection
            if (buildingInfo.data.ID == (int)JALVEDOR.CCMafia.Data.BuildingDataBag.BuildingType.HeroBase)
            {
                // Drops a subscription left by an earlier build, so repeated rebuilds never add
                // the handler twice.
                if (playerHeroDataContainer != null)
                {
                    playerHeroDataContainer.OnDataChanged -= HeroRevivedChangeHandler;
                    playerHeroDataContainer = null;
                }

                tempButton = factory.CreateEnterHeroBaseButton();
                buttonList.Add(tempButton);

                playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
                // The hero is looked up by this building's id.
                HeroEntity _heroDetail = playerHeroDataContainer.Data.GetHeroInfoByHeroBaseId(uniqueServerID);

                // A revive button appears only while the hero's death end time is still ahead.
                // Only in that case does the menu listen for hero data changes, and each change
                // rebuilds the menu and checks this condition again.
                if (_heroDetail != null &&
                    _heroDetail.DeathEndTime > Time.GetCurrentTimeStampSec())
                {
                    tempButton = factory.CreateReviveButton(_heroDetail.ServerIndexId);
                    buttonList.Add(tempButton);

                    //add delegate connection for data change
                    playerHeroDataContainer.OnDataChanged += HeroRevivedChangeHandler;
                }
            }

            // The backing shows only when at least one button exists.
            NGUITools.SetActive(CresentBacking, buttonList.Count > 0);
            SetButtonPositions(buttonList);
        }

        private void SetButtonPositions(List<TargetFollowingMenuButton> pList)
        {
            // The arc is centred on straight down. For example, with 3 buttons the angles are -36,
            // 0 and 36, which give positions (-117.6, -161.8), (0, -200) and (117.6, -161.8).
            float offsetAngle = -1 * BUTTON_DEGREE_DIFFERENCE * ((pList.Count - 1) / 2.0f);
            float cos, sin;
            for (int index = 0; index < pList.Count; index++)
            {
                // x comes from the sine and y from the negative cosine, so angle 0 sits directly
                // below the centre. An empty list places nothing.
                cos = Mathf.Sin(offsetAngle * Mathf.Deg2Rad) * BUTTON_RADIUS;
                sin = Mathf.Cos(offsetAngle * Mathf.Deg2Rad) * -1 * BUTTON_RADIUS;
                pList[index].transform.localPosition = new Vector3(cos, sin, 0);

                offsetAngle += BUTTON_DEGREE_DIFFERENCE;
            }
        }

        /// <summary>
        /// Linear scan for a single code.
        /// </summary>
        private bool Contains(int[] buttonTypes, int pType)
        {
            for (int index = 0; index < buttonTypes.Length; index++)
            {
                if (buttonTypes[index] == pType)
                {
                    return true;
                }
            }

            return false;
        }

        public void WallRowSelected(WallRowInfo pInfo)
        {
            //have no menu
        }

        private void BuildingUpdateSelectedHandler(BuildingInfo pInfo)
        {
            // Clear resets the id to -1, but BuildingSelected sets it again from pInfo, so later
            // notifications still match.
            if (pInfo.indexId == uniqueServerID)
            {
                BuildingSelected(pInfo); //selected again, because current selected state will be null
            }
        }

        private void BuildingDeselectHandler(BuildingInfo pInfo)
        {
            // Only this building's deselection or deletion closes the menu.
            if (pInfo.indexId == uniqueServerID)
            {
                Dispose();
            }
        }

        private void BuildingSelectHandler(BuildingInfo pInfo)
        {
            // Any selection closes this menu, including reselecting the same building.
            Dispose();
        }

        /// <summary>
        /// Any wall row upgrade closes the menu, whichever row it is.
        /// </summary>
        private void WallRowSelectHandler(WallRowInfo pInfo)
        {
            Dispose();
        }

        private void WallRowDeselectHandler(WallRowInfo pInfo)
        {
            Dispose();
        }        

        private void GameReloadHandler()
        {
            Dispose();
        }

        private void ModelChangeHandler(int pUniqueID, Transform pSceneObjectTransform)
        {
            if (uniqueServerID == pUniqueID)
            {
                // Retargets the follower so the menu stays over the building after its model is
                // replaced.
                followingData.target = pSceneObjectTransform;
            }
        }

        private void HeroRevivedChangeHandler(PlayerHeroData pData)
        { 
            // Rebuilds from the stored info. Its id matches uniqueServerID, so the rebuild always
            // runs.
            BuildingUpdateSelectedHandler(buildingInfo);
        }

        private void setTitle(string pName, int pLevel)
        {
            // The displayed level is one higher than the stored level, so stored level 2 shows 3.
            // The NGUI colour tag tints the level part, and [-] ends it.
            MenuTitle.text = TextHelper.GetFormatedText(61, pName + "\n[EE6E00]" , pLevel + 1) + "[-]";
        }

        private void setTitle(string pName)
        {
            MenuTitle.text = pName;
        }

        private void Clear()
        {
            for (int index = 0; index < buttonList.Count; index++)
            {
                GameObject.Destroy(buttonList[index].gameObject);
            }

            buttonList.Clear();
            // Reset here, then set again by BuildingSelected.
            uniqueServerID = -1;
        }

        private void Dispose()
        {
            // Unsubscribing happens here; OnDestroy also calls this so destroying the object any
            // other way releases these listeners too.
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_CREATE_BUILDING", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_CANCELLED", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_DELETE_BUILDING", new NotifyDelegate<BuildingInfo>(BuildingUpdateSelectedHandler));
            
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", new NotifyDelegate<BuildingInfo>(BuildingSelectHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", new NotifyDelegate<BuildingInfo>(BuildingDeselectHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DELETED", new NotifyDelegate<BuildingInfo>(BuildingDeselectHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_UPGRADED", new NotifyDelegate<WallRowInfo>(WallRowSelectHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", new NotifyDelegate<WallRowInfo>(WallRowDeselectHandler));

            if (playerHeroDataContainer != null)
            {
                // Unhooked even when no revive button was shown; removing a handler that was never
                // added does nothing.
                playerHeroDataContainer.OnDataChanged -= HeroRevivedChangeHandler;
            }

            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<int, Transform>("JALVEDOR.NC.Manager.Building.BUILDING_MODEL_CHANGED", new NotifyDelegate<int, Transform>(ModelChangeHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", new NotifyDelegate(GameReloadHandler));

            // Destroys this menu only after every listener has been removed.
            GameObject.Destroy(gameObject);
        }

        protected override void OnDestroy()
        {
            // Listeners are released before the base class runs its own cleanup.
            Dispose();
            base.OnDestroy();
        }
    }
}
