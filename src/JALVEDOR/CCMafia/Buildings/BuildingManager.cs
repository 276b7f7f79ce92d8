using System;
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.Buildings
{
    /// <summary>
    /// Registry of building entities for one grid and parent scene object, keyed by index id.
    /// RegisterBuildingEntity stores an entity, raises BuildingRegisteredEvent and adds one
    /// Building asset to the LoadingManager. OnBuildingCreated raises BuildingCreatedEvent and
    /// removes one. Type lookups scan the whole table, comparing the entity data ID. ShowDefendArea
    /// either renders the grid's defend area into a texture and broadcasts it, or broadcasts null
    /// and hides every building's ground plane area. Clear disposes all entities; Dispose also
    /// drops the table and all event subscribers.
    /// </summary>
    public class BuildingManager
    {

        /// <summary>
        /// Maps each building's index id to its entity.
        /// </summary>
        protected Dictionary<int, BuildingEntity> buildingsTable;

        public BuildingManager(Grid pGrid, GameObject pParentObject)
        {
            // Starts with room for 100 entries; the dictionary grows beyond that as needed.
            this.buildingsTable = new Dictionary<int, BuildingEntity>(100);

            this.Grid = pGrid;

            this.ParentObject = pParentObject;
        }

        public Grid Grid
        {
            get;
            private set;
        }

        public GameObject ParentObject
        {
            get;
            protected set;
        }

        protected void RegisterBuildingEntity(BuildingEntity pEntity)
        {
            // The indexer replaces any entity already stored under the same id without disposing
            // it, and the registration event and loading count still run.
            this.buildingsTable[pEntity.IndexId] = pEntity;
            this.OnBuildingRegistered(pEntity);
        }

        public BuildingEntity GetRegisteredBuildingEntity(int pBuildingId)
        {
            // An id that is not registered yields null instead of throwing.
            if (!this.buildingsTable.ContainsKey(pBuildingId))
            {
                return null;
            }

            return this.buildingsTable[pBuildingId];
        }

        /// <summary>
        /// A linear scan that counts entities whose data ID equals the argument; returns 0 when
        /// none match.
        /// </summary>
        public int GetBuildingTypeCount(int pBuildingId)
        {
            Dictionary<int, BuildingEntity>.Enumerator counter = this.buildingsTable.GetEnumerator();
            int result = 0;

            while (counter.MoveNext())
            {
                if (pBuildingId == counter.Current.Value.EntityData.ID)
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// The enum is cast to int and compared with data IDs; when several match, the one returned
        /// depends on dictionary enumeration order.
        /// </summary>
        public BuildingEntity GetFirstBuildingOfType(JALVEDOR.CCMafia.Data.BuildingDataBag.BuildingType pBuildingType)
        {
            Dictionary<int, BuildingEntity>.Enumerator enumerator = this.buildingsTable.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if ((int)pBuildingType == enumerator.Current.Value.EntityData.ID)
                {
                    return enumerator.Current.Value;
                }
            }

            return null;
        }

        #region Events

        public event EventHandler<BuildingManagerEventArgs> BuildingCreatedEvent;

        public event EventHandler<BuildingManagerEventArgs> BuildingRegisteredEvent;

        protected void OnBuildingCreated(BuildingEntity pEntity)
        {
            BuildingManagerEventArgs args = new BuildingManagerEventArgs(pEntity);

            if (this.BuildingCreatedEvent != null)
            {
                this.BuildingCreatedEvent(this, args);
            }

            // The loading count is adjusted only when a LoadingManager instance exists.
            if (JALVEDOR.GameContext.LoadingManager.Instance != null)
            {
                JALVEDOR.GameContext.LoadingManager.Instance.RemoveAssetFromLoading(JALVEDOR.CCMafia.SharedData.LoadingAssetType.Building);
            }
        }

        protected void OnBuildingRegistered(BuildingEntity pEntity)
        {
            BuildingManagerEventArgs args = new BuildingManagerEventArgs(pEntity);

            if (this.BuildingRegisteredEvent != null)
            {
                this.BuildingRegisteredEvent(this, args);
            }

            if (JALVEDOR.GameContext.LoadingManager.Instance != null)
            {
                JALVEDOR.GameContext.LoadingManager.Instance.AddAssetToLoading(JALVEDOR.CCMafia.SharedData.LoadingAssetType.Building);
            }
        }

        #endregion

        public void ShowDefendArea(bool pIsShowDefendArea)
        {
            if (pIsShowDefendArea)
            {
                bool[][] defendArea = this.Grid.GetDefendArea();

                // Texture size follows the grid size, and the loops below index the area as [x][y]
                // pixels.
                Texture2D defendAreaTexture = new Texture2D(this.Grid.Size.x, this.Grid.Size.y);
                defendAreaTexture.filterMode = FilterMode.Point;
                // Cells flagged true in the defend area are painted light grey, the rest white.
                Color safeColor = new Color(0.75f, 0.75f, 0.75f);
                for (int x = 0; x < defendArea.Length; x++)
                {
                    for (int y = 0; y < defendArea[x].Length; y++)
                    {
                        if (defendArea[x][y])
                        {
                            defendAreaTexture.SetPixel(x, y, safeColor);
                        }
                        else
                        {
                            defendAreaTexture.SetPixel(x, y, Color.white);
                        }
                    }
                }
                // Apply uploads the SetPixel changes to the texture before it is broadcast.
                defendAreaTexture.Apply();

                NC.NotificationCenter.Instance.Notify<Texture2D, bool>("JALVEDOR.NC.Manager.Building.SHOW_DEFEND_AREA", defendAreaTexture, pIsShowDefendArea);
            }
            else
            {
                // Hiding sends a null texture and then turns off every building's ground plane
                // area.
                NC.NotificationCenter.Instance.Notify<Texture2D, bool>("JALVEDOR.NC.Manager.Building.SHOW_DEFEND_AREA", null, pIsShowDefendArea);
                foreach (BuildingEntity building in this.buildingsTable.Values)
                {
                    if (building.Graphics != null && building.Graphics.GroundPlane != null)
                    {
                        building.Graphics.GroundPlane.ShowArea(false);
                    }
                }
            }
        }

        #region Dispose and Clear

        public virtual void Dispose()
        {
            this.Clear();

            // Clear runs before the table is nulled, so entities are disposed first; a later Clear
            // then does nothing because of its null check.
            this.buildingsTable = null;

            // Dropping the handlers releases all subscribers to both events.
            this.BuildingCreatedEvent = null;
            this.BuildingRegisteredEvent = null;
        }

        public virtual void Clear()
        {
            if (this.buildingsTable != null)
            {
                foreach (BuildingEntity building in this.buildingsTable.Values)
                {
                    // Every entity is disposed before the table is emptied, so cleared buildings
                    // are not just left in the scene.
                    building.Dispose();
                }

                this.buildingsTable.Clear();
            }
        }

        #endregion
    }

    #region BuildingEvent Subclass

    /// <summary>
    /// Carries the building entity for BuildingCreatedEvent and BuildingRegisteredEvent.
    /// </summary>
    public class BuildingManagerEventArgs : System.EventArgs
    {
        internal BuildingManagerEventArgs(BuildingEntity bEntity)
        {
            this.Entity = bEntity;
        }

        public BuildingEntity Entity { get; private set; }
    }

    #endregion
}
