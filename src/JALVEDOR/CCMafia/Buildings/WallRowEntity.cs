/*
 * Manages a straight row of wall buildings as one selectable, movable unit on the building grid.
 * Init fills the wall array and records the starting and last-valid layouts; input events from
 * each wall's scene object then drive moving, picking, dropping and rotating. After each of these
 * steps the row checks the grid for a legal placement and either saves the layout as the new
 * last-valid one or, on drop and deselect, reverts to it. While the row is selected its walls are
 * removed from the grid. On deselect they are added back and the manager is told, in a chosen
 * order, that each wall moved.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Buildings.Wall;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
    public class WallRowEntity : ISelectableBuildingEntity, IGridEntity
    {
        /// <summary>
        /// Grid footprint of the whole row, rebuilt by RecalculateSize after Init, rotation and
        /// revert.
        /// </summary>
        private Point2D size;

        /// <summary>
        /// Walls in row order; index 0 is the top-left wall, which TopLeftCoords relies on. Null
        /// until Init is called.
        /// </summary>
        private PlayerBuildingEntity[] wallEntities;

        /// <summary>
        /// Reused buffer filled by GetWallEntitiesInOrderForUpdate, so notifying the manager
        /// allocates no new list.
        /// </summary>
        private List<PlayerBuildingEntity> auxiliarWallEntityList;

        /// <summary>
        /// Wall positions and direction as given to Init. They are never changed afterwards and act
        /// as the reference for choosing the notification order.
        /// </summary>
        private List<Point2D> initialPositions;
        private RowDirection initialDirection;

        /// <summary>
        /// Layout that was last known to be placeable, one entry per wall at the same index. Drop
        /// and deselect restore it when the current layout is invalid.
        /// </summary>
        private Point2D[] lastValidPositions;
        private RowDirection lastValidDirection;

        public event Action<Point2D> TopLeftCoordsChanged;

        public WallRowEntity()
        {
            RowDirection = RowDirection.Invalid;
            IsSelected = false;
            initialPositions = new List<Point2D>(84);
            auxiliarWallEntityList = new List<PlayerBuildingEntity>(84);
        }

        #region Interface
        public bool IsListeningInput { get; private set; }

        public RowDirection RowDirection { get; private set; }

        public BuildingManager Manager { get; private set; }

        public Grid Grid { get; private set; }

        public bool IsSelected { get; private set; }

        public bool IsPicked { get; protected set; }

        public PlayerBuildingEntity[] WallEntities { get { return wallEntities; } }

        public Point2D Size
        {
            get
            {
                return size;
            }

            private set
            {
                size = value;
            }
        }

        /// <summary>
        /// Reads the first wall's position. Setting it moves every wall by the same difference, so
        /// the row keeps its shape, then raises TopLeftCoordsChanged.
        /// </summary>
        public Point2D TopLeftCoords
        {
            get
            {
                return wallEntities[0].TopLeftCoords;
            }

            set
            {
                Point2D oldTopLeftCoords = TopLeftCoords;
                TranslateWallRow(value - oldTopLeftCoords);
                OnTopLeftCoordsChanged();
            }
        }

        public Rectangle NonWalkableArea { get; private set; }

        /// <summary>
        /// The row always reports a defend range of 1, whatever its length.
        /// </summary>
        public int DefendRange { get { return 1; } }

        /// <summary>
        /// Must run before any other member, because most of them index wallEntities. The walls are
        /// copied into a new array, so later changes to the caller's list do not affect the row.
        /// The current layout becomes the initial and the last-valid one at once.
        /// </summary>
        public void Init(IList<PlayerBuildingEntity> pWallEntities, RowDirection pDirection, BuildingManager pManager, Grid pGrid)
        {
            RowDirection = pDirection;
            lastValidDirection = RowDirection;
            initialDirection = lastValidDirection;
            Manager = pManager;
            Grid = pGrid;
            IsSelected = false;
            IsPicked = false;

            initialPositions.Clear();

            lastValidPositions = new Point2D[pWallEntities.Count];

            wallEntities = new PlayerBuildingEntity[pWallEntities.Count];
            for (int i = 0; i < pWallEntities.Count; i++)
            {
                wallEntities[i] = pWallEntities[i];
                lastValidPositions[i] = wallEntities[i].TopLeftCoords;
                initialPositions.Add(wallEntities[i].TopLeftCoords);
            }

            RecalculateSize();
        }
        #endregion

        /// <summary>
        /// Rotates the row around its middle wall. The pivot index is the length halved and
        /// truncated, so 5 walls give 2 and 4 walls give 2.
        /// </summary>
        public void RotateWallRow()
        {
            int pivotIndex = (int)(wallEntities.Length * 0.5f);
            RowDirection newDirection = RowDirection.Horizontal;
            if (RowDirection == RowDirection.Horizontal)
            {
                newDirection = RowDirection.Vertical;
            }

            Point2D pTopLeftCoords = wallEntities[pivotIndex].TopLeftCoords;
            Point2D pivotEntitySize = wallEntities[pivotIndex].Size;
            Rectangle newRectangle;

            // The target rectangle keeps the pivot in place and spreads the row along the new
            // axis. Example: pivot at (10,4), wall size (2,2), 5 walls going horizontal gives a
            // rectangle at (6,4) of size 10×2.
            if (newDirection == RowDirection.Horizontal)
            {
                newRectangle = new Rectangle(pTopLeftCoords.x - pivotIndex * pivotEntitySize.x, pTopLeftCoords.y, wallEntities.Length * pivotEntitySize.x, pivotEntitySize.y);
            }
            else
            {
                newRectangle = new Rectangle(pTopLeftCoords.x, pTopLeftCoords.y - pivotIndex * pivotEntitySize.y, pivotEntitySize.x, wallEntities.Length * pivotEntitySize.y);
            }

            // The offset moves the whole target rectangle back inside the grid. Only the pivot is
            // shifted by it here; the other walls follow because the loops below place each wall
            // relative to its neighbour.
            Point2D offset = GridUtil.GetConstraintOffset(newRectangle, Grid, true);

            wallEntities[pivotIndex].TopLeftCoords = wallEntities[pivotIndex].TopLeftCoords + offset;

            // Walls before the pivot are laid out toward lower coordinates, so index 0 stays the
            // top-left wall.
            for (int i = pivotIndex - 1; i >= 0; i--)
            {
                Point2D pCoords = wallEntities[i + 1].TopLeftCoords;
                if (newDirection == RowDirection.Horizontal)
                {
                    pCoords.x -= wallEntities[i].Size.x;
                    wallEntities[i].TopLeftCoords = pCoords;
                }
                else
                {
                    pCoords.y -= wallEntities[i].Size.y;
                    wallEntities[i].TopLeftCoords = pCoords;
                }
            }

            for (int i = pivotIndex + 1; i < wallEntities.Length; i++)
            {
                Point2D pCoords = wallEntities[i - 1].TopLeftCoords;
                if (newDirection == RowDirection.Horizontal)
                {
                    pCoords.x += wallEntities[i].Size.x;
                    wallEntities[i].TopLeftCoords = pCoords;
                }
                else
                {
                    pCoords.y += wallEntities[i].Size.y;
                    wallEntities[i].TopLeftCoords = pCoords;
                }
            }

            // The direction changes even if the new layout is not placeable. The last-valid layout
            // is saved only when it is, so a later drop or deselect can still undo an invalid
            // rotation.
            RowDirection = newDirection;
            RecalculateSize();

            UpdateHighlight();
            if (CanPlaceWallRow())
            {
                SaveValidCoords();
            }

            UpdateWallRowEntityMeshesAfterRotation();
        }

        /// <summary>
        /// Adds the same offset to every wall; used by the TopLeftCoords setter.
        /// </summary>
        private void TranslateWallRow(Point2D pTranslation)
        {
            for (int i = 0; i < wallEntities.Length; i++)
            {
                wallEntities[i].TopLeftCoords = wallEntities[i].TopLeftCoords + pTranslation;
            }
        }

        private void RecalculateSize()
        {
            Point2D entitySize = wallEntities[0].Size;

            // Horizontal example: 5 walls of width 2 give a row width of 10, and the height stays
            // that of one wall.
            if (RowDirection == RowDirection.Horizontal)
            {
                entitySize.x = entitySize.x * wallEntities.Length;
            }
            else
            {
                entitySize.y = wallEntities.Length * entitySize.x;
            }
            Size = entitySize;
        }

        private void SaveValidCoords()
        {
            for (int i = 0; i < wallEntities.Length; i++)
            {
                lastValidPositions[i] = wallEntities[i].TopLeftCoords;
            }
            lastValidDirection = RowDirection;
        }

        /// <summary>
        /// Restores each wall's saved position and the saved direction. The wall meshes are rebuilt
        /// only when the direction actually changes back.
        /// </summary>
        private void RevertToLastValidCoords()
        {
            for (int i = 0; i < wallEntities.Length; i++)
            {
                wallEntities[i].TopLeftCoords = lastValidPositions[i];
            }

            RowDirection auxDirection = RowDirection;
            RowDirection = lastValidDirection;
            if (auxDirection != lastValidDirection)
            {
                UpdateWallRowEntityMeshesAfterRotation();
            }

            RecalculateSize();
        }

        private void RemoveWallsFromGrid()
        {
            for (int i = 0; i < wallEntities.Length; i++)
            {
                Grid.RemoveGridEntity(wallEntities[i]);
            }
        }

        private void AddWallsToGrid()
        {
            for (int i = 0; i < wallEntities.Length; i++)
            {
                Grid.AddGridEntity(wallEntities[i]);
            }
        }

        /// <summary>
        /// The early return stops handlers from being subscribed twice when the same state is
        /// requested again.
        /// </summary>
        private void ListenToInput(bool pListen)
        {
            if (IsListeningInput == pListen)
            {
                return;
            }

            foreach (var wallEntity in wallEntities)
            {
                BuildingEntityInput input = wallEntity.SceneObject.GetComponent<BuildingEntityInput>();

                if (pListen)
                {
                    input.EntityDropped += EntityDroppedEventHandler;
                    input.EntityPicked += EntityPickedEventHandler;
                    input.EntityMoved += EntityMovedEventHandler;
                    input.EntitySelected += EntitySelectedEventHandler;
                }
                else
                {
                    input.EntityDropped -= EntityDroppedEventHandler;
                    input.EntityPicked -= EntityPickedEventHandler;
                    input.EntityMoved -= EntityMovedEventHandler;
                    input.EntitySelected -= EntitySelectedEventHandler;
                }
            }

            IsListeningInput = pListen;
        }

        private void SetEntitiesInputAsSelected(bool pSelected)
        {
            foreach (var button in wallEntities)
            {
                BuildingEntityInput input = button.SceneObject.GetComponent<BuildingEntityInput>();
                input.BehaveAsSelected(pSelected);
            }
        }

        /// <summary>
        /// The flag is inverted. While the row is selected, each wall stops handling input on its
        /// own, and the row's handlers take over.
        /// </summary>
        private void SetWallEntitiesIgnoreInput(bool pIgnore)
        {
            foreach (var button in wallEntities)
            {
                button.ListenToInput(!pIgnore);
            }
        }

        private void StartWallSelectionAnimation()
        {
            foreach (var wallEntity in wallEntities)
            {
                SelectableBuildingGraphics selectableGraphics = wallEntity.SceneObject.GetComponent<SelectableBuildingGraphics>();
                selectableGraphics.StartCoroutine(selectableGraphics.StartSelectionAnimation());
            }
        }

        private void StartWallDeselectionAnimation()
        {
            foreach (var wallEntity in wallEntities)
            {
                SelectableBuildingGraphics selectableGraphics = wallEntity.SceneObject.GetComponent<SelectableBuildingGraphics>();
                selectableGraphics.StartCoroutine(selectableGraphics.StartDeselectionAnimation());
            }
        }

        #region Interface
        /// <summary>
        /// Selecting saves the current layout and takes the walls off the grid while they are
        /// edited. Deselecting first reverts to the last valid layout and only then returns the
        /// walls to the grid and notifies the manager, so both get valid positions.
        /// </summary>
        public void BuildingSelected(BuildingManager pManager, bool pSelected)
        {
            ListenToInput(pSelected);
            SetWallEntitiesIgnoreInput(pSelected);
            SetEntitiesInputAsSelected(pSelected);

            IsSelected = pSelected;

            if (IsSelected)
            {
                RemoveWallsFromGrid();
                SaveValidCoords();
                StartWallSelectionAnimation();
            }
            else
            {
                RevertToLastValidCoords();
                StartWallDeselectionAnimation();
                AddWallsToGrid();
                UpdateManagerOfWallMoving();
            }

            UpdateHighlight();
        }
        #endregion

        public void BuildingPicked(bool pPicked)
        {
        }

        /// <summary>
        /// Does nothing unless the manager is an EditableBuildingManager. Ground planes are updated
        /// for every wall first; then BuildingMoved is called per wall in the order from
        /// GetWallEntitiesInOrderForUpdate.
        /// </summary>
        public void UpdateManagerOfWallMoving()
        {
            EditableBuildingManager editableManager = Manager as EditableBuildingManager;
            if (editableManager != null)
            {
                foreach (var wallEntity in wallEntities)
                {
                    editableManager.UpdateGroundPlanes(IsPicked, wallEntity);
                }

                GetWallEntitiesInOrderForUpdate(auxiliarWallEntityList);
                foreach (var currentWallEntity in auxiliarWallEntityList)
                {
                    editableManager.BuildingMoved(currentWallEntity);
                }
            }
        }

        /// <summary>
        /// Fills pOutput with the walls in the order the manager should process them. Any earlier
        /// contents of pOutput are discarded.
        /// </summary>
        public void GetWallEntitiesInOrderForUpdate(IList<PlayerBuildingEntity> pOutput)
        {
            pOutput.Clear();

            // After a net rotation, the first wall found standing on any initial position is put
            // first, then the rest in array order. The matched position's index in
            // initialPositions is used as the wall index. If no wall matches, all walls are output
            // in array order.
            if (initialDirection != RowDirection)
            {
                int pivotIndex = -1;
                foreach (PlayerBuildingEntity playerBuildingEntity in wallEntities)
                {
                    int index = initialPositions.IndexOf(playerBuildingEntity.TopLeftCoords);
                    if (index >= 0)
                    {
                        pivotIndex = index;
                        break;
                    }
                }

                if (pivotIndex >= 0)
                {
                    pOutput.Add(wallEntities[pivotIndex]);
                }

                for (int i = 0; i < wallEntities.Length; i++)
                {
                    if (i != pivotIndex)
                    {
                        pOutput.Add(wallEntities[i]);
                    }
                }
            }
            else
            {
                // Without rotation, the first wall's displacement sets the order. A negative x or
                // y gives array order, for example (-2,0) or (2,-2). Otherwise a positive x or y
                // gives reverse order, for example (2,0). With no displacement at all, nothing is
                // output.
                int deltaX = wallEntities[0].TopLeftCoords.x - initialPositions[0].x;
                int deltaY = wallEntities[0].TopLeftCoords.y - initialPositions[0].y;
                if (deltaX < 0 || deltaY < 0)
                {
                    for (int i = 0; i < wallEntities.Length; i++)
                    {
                        pOutput.Add(wallEntities[i]);
                    }
                }
                else if (deltaX > 0 || deltaY > 0)
                {
                    for (int i = wallEntities.Length - 1; i >= 0; i--)
                    {
                        pOutput.Add(wallEntities[i]);
                    }
                }
            }
        }

        private void EntitySelectedEventHandler(Point2D pPoint)
        {
            EditableBuildingManager editableManager = Manager as EditableBuildingManager;
            if (editableManager != null)
            {
                editableManager.SetSelectedBuilding(this);
            }
        }

        /// <summary>
        /// Saves the layout before the drag begins, when it is valid, so a later invalid drop has
        /// somewhere to return to.
        /// </summary>
        private void EntityPickedEventHandler()
        {
            if (CanPlaceWallRow())
            {
                SaveValidCoords();
            }

            IsPicked = true;

            EditableBuildingManager editableManager = Manager as EditableBuildingManager;
            if (editableManager != null)
            {
                foreach (var wallEntity in WallEntities)
                {
                    editableManager.UpdateGroundPlanes(IsPicked, wallEntity);
                }
            }

            UpdateHighlight();
        }

        /// <summary>
        /// Dropping commits the layout only if every wall can be placed; otherwise the whole row
        /// snaps back to the last valid layout.
        /// </summary>
        private void EntityDroppedEventHandler()
        {
            if (CanPlaceWallRow())
            {
                SaveValidCoords();
            }
            else
            {
                RevertToLastValidCoords();
            }

            IsPicked = false;

            UpdateHighlight();
        }

        /// <summary>
        /// Applies the drag delta to the row's top-left corner and rounds each coordinate down to
        /// an even value. For example, 7 becomes 6, and -3 becomes -4 because -3 &amp; 1 is 1. The
        /// move is ignored unless the rectangle passes Grid.IsRectangleInGrid.
        /// </summary>
        private void EntityMovedEventHandler(Point2D pBefore, Point2D pAfter)
        {
            Point2D deltaPosition = pAfter - pBefore;
            Point2D deltaPositionGrid = TopLeftCoords + deltaPosition;

            deltaPositionGrid.x = deltaPositionGrid.x - (deltaPositionGrid.x & 1);
            deltaPositionGrid.y = deltaPositionGrid.y - (deltaPositionGrid.y & 1);

            if (Grid.IsRectangleInGrid(new Rectangle(deltaPositionGrid, Size), 2))
            {
                TopLeftCoords = deltaPositionGrid;
                UpdateHighlight();
            }
        }

        /// <summary>
        /// Refreshes every wall's border highlight and ground plane from the selection and picked
        /// flags and from the current placement check.
        /// </summary>
        private void UpdateHighlight()
        {
            foreach (PlayerBuildingEntity wallEntity in WallEntities)
            {
                wallEntity.SelectableGraphics.HightLightGridBorders(IsSelected, CanPlaceWallRow());
                wallEntity.Graphics.UpdateGroundPlane(IsPicked, CanPlaceWallRow());
            }
        }

        /// <summary>
        /// Stops at the first wall that cannot be placed, using the no-build border. An empty row
        /// counts as placeable.
        /// </summary>
        private bool CanPlaceWallRow()
        {
            bool canPlace = true;
            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                canPlace &= Grid.CanPlaceGridEntity(wallEntity, BuildingConsts.NO_BUILD_BORDER);
                if (!canPlace)
                {
                    break;
                }
            }

            return canPlace;
        }

        private void HightLightGridBorders(Color p_Color)
        {
            RectangleRenderer rectangleRenderer = RectangleRenderer.instace;
            rectangleRenderer.enabled = true;
            rectangleRenderer.color = p_Color;

            Vector3 wallRowWorldPosition = GetWallRowWorldPosition();
            rectangleRenderer.rectangle.xMin = wallRowWorldPosition.x - Size.x * 0.5f * 0.5f;
            rectangleRenderer.rectangle.xMax = wallRowWorldPosition.x + Size.x * 0.5f * 0.5f;
            rectangleRenderer.rectangle.yMin = wallRowWorldPosition.z - Size.y * 0.5f * 0.5f;
            rectangleRenderer.rectangle.yMax = wallRowWorldPosition.z + Size.y * 0.5f * 0.5f;
        }

        /// <summary>
        /// Returns the average of the walls' scene-object positions.
        /// </summary>
        private Vector3 GetWallRowWorldPosition()
        {
            Vector3 position = Vector3.zero;
            foreach (var wall in wallEntities)
            {
                position += wall.SceneObject.transform.position;
            }

            position /= wallEntities.Length;

            return position;
        }

        private void OnTopLeftCoordsChanged()
        {
            if (TopLeftCoordsChanged != null)
            {
                TopLeftCoordsChanged(TopLeftCoords);
            }
        }

        /// <summary>
        /// Removes all TopLeftCoordsChanged subscribers.
        /// </summary>
        public void Dispose()
        {
            TopLeftCoordsChanged = null;
        }

        /// <summary>
        /// For a vertical row every wall shows its south piece, and for a horizontal row its east
        /// piece. The last wall shows neither, because it ends the row.
        /// </summary>
        private void UpdateWallRowEntityMeshesAfterRotation()
        {
            WallEntityHelper lastWallEntityHelper = null;
            for (int i = 0; i < wallEntities.Length; i++)
            {
                var wallEntityHelper = wallEntities[i].SceneObject.GetComponent<WallEntityHelper>();
                wallEntityHelper.ShowSouth(RowDirection == RowDirection.Vertical);
                wallEntityHelper.ShowEast(RowDirection == RowDirection.Horizontal);
                lastWallEntityHelper = wallEntityHelper;
            }

            lastWallEntityHelper.ShowSouth(false);
            lastWallEntityHelper.ShowEast(false);
        }
    }
}
