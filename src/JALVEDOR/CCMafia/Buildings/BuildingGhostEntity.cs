using System;
using JALVEDOR.CCMafia.SharedData;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Preview building that follows drag input without taking grid cells, since SetToGrid does
	/// nothing. The constructor wires the input component's move, pick and drop events, sets up
	/// selection graphics, and checks whether the starting spot is placeable. A move snaps the
	/// top-left corner to even coordinates and is applied only if the new rectangle stays inside
	/// the grid border. The resulting TopLeftCoordsChanged event recomputes validity, which is
	/// broadcast only when it changes, and redraws position, selection tint and ground plane.
	/// </summary>
	public class BuildingGhostEntity : BuildingEntity, ISelectableBuildingEntity
    {
        private bool isValidPosition;

        public BuildingGhostEntity(int pIndexId, BuildingManager pBuildingMan, Data.BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject)
            : base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            this.EntityInput = pInstantiatedObject.GetComponent<BuildingEntityInput>();
            if (this.EntityInput != null)
            {
                // The input component gets the same grid this entity uses.
                this.EntityInput.CurrentGrid = this.CurrentGrid;
                this.EntityInput.EntityMoved += new System.Action<Point2D, Point2D>(this.EntityMovedEventHandler);
                this.EntityInput.EntityPicked += new System.Action(this.EntityPickedEventHandler);
                this.EntityInput.EntityDropped += new System.Action(this.EntityDroppedEventHandler);
            }
            this.SelectableGraphics = pInstantiatedObject.GetComponent<SelectableBuildingGraphics>();
            if (this.SelectableGraphics != null)
            {
                this.SelectableGraphics.Init(this.Size);
            }

            // Every accepted move raises this event, so validity and graphics are refreshed after
            // each move.
            this.TopLeftCoordsChanged += new Action<Point2D>(this.TopLeftCoordsEventChanged);

            this.EntityInput.BehaveAsSelected(true);

            // Set on the field, not the property, so no validity notification is sent for the
            // starting value.
            this.isValidPosition = this.CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER); ; 
            this.IsPicked = false;

            this.UpdateGraphics();
        }

        public BuildingEntityInput EntityInput { get; private set; }
        public SelectableBuildingGraphics SelectableGraphics { get; private set; }

        protected override void SetToGrid()
        {
            // Do nothing. This building is just a ghost of the actual one
        }

        /// <summary>
        /// Empty interface members: the ghost ignores selection and pick calls from the manager.
        /// </summary>
        public void BuildingSelected(BuildingManager pManager, bool pSelected)
        {

        }

        public void BuildingPicked(bool pPicked)
        {

        }

        #region Encapsulation

        private bool IsValidPosition 
        { 
            get
            {
                return this.isValidPosition;
            }
            set
            {
                // Unchanged values return early, so the notification fires only when validity
                // actually flips.
                if (value == this.isValidPosition)
                {
                    return;
                }
                this.isValidPosition = value;
                NC.NotificationCenter.Instance.Notify<bool>("JALVEDOR.NC.Manager.Building.GHOST_BUILDING_VALID_POSITION_UPDATE", this.isValidPosition);
            }
        }

        #endregion
        #region Events

        private void TopLeftCoordsEventChanged(Point2D pNewCoord)
        {
            // Validity is recomputed before the redraw so the graphics use the new value.
            this.IsValidPosition = this.CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER);
            this.UpdateGraphics();
        }

        private void EntityMovedEventHandler(Point2D pBefore, Point2D pAfter)
        {
            // Example: a drag from (10,10) to (13,12) gives displacement (3,2); top-left (4,6)
            // becomes (7,8), and snapping turns it into (6,8).
            Point2D displacement = pAfter - pBefore;

            Point2D newTopLeftCoord = this.TopLeftCoords + displacement;
            // Odd is corrected to even since a building coordinate is typically odd (e.g. 1,3,5) while the grid starts at even (e.g. 0,2,4)
            newTopLeftCoord.x -= newTopLeftCoord.x & 1;
            newTopLeftCoord.y -= newTopLeftCoord.y & 1;

            Rectangle newPosition = new Rectangle(newTopLeftCoord, this.Size);
            // Only move the building if its new rectangle is inside the grid
            if (this.CurrentGrid.IsRectangleInGrid(newPosition, BuildingConsts.NO_BUILD_BORDER))
            {
                // A rejected move leaves the coordinates unchanged, so the ghost stops at the
                // border without being clamped.
                this.TopLeftCoords = newTopLeftCoord;
            }
        }

        private void EntityPickedEventHandler()
        {
            // Picking and dropping only switch IsPicked and redraw; the position is left as it is.
            this.IsPicked = true;
            this.UpdateGraphics();
        }

        private void EntityDroppedEventHandler()
        {
            this.IsPicked = false;
            this.UpdateGraphics();
        }


        #endregion
        #region Graphics Updating

        /// <summary>
        /// Position is updated first, then the selection tint and ground plane, which both show the
        /// current IsValidPosition.
        /// </summary>
        protected void UpdateGraphics()
        {
            this.UpdateGraphicsPosition();
            this.UpdateGraphicsSelection();
            this.UpdateGraphicsGroundPlane();
        }

        private void UpdateGraphicsPosition()
        {
            this.Graphics.UpdatePosition(this.TopLeftCoords);
        }

        private void UpdateGraphicsSelection()
        {
            if (this.SelectableGraphics != null)
            {
                // The ghost is always drawn as selected, tinted by whether its spot is valid.
                this.SelectableGraphics.UpdateSelection(true, this.IsValidPosition);
            }
        }

        private void UpdateGraphicsGroundPlane()
        {
            this.Graphics.UpdateGroundPlane(this.IsPicked, this.IsValidPosition);
        }

        #endregion
    }
}
