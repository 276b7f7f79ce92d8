/*
 * Runs the mission editor's UI. Popups list building types, groups and missions, and buttons send
 * create, delete and wall-row commands as notifications. Building and wall-row notifications
 * update the info label and which buttons are shown. Group and mission choices are read back by
 * parsing the id out of the popup text and passed to MissionEditor.Instance. Creation controls
 * stay hidden until a mission is loaded, and the listeners added in Awake are removed in
 * OnDestroy.
 */
using System;
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Tools.MissionEditor
{
    public class MissionEditorMenu : MonoBehaviour
    {
        public UILabel infoLabel;

        public UIPopupList buildingPopup;

        public UIInput levelInput;

        public UIPopupList groupPopup;
        public UIPopupList missionPopup;

        public UIButton saveMissionButton;
        public UIButton createBuildingButton;
        public UIButton deleteBuildingButton;

        public UIButton fullRowButton;
        public UIButton rotateRowButton;

        private void Awake()
        {
            // Each AddListener here has a matching RemoveListener in OnDestroy with the same name
            // and handler.
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", BuildingDeselectHandler);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_MOVED", BuildingMoveHandler);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", WallRowSelectHandler);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", WallRowDeselectHandler);
            
            // Shows the placeholder text and hides the delete, full-row and rotate buttons until
            // something is selected.
            this.ClearBuildingInfo();

            // With no current mission the save and create controls are hidden. OnLoadMission shows
            // them once a mission exists.
            if (MissionEditor.Instance.CurrentMission == null)
            {
                saveMissionButton.gameObject.SetActive(false);
                createBuildingButton.gameObject.SetActive(false);
                buildingPopup.gameObject.SetActive(false);
                levelInput.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", BuildingDeselectHandler);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_MOVED", BuildingMoveHandler);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", WallRowSelectHandler);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", WallRowDeselectHandler);
        }

        /// <summary>
        /// UpdateMissionPopup reads MissionEditor.Instance.GroupId and DungenData, so both have to
        /// be set before this call.
        /// </summary>
        public void Init()
        {
            UpdateBuildingPopup();
            UpdateGroupPopup();
            UpdateMissionPopup();
        }

        private void BuildingSelectHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            UpdateBuildingInfo(pInfo);
            deleteBuildingButton.gameObject.SetActive(true);

            // A wall is the only building that turns on the full-row button.
            if (pInfo.data.ID == (int)BuildingDataBag.BuildingType.Wall)
            {
                fullRowButton.gameObject.SetActive(true);
            }
        }

        private void BuildingDeselectHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            ClearBuildingInfo();
        }

        private void BuildingMoveHandler(BuildingManagerNotification.BuildingInfo pInfo)
        {
            UpdateBuildingInfo(pInfo);
        }

        private void UpdateBuildingInfo(BuildingManagerNotification.BuildingInfo pInfo)
        {
            string entityId = "Building Index " + pInfo.indexId;
            string buildingId = "Building ID " + pInfo.data.ID;
            string buildingName = "Building Name " + pInfo.data.Name;
            string buildingLevel = "Building Level " + pInfo.level;
            string buildingSize = "Building Size " + pInfo.data.Size;

            // Shows the stored position, which is top-left plus Lattice2, the same value
            // UpdateBuildingData saves. A top-left of (28, 28) with Lattice2 2 shows as (30,30).
            ushort posX = (ushort)(pInfo.topLeftCoords.x + pInfo.data.Lattice2);
            ushort posY = (ushort)(pInfo.topLeftCoords.y + pInfo.data.Lattice2);

            string buildingPos = "Building Position (" + posX + "," + posY + ")";

            infoLabel.text = entityId + "\n" + buildingId + "\n" + buildingName + "\n" + buildingLevel + "\n" + buildingSize + "\n" + buildingPos;
        }

        /// <summary>
        /// A wall row can be deleted or rotated but shows no building info.
        /// </summary>
        private void WallRowSelectHandler(WallRowManagerNotification.WallRowInfo pInfo)
        {
            deleteBuildingButton.gameObject.SetActive(true);
            rotateRowButton.gameObject.SetActive(true);
        }

        private void WallRowDeselectHandler(WallRowManagerNotification.WallRowInfo pInfo)
        {
            ClearBuildingInfo();
        }

        private void ClearBuildingInfo()
        {
            infoLabel.text = "Select a building";
            fullRowButton.gameObject.SetActive(false);
            deleteBuildingButton.gameObject.SetActive(false);
            rotateRowButton.gameObject.SetActive(false);
        }

        public void ShowInfo(string pInfo)
        {
            infoLabel.text = pInfo;
        }

        public void UpdateBuildingPopup()
        {
            buildingPopup.items.Clear();

            // Items are the enum names, which OnCreateBuilding turns back into values with
            // Enum.Parse, so the popup text has to be exactly the name.
            foreach (string item in Enum.GetNames(typeof(BuildingDataBag.BuildingType)))
            {
                buildingPopup.items.Add(item);
            }

            buildingPopup.value = buildingPopup.items[0];
        }

        public void UpdateGroupPopup()
        {
            groupPopup.items.Clear();

            foreach (MissionGroupData groupData in MissionEditor.Instance.DungenData.groupDatas)
            {
                // OnGroupSelected depends on the "Group <KindID> <Name>" format and takes the
                // second space-separated word as the id.
                groupPopup.items.Add("Group " + groupData.KindID + " " + groupData.Name);
            }

            // Reading items[0] throws when the dungeon has no groups.
            groupPopup.value = groupPopup.items[0];
        }

        public void UpdateMissionPopup()
        {
            missionPopup.items.Clear();

            MissionGroupData groupData = MissionEditor.Instance.DungenData.GetMissionGroupDataById(MissionEditor.Instance.GroupId);

            foreach (MissionData missionData in groupData.missionDatas)
            {
                missionPopup.items.Add("Mission " + missionData.ID + " " + missionData.Name);
            }

            missionPopup.value = missionPopup.items[0];
        }

        public void OnGroupSelected()
        {
            // "Group 3 Harbor" splits into "Group", "3" and "Harbor", so index 1 gives 3. Spaces
            // later in the name do not affect this.
            string idString = groupPopup.value.Split(new char[] { ' ' })[1];
            MissionEditor.Instance.SetMissionGroup(Convert.ToInt32(idString));
        }

        public void OnMissionSelected()
        {
            // Same parsing as for groups: "Mission 12 Docks" passes 12 to SetMission.
            string idString = missionPopup.value.Split(new char[] { ' ' })[1];
            MissionEditor.Instance.SetMission(Convert.ToInt32(idString));
        }

        public void OnSelectWallRow()
        {
            JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.WallRowManager.DO_SELECT_WALL_ROW");
        }

        public void OnRotateWallRow()
        {
            JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.WallRowManager.DO_ROTATE_WALL_ROW");
        }

        public void OnCreateBuilding()
        {
            // The enum value of the building type is used as the building id passed to
            // CreateBuildingData.
            BuildingDataBag.BuildingType buildingType = (BuildingDataBag.BuildingType)Enum.Parse(typeof(BuildingDataBag.BuildingType), this.buildingPopup.value);

            int level = 0;
            // Input that is not a whole number leaves level at 0.
            if (!int.TryParse(this.levelInput.value, out level))
            {
            }

            BuildingData buildingData = MissionEditor.Instance.CurrentMission.CreateBuildingData((int)buildingType, level);
            // The building manager's listener places the building at the camera tile and adds its
            // data to the mission.
            JALVEDOR.NC.NotificationCenter.Instance.Notify<BuildingData>("JALVEDOR.NC.Manager.Building.DO_CREATE_BUILDING", buildingData);
        }

        public void OnDeleteBuilding()
        {
            JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_DELETE_BUILDING");
        }

        public void OnLoadMission()
        {
            // The controls are shown only if the load left a current mission.
            MissionEditor.Instance.LoadMission();

            if (MissionEditor.Instance.CurrentMission != null)
            {
                saveMissionButton.gameObject.SetActive(true);
                createBuildingButton.gameObject.SetActive(true);
                buildingPopup.gameObject.SetActive(true);
                levelInput.gameObject.SetActive(true);
            }
        }

        public void OnSaveMission()
        {
            MissionEditor.Instance.SaveMission();
        }
    }
}
