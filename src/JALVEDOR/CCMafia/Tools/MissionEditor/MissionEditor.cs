/*
 * Drives a mission editor scene. Awake parses DungenXml into DungenData and, when game data has
 * neither started nor finished loading, starts loading with Init as the callback. Init pushes a
 * fresh MissionEditorContext and initialises the menu, so LoadMission and UnloadMission need Init
 * to have run. The menu picks GroupId and MissionId through setters that accept only ids found in
 * DungenData, LoadMission shows the chosen mission, and SaveMission writes DungenData back through
 * the same parser.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.GameContext;
using UnityEngine;


namespace JALVEDOR.CCMafia.Tools.MissionEditor
{
    public class MissionEditor : MonoBehaviour
    {
        public static MissionEditor Instance;

        private MissionEditorContext missionEditorContext;
        private MissionEditorDataParser parser;

        public TextAsset DungenXml;

        public MissionEditorMenu menu;

        public DungenData DungenData { get; private set; }
        public MissionData CurrentMission { get; private set; }

        public int GroupId = 0;
        public int MissionId = 1;

        void Awake()
        {
            Instance = this;
            if (!GameData.Instance.HasLoadingStarted && !GameData.Instance.IsLoaded)
            {
                GameData.Instance.LoadAsynchronous(Init);
            }
            parser = new MissionEditorDataParser(DungenXml);
            DungenData = parser.ParseDungenData();
        }

        private void Init()
        {
            CurrentMission = null;
            missionEditorContext = new MissionEditorContext();
            GameContextManager.Instance.PushContext(missionEditorContext);
            menu.Init();
        }

        public void SetMissionGroup(int pGroupId)
        {
            // Unknown group ids are ignored; the mission popup is refreshed only after a known id
            // is accepted.
            if (DungenData.GetMissionGroupDataById(pGroupId) != null)
            {
                GroupId = pGroupId;
                menu.UpdateMissionPopup();
            }
        }

        public void SetMission(int pMissionId)
        {
            if (DungenData.GetMissionDataById(GroupId, pMissionId) != null)
            {
                MissionId = pMissionId;
            }
        }

        private void LoadMissionById(int pGroupId, int pMissionId)
        {
            CurrentMission = DungenData.GetMissionDataById(pGroupId, pMissionId);
            missionEditorContext.LoadMission(CurrentMission);
            missionEditorContext.BuildingManager.ShowDefendArea(true);
        }

        public void LoadMission()
        {
            // Unloading first clears the previous mission from the context and hides its defend
            // area before the new mission loads.
            UnloadMission();
            LoadMissionById(GroupId, MissionId);
        }

        public void UnloadMission()
        {
            missionEditorContext.BuildingManager.ShowDefendArea(false);
            missionEditorContext.ClearContext();
            CurrentMission = null;
        }

        public void SaveMission()
        {
            menu.ShowInfo("Saving...");
            parser.SaveDungenData(DungenData, DungenXml);
            menu.ShowInfo("Data Saved");
        }

    }
}
