/*
 * Sets up the mission editor scene. On start it loads the default asset index, creates a parent
 * GameObject, a new grid and a MissionEditorBuildingManager bound to both, and passes the scene's
 * GroundCollider to that manager. A mission is loaded by adding one building per stored
 * BuildingData. On finish the manager is disposed before the parent object is destroyed.
 */
using System;
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Data;


namespace JALVEDOR.CCMafia.Tools.MissionEditor
{
    public class MissionEditorContext : CCMafiaContext
    {
        public MissionEditorBuildingManager BuildingManager { get; private set; }
        private Grid groundGrid;

        public MissionEditorContext() { }

        protected override void OnStart()
        {
            JALVEDOR.Asset.AssetManager.LoadDefaultIndex();
            // The scene is built synchronously, then base.OnStart completes the start.
            LoadScene(base.OnStart);
        }

        protected override void OnActivate()
        {
            OnActivateDone();
        }

        protected override void OnDeactivate()
        {
            OnDeactivateDone();
        }

        protected override void OnFinish()
        {
            Dispose();
            // Dispose calls SetActive on ParentObject, so it has to run before the object is
            // destroyed and nulled.
            MonoBehaviour.Destroy(ParentObject);
            ParentObject = null;
            base.OnFinish();
        }

        private void Dispose()
        {
            ParentObject.SetActive(false);
            BuildingManager.Dispose();
            BuildingManager = null;
        }

        public void ClearContext()
        {
            BuildingManager.Clear();
            groundGrid.Clear();
        }

        public void LoadScene(Action pOnSceneLoaded)
        {
            // Created before InitializeManagers, which passes ParentObject to the building manager
            // as the parent for building objects.
            ParentObject = new GameObject("MissionEditorContextParentObject");
            InitializeManagers();
            // FindObjectOfType returns null when the scene has no GroundCollider, and that null is
            // passed on as it is.
            GroundCollider tempCollider = MonoBehaviour.FindObjectOfType<GroundCollider>();

            BuildingManager.UpdateGroundCollider(tempCollider);
            pOnSceneLoaded();
        }

        private void LoadSoldier()
        {
        }

        public void LoadBuilding(BuildingData pBuildingData)
        {
            // Passes the stored Storage, so hero bases get back their saved amount.
            BuildingManager.AddBuilding(pBuildingData.BuildingId, pBuildingData.Level, pBuildingData.IndexId, pBuildingData.Storage, pBuildingData.PosX, pBuildingData.PosY);
        }

        public void LoadMission(MissionData pMissionData)
        {
            foreach (BuildingData data in pMissionData.buildingDatas)
            {
                LoadBuilding(data);
            }
        }

        public void InitializeManagers()
        {
            // The grid is shared with the manager, which is why ClearContext clears both.
            groundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), new Vector3(0, 0, 0));
            BuildingManager = new MissionEditorBuildingManager(groundGrid, ParentObject);
        }
    }
}
