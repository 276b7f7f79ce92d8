/*
 * Keeps wall models joined on the building grid and places follow-on walls. Each wall shows its
 * south and east connecting pieces only when another wall occupies the cell just past that side. A
 * wall that is created, destroyed or changes model is refreshed together with its north and west
 * neighbours, whose pieces point toward it. AutoCreateNextWall asks for a ghost wall next to the
 * given one: it continues in the direction set by the last two walls, and falls back to the other
 * directions when that spot is blocked. Init must run before events are handled, and Dispose
 * removes the subscriptions.
 */
namespace JALVEDOR.CCMafia.Buildings {
    using JALVEDOR.CCMafia.Buildings.Wall;
    using static JALVEDOR.CCMafia.SharedData.BuildingManagerData;
    using JALVEDOR.DC;
    using JALVEDOR.NC;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class WallManager {

        /// <summary>
        /// DataCenter key of the shop building dictionary that CanBuildMoreWalls reads.
        /// </summary>
        private const string AVAILABLE_STORE_BUILDINGS = "JALVEDOR.CCMafia.SharedData.BuildingManagerData.AVAILABLE_STORE_BUILDINGS";

        protected BuildingManager ownerBuildingManager;
        /// <summary>
        /// Wall from the previous successful auto-placement. With lastAdjacency it sets the
        /// direction of the next one.
        /// </summary>
        protected BuildingEntity lastWall = null;
        /// <summary>
        /// Until ResetAdjacency or a placement sets it, this holds the enum's default value.
        /// </summary>
        protected WallAdjacency lastAdjacency;

        public WallManager(BuildingManager pBuildingManager) {
            ownerBuildingManager = pBuildingManager;
        }

        public virtual void Init() {
            NotificationCenter.Instance.AddListener<int, Transform>(NC.Manager.BuildingManagerNotification.BUILDING_MODEL_CHANGED, ModelChangeHandler);
            ownerBuildingManager.BuildingCreatedEvent += OnBuildingCreated;
        }

        public virtual void Dispose() {
            NotificationCenter.Instance.RemoveListener<int, Transform>(NC.Manager.BuildingManagerNotification.BUILDING_MODEL_CHANGED, ModelChangeHandler);
            ownerBuildingManager.BuildingCreatedEvent -= OnBuildingCreated;
        }

        /// <summary>
        /// Refreshes the new wall's own pieces and those of its north and west neighbours.
        /// </summary>
        protected virtual void OnBuildingCreated(object pSender, BuildingManagerEventArgs pEventArgs) {
            if (pEventArgs.Entity.IsWall()) {
                UpdateWallMeshes(pEventArgs.Entity);
                UpdateAdjacentWallMeshes(pEventArgs.Entity);
            }
        }

        /// <summary>
        /// The same refresh as on creation, for a battle building that was destroyed.
        /// </summary>
        public void OnBuildingDestroyed(BattleBuildingEntity pEntity) {
            if (pEntity.IsWall()) {
                UpdateWallMeshes(pEntity);
                UpdateAdjacentWallMeshes(pEntity);
            }
        }

        /// <summary>
        /// The scene object is expected to carry a WallEntityHelper. A wall that has no scene
        /// object yet is skipped.
        /// </summary>
        protected void UpdateWallMeshes(BuildingEntity pEntity) {
            if (pEntity.SceneObject != null) {
                WallEntityHelper helper = pEntity.SceneObject.GetComponent<WallEntityHelper>();
                BuildingEntity adjacent = GetAdjacentWall(pEntity, WallAdjacency.South);
                helper.ShowSouth(adjacent != null);
                adjacent = GetAdjacentWall(pEntity, WallAdjacency.East);
                helper.ShowEast(adjacent != null);
            }
        }

        protected void UpdateAdjacentWallMeshes(BuildingEntity pEntity) {
            // It is enough just to update wall at north and west.
            BuildingEntity adjacent = GetAdjacentWall(pEntity, WallAdjacency.North);
            if (adjacent != null) {
                UpdateWallMeshes(adjacent);
            }
            adjacent = GetAdjacentWall(pEntity, WallAdjacency.West);
            if (adjacent != null) {
                UpdateWallMeshes(adjacent);
            }
        }

        /// <summary>
        /// Probes one cell past the given side, using the building's size for the east and south
        /// sides. Example: a 1x1 wall at (10,4) probes east at (11,4) and south at (10,5). Any
        /// non-wall entity found there counts as no neighbour.
        /// </summary>
        protected BuildingEntity GetAdjacentWall(BuildingEntity pEntity, WallAdjacency pAdjacency) {
            Point2D pos = pEntity.TopLeftCoords;

            switch (pAdjacency) {
                case WallAdjacency.North: pos.y -= 1; break;
                case WallAdjacency.West: pos.x -= 1; break;
                case WallAdjacency.East: pos.x += pEntity.Size.x; break;
                case WallAdjacency.South: pos.y += pEntity.Size.y; break;
            }

            BuildingEntity adjacentWall = ownerBuildingManager.Grid.GetEntityAtPosition(pos) as BuildingEntity;
            if (adjacentWall != null && !adjacentWall.IsWall()) {
                adjacentWall = null;
            }

            return adjacentWall;
        }

        /// <summary>
        /// When the wall limit is reached, the direction is reset and nothing is placed.
        /// </summary>
        public void AutoCreateNextWall(BuildingEntity pEntity) {
            if (!CanBuildMoreWalls()) {
                ResetAdjacency();
                return; // Don't build more walls
            }

            // Consefutive calls to autocreate next adjacent wall.
            if (lastWall != null) {
                // The next direction follows the step just taken. Example: a previous wall at
                // (10,4) and a new 1x1 wall at (11,4) give West, and GetNewPointByAdjacency then
                // yields (12,4), so the line keeps going.
                lastAdjacency = GetAdjacencyByWallPosition(lastWall, pEntity);
            }

            // start with last used adjacency
            Point2D newPoint = GetNewPointByAdjacency(pEntity, lastAdjacency);

            // Move placement by adjacency until open spot woll found.
            bool spaceAvailable = ownerBuildingManager.Grid.CanPlaceGridEntity(newPoint, pEntity.Size, BuildingConsts.NO_BUILD_BORDER);

            if (spaceAvailable) {
                NotificationCenter.Instance.Notify(NC.Manager.BuildingManagerNotification.DO_CREATE_GHOST_BUILDING_WITH_POSITION, pEntity.EntityData.ID, newPoint);
                // Only a successful placement updates lastWall.
                lastWall = pEntity;
            }
            else {
                // The other directions are tried in the enum's declared order. The first free spot
                // is used and becomes the new direction. If none is free, no ghost is requested
                // and lastWall stays unchanged.
                foreach (var adjacency in (WallAdjacency[])Enum.GetValues(typeof(WallAdjacency))) {
                    if (adjacency != lastAdjacency) {
                        newPoint = GetNewPointByAdjacency(pEntity, adjacency);
                        spaceAvailable = ownerBuildingManager.Grid.CanPlaceGridEntity(newPoint, pEntity.Size, BuildingConsts.NO_BUILD_BORDER);
                        if (spaceAvailable) {
                            lastAdjacency = adjacency;
                            NotificationCenter.Instance.Notify(NC.Manager.BuildingManagerNotification.DO_CREATE_GHOST_BUILDING_WITH_POSITION, pEntity.EntityData.ID, newPoint);
                            lastWall = pEntity;
                            break;
                        }
                    }
                }
            }
        }

        public bool CanBuildMoreWalls() {
            DataContainer<Dictionary<int, ShopBuildingInfo>> shopListContainer = DataCenter.Instance.GetData<Dictionary<int, ShopBuildingInfo>>(AVAILABLE_STORE_BUILDINGS);

            // Example: builtCount 24 with buildingMax 25 still allows one more wall.
            int builtCount = shopListContainer.Data[(int)CCMafia.Data.BuildingDataBag.BuildingType.Wall].builtCount;
            int maxCount = shopListContainer.Data[(int)CCMafia.Data.BuildingDataBag.BuildingType.Wall].buildingMax;

            // This uses the Wall shop entry only. The lookup throws if that entry is missing
            // from the store data.
            return builtCount < maxCount;
        }

        protected virtual void ModelChangeHandler(int pUniqueID, Transform pSceneObjectTransform) {
            BuildingEntity entity = ownerBuildingManager.GetRegisteredBuildingEntity(pUniqueID);
            // A viewed base hears the own base's changes too, for ids it may not hold.
            if (entity != null && entity.IsWall()) {
                // Awake on a fresh model hides both pieces, so a wall whose model was swapped
                // needs its pieces set again.
                UpdateWallMeshes(entity);
            }
        }

        public void ResetAdjacency() {
            // East yields a point one wall width toward smaller x.
            lastAdjacency = WallAdjacency.East;
        }

        /// <summary>
        /// Returns the spot one building size away from the wall: East goes toward smaller x, West
        /// toward larger x, North toward smaller y and South toward larger y. A value outside the
        /// four cases returns the wall's own corner.
        /// </summary>
        protected Point2D GetNewPointByAdjacency(BuildingEntity pEntity, WallAdjacency pAdjacency) {
            Point2D point = pEntity.TopLeftCoords;
            switch (pAdjacency) {
                case WallAdjacency.East:
                    point = new Point2D(pEntity.TopLeftCoords.x - pEntity.Size.x, pEntity.TopLeftCoords.y);
                    break;
                case WallAdjacency.West:
                    point = new Point2D(pEntity.TopLeftCoords.x + pEntity.Size.x, pEntity.TopLeftCoords.y);
                    break;
                case WallAdjacency.North:
                    point = new Point2D(pEntity.TopLeftCoords.x, pEntity.TopLeftCoords.y - pEntity.Size.y);
                    break;
                case WallAdjacency.South:
                    point = new Point2D(pEntity.TopLeftCoords.x, pEntity.TopLeftCoords.y + pEntity.Size.y);
                    break;
            }
            return point;
        }

        /// <summary>
        /// Compares top-left corners with y checked before x, so a diagonal step counts as
        /// vertical. Equal corners, or a smaller x on the same row, give East.
        /// </summary>
        protected WallAdjacency GetAdjacencyByWallPosition(BuildingEntity pLastWall, BuildingEntity pNewWall) {

            if (pNewWall.TopLeftCoords.y < pLastWall.TopLeftCoords.y) {
                // new wall is bellow
                return WallAdjacency.North;
            }
            else if (pNewWall.TopLeftCoords.y > pLastWall.TopLeftCoords.y) {
                return WallAdjacency.South;
            }
            else if (pNewWall.TopLeftCoords.x > pLastWall.TopLeftCoords.x) {
                return WallAdjacency.West;
            }

            return WallAdjacency.East;
        }
    }
}
