/*
 * Adds building selection and move handling on top of BuildingManager, keeping at most one
 * selected building at a time. Each select, deselect or move is reported through C# events on this
 * manager. For player buildings it is also sent as a NotificationCenter message carrying a
 * BuildingInfo snapshot. Clicks on a registered ground collider clear the selection, and picking a
 * building up toggles the ground-plane areas of the other buildings. The helper managers are
 * created in the constructor and released in Dispose.
 */
using System;
using JALVEDOR.NC;
using static JALVEDOR.NC.Manager.BuildingManagerNotification;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	public class EditableBuildingManager : BuildingManager
	{
		//FIELDS
		//---EVENTS----
		public event EventHandler<BuildingManagerEventArgs> BuildingMovedEvent;
		public event EventHandler<BuildingSelectionEventArgs> BuildingSelectedEvent;
		public event EventHandler<BuildingSelectionEventArgs> BuildingDeselectedEvent;

		//---PUBLIC-PRIVATE----
		protected ISelectableBuildingEntity selectedBuilding;

		//---PROTECTED/PRIVATE----
		protected WallRowManager wallRowManager;
		protected BuildingSelectManager buildingSelectManager;
		
		protected GroundCollider groundPlane;

		/// <summary>
		/// The helpers receive this manager as their owner, so they are built only after the base
		/// constructor has run.
		/// </summary>
		public EditableBuildingManager(Grid pGrid, GameObject pParent) : base(pGrid, pParent)
		{
			wallRowManager = new WallRowManager(this);
			wallRowManager.Init();
			buildingSelectManager = new BuildingSelectManager(this);
			buildingSelectManager.Init();
			selectedBuilding = null;
		}

		//METHODS
		//---PUBLIC-METHODS-INTERNAL-------------
		//--VIRTUAL-METHODS---

		public virtual void SetSelectedBuilding(ISelectableBuildingEntity pBuilding)
		{
			// Reselecting the same building skips the deselect step but still repeats the selected
			// callback, event and notification. pBuilding must not be null, because
			// BuildingSelected is called on it.
			if (pBuilding != selectedBuilding)
			{
				DeselectBuilding();
			}

			selectedBuilding = pBuilding;
			selectedBuilding.BuildingSelected(this, true);
			OnBuildingSelected(selectedBuilding);
			PlayerBuildingEntity aPlayerBuilding = pBuilding as PlayerBuildingEntity;
			if(aPlayerBuilding != null)
			{
				NotifyBuildingSelection(aPlayerBuilding);
			}
        }

		public virtual void DeselectBuilding()
		{
			if (selectedBuilding != null)
			{
				selectedBuilding.BuildingSelected(this, false);
				OnBuildingDeselected(selectedBuilding);
				PlayerBuildingEntity aPlayerBuilding = selectedBuilding as PlayerBuildingEntity;
				if(aPlayerBuilding != null)
				{
					NotifyBuildingDeselection(aPlayerBuilding);
				}
				selectedBuilding = null;
			}
		}
		
		/// <summary>
		/// Requires a current selection, because that building is told about being picked first.
		/// While picking, every other building with a ground plane shows its area and pBuilding is
		/// skipped. On release, all areas are hidden, pBuilding included.
		/// </summary>
		public void UpdateGroundPlanes(bool pIsPicked, BuildingEntity pBuilding = null)
		{
			selectedBuilding.BuildingPicked(pIsPicked);

			if(pIsPicked)
			{
				foreach(BuildingEntity aBuilding in buildingsTable.Values)
				{
					if (aBuilding != pBuilding && aBuilding.Graphics.GroundPlane != null)
					{
						aBuilding.Graphics.GroundPlane.ShowArea(true);
					}
				}
			}
			else
			{
				foreach(BuildingEntity aBuilding in buildingsTable.Values)
				{
					if(aBuilding.Graphics.GroundPlane != null)
					{
						aBuilding.Graphics.GroundPlane.ShowArea(false);
					}
				}
			}
		}

		public virtual void BuildingMoved(ISelectableBuildingEntity pBuilding)
		{
			// A selectable that is not a BuildingEntity reaches the event args as null and sends
			// no notification.
			BuildingEntity aBuilding = pBuilding as BuildingEntity;
			OnBuildingMoved(aBuilding);
			PlayerBuildingEntity aPlayerBuilding = aBuilding as PlayerBuildingEntity;
			if(aPlayerBuilding != null)
			{
				NotifyBuildingMovement(aPlayerBuilding);
			}
		}

		public void UpdateGroundCollider(GroundCollider pGroundCollider)
		{
			groundPlane = pGroundCollider;
			// A click on this ground then clears the current selection.
			pGroundCollider.GroundClickedCallback += OnGroundClickedCB;
		}
		
		private void OnGroundClickedCB()
		{
			DeselectBuilding();
		}

		//---PROTECTED/PRIVATE-METHODS-----------
		protected void OnBuildingMoved(BuildingEntity pEntity)
		{
			BuildingManagerEventArgs aEvent = new BuildingManagerEventArgs(pEntity);
			if (BuildingMovedEvent != null)
			{
				BuildingMovedEvent(this, aEvent);
			}
		}

		protected void OnBuildingSelected(ISelectableBuildingEntity pEntity)
		{
			BuildingSelectionEventArgs aEvent = new BuildingSelectionEventArgs(pEntity);
			if (BuildingSelectedEvent != null)
			{
				BuildingSelectedEvent(this, aEvent);
			}
		}

		protected void OnBuildingDeselected(ISelectableBuildingEntity pEntity)
		{
			BuildingSelectionEventArgs aEvent = new BuildingSelectionEventArgs(pEntity);
			if (BuildingDeselectedEvent != null)
			{
				BuildingDeselectedEvent(this, aEvent);
			}
		}
		
		protected void NotifyBuildingSelection(PlayerBuildingEntity pBuilding)
		{
			BuildingInfo aBuildingInfo = this.ExtractBuidilingNotificationInfo(pBuilding);
			NotificationCenter.Instance.Notify<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", aBuildingInfo);
		}
		
		protected void NotifyBuildingDeselection(PlayerBuildingEntity pBuilding)
		{
			BuildingInfo aBuildingInfo = this.ExtractBuidilingNotificationInfo(pBuilding);
			NotificationCenter.Instance.Notify<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", aBuildingInfo);
		}
		
		protected void NotifyBuildingMovement(PlayerBuildingEntity pBuilding)
		{
			BuildingInfo aBuildingInfo = this.ExtractBuidilingNotificationInfo(pBuilding);
			NotificationCenter.Instance.Notify<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_MOVED", aBuildingInfo);
		}
		
		/// <summary>
		/// SceneObject must be set, since its transform is read. RemainingUpgradeTime comes from
		/// the player building subclass.
		/// </summary>
		protected BuildingInfo ExtractBuidilingNotificationInfo(PlayerBuildingEntity pBuilding)
		{
				BuildingInfo aInfo = new BuildingInfo();
				aInfo.indexId = pBuilding.IndexId;
				aInfo.level = pBuilding.Level;
				aInfo.data = pBuilding.EntityData;
				aInfo.remainingUpgradeTime = pBuilding.RemainingUpgradeTime;
	            aInfo.transform = pBuilding.SceneObject.transform;
	            aInfo.topLeftCoords = pBuilding.TopLeftCoords;
				
				return aInfo;
		}
		
		//---OVERRIDEN-METHODS-------------------
		public override void Clear ()
		{
			// Only the reference is dropped, so no deselection event or notification fires for the
			// building that was selected.
			base.Clear ();
			selectedBuilding = null;
			buildingSelectManager.Clear();
		}
		
		public override void Dispose ()
		{
			// After base cleanup, the helpers are disposed and released, and every event
			// subscriber is dropped.
			base.Dispose ();
			selectedBuilding = null;
			wallRowManager.Dispose();
			wallRowManager = null;
			buildingSelectManager.Dispose();
			buildingSelectManager = null;
			
			BuildingMovedEvent = null;
			BuildingSelectedEvent = null;
			BuildingDeselectedEvent = null;
		}
	}
}
