/*
 * Shows four move arrows, and for defendable buildings a range indicator, around the grid entity
 * selected in the editable building manager. Init must run first: it subscribes to the manager's
 * select and deselect events and creates the arrows and indicator hidden under the manager's
 * parent object. While an entity is selected, OnGridEntityMoved is hooked to the late-update event
 * so the arrows follow the entity every frame. Deselecting, cancelling a ghost or calling Dispose
 * unhooks it. Ghost buildings are shown through SelectGhostBuilding and CancelGhostBuilding
 * instead of the events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.Util;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BuildingSelectManager
	{
		private const float ARROW_OFFSET = 0.5f;
		private EditableBuildingManager buildingManager;

		private IGridEntity selectedEntity;

		/// <summary>
		/// Holds four arrows after Init. Index i is turned 90*i degrees about Y, and
		/// UpdateArrowPosition places index i on its own side of the entity.
		/// </summary>
		List<GameObject> arrowGroup;

		/// <summary>
		/// A single shared instance, reparented onto the selected building while shown and back
		/// onto the manager's parent object when hidden.
		/// </summary>
		private GameObject rangeIndicatorInstance;

		public BuildingSelectManager(EditableBuildingManager pBuildingManager)
		{
			buildingManager = pBuildingManager;
			selectedEntity = null;
		}

		public void Init()
		{
			buildingManager.BuildingSelectedEvent += OnBuildingSelected;
			buildingManager.BuildingDeselectedEvent += OnBuildingDeselected;
			
			GameObject arrowObject = (GameObject)Resources.Load ("Prefabs/Widgets/SelectionMoveArrow/SelectionMoveArrow");

			arrowGroup = new List<GameObject>();
			for (int i = 0; i < 4; i++)
			{
				arrowGroup.Add((GameObject)GameObject.Instantiate(arrowObject));
				arrowGroup[i].transform.parent = buildingManager.ParentObject.transform;
				arrowGroup[i].transform.localEulerAngles = new Vector3(0, 90 * i, 0);
				arrowGroup[i].transform.localPosition = Vector3.zero;
				arrowGroup[i].transform.localScale = Vector3.one;
				arrowGroup[i].SetActive(false);
			}

			GameObject rangeIndicatorPrefab = (GameObject)Resources.Load("Prefabs/Widgets/SelectionMoveArrow/RangeIndicator");
			rangeIndicatorInstance = (GameObject)GameObject.Instantiate(rangeIndicatorPrefab);
			rangeIndicatorInstance.transform.parent = buildingManager.ParentObject.transform;
			rangeIndicatorInstance.SetActive(false);
		}

		private void InitRangeIndicator()
		{
			GameObject rangeIndicatorPrefab = (GameObject)Resources.Load("Prefabs/Widgets/SelectionMoveArrow/RangeIndicator");
			rangeIndicatorInstance = (GameObject)GameObject.Instantiate(rangeIndicatorPrefab);
			rangeIndicatorInstance.transform.parent = buildingManager.ParentObject.transform;
			rangeIndicatorInstance.SetActive(false);
		}

		public void SelectGhostBuilding(BuildingGhostEntity ghostEntity)
		{
			selectedEntity = ghostEntity;
			MonoBehaviourUtility.Instance.OnLateUpdateEvent += OnGridEntityMoved;
			UpdateArrowPosition();
			foreach(GameObject arrow in arrowGroup)
			{
				arrow.SetActive(true);
			}
			ShowRangeIndicator(ghostEntity);
		}

		public void CancelGhostBuilding(BuildingGhostEntity ghostEntity)
		{
			selectedEntity = null;
			MonoBehaviourUtility.Instance.OnLateUpdateEvent -= OnGridEntityMoved;
			foreach(GameObject arrow in arrowGroup)
			{
				arrow.SetActive(false);
			}

			rangeIndicatorInstance.transform.parent = buildingManager.ParentObject.transform;
			rangeIndicatorInstance.SetActive(false);
		}

		/// <summary>
		/// Entities whose input is marked not movable are ignored. Buildings and wall rows become
		/// the arrow target; any other type leaves selectedEntity as it was, though the arrows are
		/// still switched on.
		/// </summary>
		private void OnBuildingSelected(object pSender, BuildingSelectionEventArgs pEventArgs)
		{
			if(!IsEntityMovable(pEventArgs.Entity))
				return;
			
			BuildingEntity selectedBuilding = pEventArgs.Entity as BuildingEntity;
			if(selectedBuilding != null)
			{
				selectedEntity = selectedBuilding;
				MonoBehaviourUtility.Instance.OnLateUpdateEvent += OnGridEntityMoved;
			}
			else
			{
				WallRowEntity selectedWall = pEventArgs.Entity as WallRowEntity;
				if(selectedWall != null)
				{
					selectedEntity = selectedWall;
					MonoBehaviourUtility.Instance.OnLateUpdateEvent += OnGridEntityMoved;
				}
				else
				{
					// don't know what this entity is might be a nondefendable building
				}
			}
			UpdateArrowPosition();
			foreach(GameObject arrow in arrowGroup)
			{
				arrow.SetActive(true);
			}

			// selectedBuilding is null for walls and other types, so only buildings can get a
			// range indicator.
			ShowRangeIndicator(selectedBuilding);
		}

		/// <summary>
		/// Hiding resets the arrows to the parent's origin and returns the range indicator to the
		/// manager's parent object, so it no longer follows a building.
		/// </summary>
		private void OnBuildingDeselected(object pSender, BuildingSelectionEventArgs pEventArgs)
		{
			if(!IsEntityMovable(pEventArgs.Entity))
				return;
			
			foreach(GameObject arrow in arrowGroup)
			{
				arrow.transform.localPosition = Vector3.zero;
				arrow.SetActive(false);
			}


			MonoBehaviourUtility.Instance.OnLateUpdateEvent -= OnGridEntityMoved;
			selectedEntity = null;
			rangeIndicatorInstance.transform.parent = buildingManager.ParentObject.transform;
			rangeIndicatorInstance.SetActive(false);
		}

		private void OnGridEntityMoved()
		{
			UpdateArrowPosition();
		}

		/// <summary>
		/// Starts from the top-left world point and adds half the entity's world size to reach its
		/// center, then grows the offset by one tile so the arrows sit outside the footprint. For
		/// example, with a world size of 2 by 2 and a TileSize of 0.5, the arrows end up 1 + 0.5 =
		/// 1.5 units from the center.
		/// </summary>
		private void UpdateArrowPosition()
		{
			if(selectedEntity != null)
			{
				Vector3 selectedEntityWorldPosition = GridUtil.TileCoordToWorldPoint(selectedEntity.TopLeftCoords, buildingManager.Grid, true, Vector3.zero);
				Vector3 positionOffset = GridUtil.TileSizeToWorldSize(selectedEntity.Size, buildingManager.Grid);
				positionOffset *= 0.5f;
				selectedEntityWorldPosition += positionOffset;
				positionOffset += new Vector3(buildingManager.Grid.TileSize.x, 0, buildingManager.Grid.TileSize.y);
				
				for (int i = 0; i < 4; i++)
				{
					switch (i)
					{
					// Case 0 goes toward -z, case 1 toward -x, case 2 toward +z and case 3 toward
					// +x.
					case 0:
						arrowGroup[i].transform.localPosition = new Vector3(selectedEntityWorldPosition.x, selectedEntityWorldPosition.y, selectedEntityWorldPosition.z - positionOffset.z);
						break;
					case 1:
						arrowGroup[i].transform.localPosition = new Vector3(selectedEntityWorldPosition.x - positionOffset.x, selectedEntityWorldPosition.y, selectedEntityWorldPosition.z);
						break;
					case 2:
						arrowGroup[i].transform.localPosition = new Vector3(selectedEntityWorldPosition.x, selectedEntityWorldPosition.y, selectedEntityWorldPosition.z + positionOffset.z);
						break;
					case 3:
						arrowGroup[i].transform.localPosition = new Vector3(selectedEntityWorldPosition.x + positionOffset.x, selectedEntityWorldPosition.y, selectedEntityWorldPosition.z);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Acts only for a building of level 0 or above whose level data is defendable with a
		/// positive range; otherwise the indicator is left as it is. When it acts, the indicator is
		/// parented to the building's scene object, lifted 0.04 units and scaled by the range in X
		/// and Y.
		/// </summary>
		private void ShowRangeIndicator(BuildingEntity pBuildingEntity)
		{
			if(pBuildingEntity != null)
			{
				if(pBuildingEntity.Level >= 0)
				{
					DefendableBuildingLevelData buildingLevelData = GameData.Instance.BuildingData.GetBuildingLevelData(pBuildingEntity.EntityData.ID, pBuildingEntity.Level) as DefendableBuildingLevelData;
					if(buildingLevelData != null)
					{
						if(buildingLevelData.Defense.Range > 0)
						{
							// The instance is null here only if Unity has destroyed it, for
							// example together with a scene object it was parented to; a fresh one
							// is then created.
							if (rangeIndicatorInstance == null)
							{
								InitRangeIndicator();
							}
							
							rangeIndicatorInstance.transform.parent = pBuildingEntity.SceneObject.transform;
							rangeIndicatorInstance.transform.localPosition = new Vector3(0, 0.04f, 0);
							rangeIndicatorInstance.transform.localScale = new Vector3(buildingLevelData.Defense.Range, buildingLevelData.Defense.Range, 1.0f);
							rangeIndicatorInstance.SetActive(true);
						}
					}
				}
			}
		}

		private Vector3 GetSelectedEntityCenterPosition()
		{
			Vector3 selectedEntityWorldPosition = GridUtil.TileCoordToWorldPoint(selectedEntity.TopLeftCoords, buildingManager.Grid, true, Vector3.zero);
			
			Vector3 positionOffset = GridUtil.TileSizeToWorldSize(selectedEntity.Size, buildingManager.Grid);
			positionOffset *= 0.5f;
			selectedEntityWorldPosition += positionOffset;
			return selectedEntityWorldPosition;
		}

		/// <summary>
		/// Only player buildings can be non-movable; any other entity, including null, counts as
		/// movable.
		/// </summary>
		private bool IsEntityMovable(ISelectableBuildingEntity entity)
		{
			PlayerBuildingEntity playerBuilding = entity as PlayerBuildingEntity;
			if(playerBuilding != null && !playerBuilding.EntityInput.isMovable)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Clear only hides the arrows and forgets the selection; the late-update handler and the
		/// range indicator are left untouched.
		/// </summary>
		public void Clear()
		{
			selectedEntity = null;
			for (int i = 0; i < 4; i++)
			{
				if (arrowGroup[i] != null)
				{
					arrowGroup[i].gameObject.SetActive(false);
				}
				
			}
		}

		/// <summary>
		/// Removes the manager and late-update subscriptions and releases the arrow list, so Init
		/// must run again before arrows can be shown.
		/// </summary>
		public void Dispose()
		{
			buildingManager.BuildingSelectedEvent -= OnBuildingSelected;
			buildingManager.BuildingDeselectedEvent -= OnBuildingDeselected;
			MonoBehaviourUtility.Instance.OnLateUpdateEvent -= OnGridEntityMoved;
			selectedEntity = null;
			
			arrowGroup.Clear();
			arrowGroup = null;
		}
	}
}
