/*
 * Links the mission editor's notifications and building selection to building entities and to the
 * current mission's building data. Creation and deletion arrive as notifications registered in the
 * constructor and removed in Dispose. Each change to an entity is copied into
 * MissionEditor.Instance.CurrentMission by IndexId. Stored positions become entity top-left tiles
 * by subtracting Lattice2, and adding it converts them back. While a building or wall row is
 * selected, its TopLeftCoordsChanged event is hooked so a single building reports its movement as
 * it changes.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.Tools.MissionEditor
{
    public class MissionEditorBuildingManager : EditableBuildingManager
    {
        /// <summary>
        /// Parent of each building's scene object once its asset is delivered.
        /// </summary>
        public GameObject GameObjectParent;

        public MissionEditorBuildingManager(Grid pGrid, GameObject pParent) : base(pGrid, pParent)
        {
            GameObjectParent = pParent;
            // These two registrations pair with the removals in Dispose, which use the same names
            // and handlers.
            JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Building.DO_DELETE_BUILDING", BuildingDeleteHandler);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingData>("JALVEDOR.NC.Manager.Building.DO_CREATE_BUILDING", BuildingCreateHandler);
        }

        public override void Dispose()
        {
            base.Dispose();
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Building.DO_DELETE_BUILDING", BuildingDeleteHandler);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingData>("JALVEDOR.NC.Manager.Building.DO_CREATE_BUILDING", BuildingCreateHandler);
        }

        public override void Clear()
        {
            base.Clear();
        }

        public void AddBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY)
        {
            InstantiateBuilding(pBuildingId, pLevel, pIndexId, pStorage, pPosX, pPosY);
        }

        /// <summary>
        /// Registers the entity at once with no scene object, then requests the building asset. The
        /// callback attaches the object, parents it under GameObjectParent and raises
        /// OnBuildingCreated. The entity is returned whether or not that callback has run yet.
        /// </summary>
        private PlayerBuildingEntity InstantiateBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY)
        {
            // The entity and the asset request use a level one below the given one, so stored
            // level 3 loads level 2.
            pLevel -= 1;

            BaseBuildingData data = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);

            GameObject sceneObject = null;
            PlayerBuildingEntity buildingEntity = null;
            // A stored position lies Lattice2 tiles from the top-left tile on each axis. With PosX
            // 30 and Lattice2 2, the top-left x is 28. UpdateBuildingData reverses this.
            Point2D topLeftCoords = new Point2D(pPosX - data.Lattice2, pPosY - data.Lattice2);

            // Only hero bases receive pStorage. Barracks and all other types build a plain
            // PlayerBuildingEntity.
            switch (BuildingDataBag.GetBuildingType(pBuildingId))
            {
                case BuildingDataBag.BuildingType.Barrack:
                    buildingEntity = new PlayerBuildingEntity(pIndexId, this, data, pLevel, 0, topLeftCoords, sceneObject);
                    break;
                case BuildingDataBag.BuildingType.HeroBase:
                    buildingEntity = new PlayerHeroBaseBuildingEntity(pIndexId, this, data, pLevel, 0, topLeftCoords, sceneObject, pStorage);
                    break;
                default:
                    buildingEntity = new PlayerBuildingEntity(pIndexId, this, data, pLevel, 0, topLeftCoords, sceneObject);
                    break;
            }

            RegisterBuildingEntity(buildingEntity);

            JALVEDOR.CCMafia.Asset.BuildingAssetManager.Instance.GetBuilding(pBuildingId, pLevel, JALVEDOR.CCMafia.Asset.GameAssetContext.Base, delegate(GameObject result)
            {
                buildingEntity.SetSceneObject(result);
                buildingEntity.SceneObject.transform.parent = GameObjectParent.transform;
                OnBuildingCreated(buildingEntity);
            });
            return buildingEntity;
        }

        /// <summary>
        /// Places a new building at the tile under the camera center, or at (20, 20) when there is
        /// no ground plane, and gives its data that tile.
        /// </summary>
        public void BuildingCreateHandler(BuildingData pBuildingData)
        {
            Point2D topLeft = new Point2D(20, 20);

            if (groundPlane != null)
            {
                Vector3 point = groundPlane.GetCameraCenterHitPoint();
                topLeft = GridUtil.WorldPointToTileCoord(point, this.Grid, false, Vector3.zero);
            }

            // The camera tile is saved as the stored position, so after InstantiateBuilding's
            // offset the entity's top-left sits Lattice2 tiles from it on each axis.
            pBuildingData.SetPosition((ushort)topLeft.x, (ushort)topLeft.y);
            AddBuilding(pBuildingData.BuildingId, pBuildingData.Level, pBuildingData.IndexId, 0, pBuildingData.PosX, pBuildingData.PosY);

            // The data is added after the entity with the same IndexId, which later position
            // updates and deletion look up.
            AddBuildingData(pBuildingData);
        }

        /// <summary>
        /// With no selection this does nothing. A selection that is not a PlayerBuildingEntity is
        /// treated as a wall row: each wall in it is deleted, then the row itself is disposed.
        /// </summary>
        public void BuildingDeleteHandler()
        {
            if (selectedBuilding != null)
            {
                PlayerBuildingEntity playerBuildingEntity = selectedBuilding as PlayerBuildingEntity;
                if (playerBuildingEntity != null)
                {
                    DeleteBuilding(playerBuildingEntity);
                }
                else
                {
                    WallRowEntity wallRowEntity = selectedBuilding as WallRowEntity;
                    // The row is deselected first so its TopLeftCoordsChanged handler is removed
                    // while it is still the selection.
                    DeselectBuilding();

                    foreach (PlayerBuildingEntity entity in wallRowEntity.WallEntities)
                    {
                        DeleteBuilding(entity);
                    }
                    wallRowEntity.Dispose();
                }
            }
        }

        /// <summary>
        /// Clears the selection first so its event handler is removed. Then the entity is taken out
        /// of the lookup table and the grid, disposed, and its data deleted from the current
        /// mission by IndexId.
        /// </summary>
        private void DeleteBuilding(PlayerBuildingEntity pBuildingEntity)
        {
            if (selectedBuilding == pBuildingEntity)
            {
                DeselectBuilding();
            }

            buildingsTable.Remove(pBuildingEntity.IndexId);
            Grid.RemoveGridEntity(pBuildingEntity);
            pBuildingEntity.Dispose();

            DeleteBuildingData(pBuildingEntity);
        }

        /// <summary>
        /// Hooks the coordinate event after the base has set the selection. A selection that is not
        /// a PlayerBuildingEntity is taken to be a WallRowEntity. DeselectBuilding removes the same
        /// handler.
        /// </summary>
        public override void SetSelectedBuilding(ISelectableBuildingEntity pBuilding)
        {
            base.SetSelectedBuilding(pBuilding);
            if (selectedBuilding != null)
            {
                PlayerBuildingEntity playerBuildingEntity = selectedBuilding as PlayerBuildingEntity;
                if (playerBuildingEntity != null)
                {
                    playerBuildingEntity.TopLeftCoordsChanged += TopLeftCoordsEventChanged;
                }
                else
                {
                    WallRowEntity wallRowEntity = selectedBuilding as WallRowEntity;
                    wallRowEntity.TopLeftCoordsChanged += TopLeftCoordsEventChanged;
                }
            }
        }

        public override void DeselectBuilding()
        {
            if (selectedBuilding != null)
            {
                PlayerBuildingEntity playerBuildingEntity = selectedBuilding as PlayerBuildingEntity;
                if (playerBuildingEntity != null)
                {
                    playerBuildingEntity.TopLeftCoordsChanged -= TopLeftCoordsEventChanged;
                }
                else
                {
                    WallRowEntity wallRowEntity = selectedBuilding as WallRowEntity;
                    wallRowEntity.TopLeftCoordsChanged -= TopLeftCoordsEventChanged;
                }
            }
            // Base deselection runs after the unsubscription above, which reads selectedBuilding.
            base.DeselectBuilding();
        }

        /// <summary>
        /// After a move, writes the new stored position into the mission data for the building, or
        /// for every wall in the moved row.
        /// </summary>
        public override void BuildingMoved(ISelectableBuildingEntity pBuilding)
        {
            base.BuildingMoved(pBuilding);
            PlayerBuildingEntity tempPlayerEntity = pBuilding as PlayerBuildingEntity;
            if (tempPlayerEntity != null)
            {
                UpdateBuildingData(tempPlayerEntity);
            }
            else
            {
                WallRowEntity tempWallRowEntity = pBuilding as WallRowEntity;
                foreach (PlayerBuildingEntity entity in tempWallRowEntity.WallEntities)
                {
                    UpdateBuildingData(entity);
                }
            }
        }

        /// <summary>
        /// Only a selected single building is reported while its coordinates change. A selected
        /// wall row sends no notification from here.
        /// </summary>
        private void TopLeftCoordsEventChanged(Point2D pNewCoord)
        {
            PlayerBuildingEntity tempPlayerEntity = selectedBuilding as PlayerBuildingEntity;
            if (tempPlayerEntity != null)
            {
                NotifyBuildingMovement(tempPlayerEntity);
            }
        }

        private void UpdateBuildingData(PlayerBuildingEntity pPlayerBuildingEntity)
        {
            // Inverse of the offset in InstantiateBuilding: a top-left of 28 with Lattice2 2 is
            // stored as 30.
            ushort newPosX = (ushort)(pPlayerBuildingEntity.TopLeftCoords.x + pPlayerBuildingEntity.EntityData.Lattice2);
            ushort newPosY = (ushort)(pPlayerBuildingEntity.TopLeftCoords.y + pPlayerBuildingEntity.EntityData.Lattice2);

            BuildingData tempBuildingData = MissionEditor.Instance.CurrentMission.GetBuildingDataByIndex(pPlayerBuildingEntity.IndexId);
            tempBuildingData.SetPosition(newPosX, newPosY);
        }

        private void DeleteBuildingData(PlayerBuildingEntity pPlayerBuildingEntity)
        {
            MissionEditor.Instance.CurrentMission.DeleteBuildingDataByIndex(pPlayerBuildingEntity.IndexId);
        }

        private void AddBuildingData(BuildingData pBuildingData)
        {
            MissionEditor.Instance.CurrentMission.AddBuildingData(pBuildingData);
        }
    }
}
