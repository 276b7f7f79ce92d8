/*
 * Represents one placed building on a grid. It holds the building's data record, level, top-left
 * cell and an optional scene object, and it registers itself with the manager's grid when
 * constructed. The footprint side length is derived from the data's Lattice1 and Lattice2 whenever
 * EntityData is assigned, and the graphics component is sized with the same formula. Moves go
 * through the TopLeftCoords setter, which raises TopLeftCoordsChanged. Dispose destroys the scene
 * object and drops those listeners.
 */
using System;
using UnityEngine;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BuildingEntity : IGridEntity
	{
        public event Action<Point2D> TopLeftCoordsChanged;
        
        private BaseBuildingData entityData;
        private Point2D topLeftCoords;
        private Point2D size;
        
        /// <summary>
        /// Order matters here. CurrentGrid and EntityData must be set before SetSceneObject, which
        /// passes the grid and Lattice values to the graphics. SetToGrid runs last so the grid
        /// receives a fully set up entity. Because SetToGrid is virtual and called here, an
        /// override runs before any derived constructor body.
        /// </summary>
        public BuildingEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject)
        {
            IndexId = pIndexId;
            Manager = pBuildingMan;
			CurrentGrid = pBuildingMan.Grid;
            EntityData = pEntityData;
            
            TopLeftCoords = pTopLeftCoord;
            Level = pLevel;
            
            // Uses Lattice2 for both coordinates of the first point and Lattice1 for the second.
            // It depends only on the data and is not updated by the TopLeftCoords or EntityData
            // setters.
            NonWalkableArea = new Rectangle(new Point2D(entityData.Lattice2, entityData.Lattice2), new Point2D(entityData.Lattice1, entityData.Lattice1));
            
            if (pInstantiatedObject != null)
            {
                SetSceneObject(pInstantiatedObject);
            }
            SetToGrid();
        }
        
        public Point2D Size
        {
            get { return size; }
            private set { size = value; }
        }
        
        public Point2D TopLeftCoords
        {
            get { return topLeftCoords; }
            // Every assignment raises TopLeftCoordsChanged, even when the value is unchanged.
            set
            {
                topLeftCoords = value;
                OnTopLeftCoordsChanged();
            }
        }
        
        public bool IsPicked { get; protected set; }
		public Rectangle NonWalkableArea { get; private set; }
        public int DefendRange { get { return EntityData.Lattice3; } }
		public Grid CurrentGrid { get; set; }
		public BuildingManager Manager { get; set; }
        public int Level { get; set; }
        public BuildingEntityGraphics Graphics { get; private set; }
        public int IndexId { get; set; }
        
        public BaseBuildingData EntityData
        {
            get
            {
                return entityData;
            }
            set
            {
                entityData = value;
                // The side is Lattice2 twice plus Lattice1; for example, Lattice2 = 1 and Lattice1
                // = 3 give a 5 by 5 size.
                Size = new Point2D(entityData.Lattice2 * 2 + entityData.Lattice1, entityData.Lattice2 * 2 + entityData.Lattice1);
            }
        }
        
        public GameObject SceneObject { get; protected set; }
        
        protected virtual void SetToGrid()
        {
            CurrentGrid.AddGridEntity(this);
        }

        public virtual void SetSceneObject(GameObject pSceneObject)
        {
            SceneObject = pSceneObject;
            
            Graphics = pSceneObject.GetComponent<BuildingEntityGraphics>();
            // Without a BuildingEntityGraphics component, Graphics stays null and the object is
            // only stored, so code reading Graphics must allow for null.
            if (Graphics == null)
            {
                return;
            }
            
            Graphics.Init(new Point2D(entityData.Lattice2 * 2 + entityData.Lattice1, entityData.Lattice2 * 2 + entityData.Lattice1), CurrentGrid);
            Graphics.UpdatePosition(TopLeftCoords);
        }
        
        private void OnTopLeftCoordsChanged()
        {
            if (TopLeftCoordsChanged != null)
            {
                TopLeftCoordsChanged(TopLeftCoords);
            }
        }
        
        public bool IsWall()
        {
            // The type is looked up from the data ID each time rather than stored on the entity.
            BuildingDataBag.BuildingType aType = BuildingDataBag.GetBuildingType(EntityData.ID);
            return aType == BuildingDataBag.BuildingType.Wall;
        }
        
        public bool IsTownHall()
        {
            return BuildingDataBag.GetBuildingType(EntityData.ID) == BuildingDataBag.BuildingType.TownHall;
        }

        public virtual void Dispose()
        {
            if (SceneObject != null)
            {
                GameObject.Destroy(SceneObject);
            }
            
            // Drops all subscribers so that none is called or kept reachable through this entity.
            TopLeftCoordsChanged = null;
        }
    }
}
