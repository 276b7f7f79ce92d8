/*
 * Makes a placed building movable. The building's input component reports select, pick, move and
 * drop, and this class turns those reports into grid coordinates, remembered valid positions,
 * ground-plane updates on the editable manager, and refreshed graphics and sounds. The last
 * position that passed the placement check with the no-build border is kept, so that deselecting,
 * or dropping on an invalid spot, snaps the building back there. It also tracks the remaining
 * upgrade time against a timestamp. On a level-up it loads and swaps in the new model
 * asynchronously.
 */
using System;
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Buildings {
	/** A movable building implementation with additional available features. */
	public class PlayerBuildingEntity : BuildingEntity , ISelectableBuildingEntity {

		/* Fields */

		private int upgradeTimeStamp;
		/// <summary>
		/// Duration in seconds as of upgradeTimeStamp. RemainingUpgradeTime derives the live value
		/// from the two fields.
		/// </summary>
		private int upgradeTime;
		
		/// <summary>
		/// Position restored on deselect or on an invalid drop. It is only updated while the
		/// current position passes CanPlaceGridEntity.
		/// </summary>
		private Point2D lastValidCoords;
		
		/* Properties */

		public BuildingEntityInput EntityInput { get; private set; }
		public SelectableBuildingGraphics SelectableGraphics { get; private set; }

		/* Used to know if the building is currently being manipulated. */
		public bool IsSelected { get; private set; }
		/* Used to know if the building is currently listening to input events. */
		public bool IsListeningInput { get; private set; }

		/* Events */
		public event Action<PlayerBuildingEntity> BuildingUpgraded;


		/* Methods */

		public PlayerBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, int pRemainingUpgradeTime, Point2D pTopLeftCoord, GameObject pInstantiatedObject)
		: base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject) {
			// The starting position becomes the fallback even if it has not been checked for
			// placement.
			lastValidCoords = TopLeftCoords;
			RemainingUpgradeTime = pRemainingUpgradeTime;
			// Every coordinate change refreshes the graphics and plays the valid-move or
			// invalid-move sound. Dispose removes this subscription.
			TopLeftCoordsChanged += TopLeftCoordsEventChanged;
			IsPicked = false;
		}

		/* Sets an object as this building's graphical representation.
         * Specifically used for this building type to provide movement support. */
		public override void SetSceneObject(GameObject pSceneObject) {
			base.SetSceneObject(pSceneObject);
			EntityInput = pSceneObject.GetComponent<BuildingEntityInput>();
			// Reset before subscribing, because ListenToInput acts only when the requested state
			// differs. Without the reset, a second scene object's input component would never be
			// subscribed.
			IsListeningInput = false;
			if (EntityInput != null) {
				EntityInput.CurrentGrid = CurrentGrid;
				ListenToInput(true);
			}
			SelectableGraphics = pSceneObject.GetComponent<SelectableBuildingGraphics>();
			if (SelectableGraphics != null) {
				SelectableGraphics.Init(Size);
			}
		}

		/* Activates or deactivates reacting to the input through delegation. */
		public void ListenToInput(bool pListen) {
			// The state comparison keeps repeated calls from adding the same handlers twice.
			if (EntityInput != null && IsListeningInput != pListen) {
				if (pListen) {
					EntityInput.EntityMoved += EntityMovedEventHandler;
					EntityInput.EntitySelected += EntitySelectedEventHandler;
					EntityInput.EntityPicked += EntityPickedEventHandler;
					EntityInput.EntityDropped += EntityDroppedEventHandler;
				} else {
					EntityInput.EntityMoved -= EntityMovedEventHandler;
					EntityInput.EntitySelected -= EntitySelectedEventHandler;
					EntityInput.EntityPicked -= EntityPickedEventHandler;
					EntityInput.EntityDropped -= EntityDroppedEventHandler;
				}
				IsListeningInput = pListen;
			}
		}

		public virtual void BuildingSelected(BuildingManager pManager, bool pSelected) {
			// Selection changes coming from a different manager are ignored. EntityInput must be
			// non-null here, because it is used without a check.
			if (pManager == Manager) {
				/* Update the moveable state of the building. */
				IsSelected = pSelected;
				EntityInput.BehaveAsSelected(IsSelected);
				if (IsSelected) {
					// Set the required variables.
					if (CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER)) {
						lastValidCoords = TopLeftCoords;
					}

					// Play edit SFX
					if (Graphics.SoundFXPlayer != null) {
						Graphics.SoundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnSelect);
					}
				} else {
					// On deselect the order matters: pick state and ground planes are cleared
					// first, then the building returns to its last valid spot before the graphics
					// refresh.
					IsPicked = false;
					SetSelectionPlanes();
					TopLeftCoords = lastValidCoords;

					if (Graphics.EffectPlayer != null) {
						Graphics.EffectPlayer.OnBuildingPlaced();
					}

					// Play place SFX
					if (Graphics.SoundFXPlayer != null) {
						Graphics.SoundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnPlace);
					}
				}

				UpdateGraphics();
			}
		}

		private void SetSelectionPlanes() {
			var man = Manager as EditableBuildingManager;
			if (man != null) {
				man.UpdateGroundPlanes(IsPicked, this);
			}
		}

		/// <summary>
		/// Takes the entity out of the grid while it is picked and adds it back when it is
		/// released.
		/// </summary>
		public void BuildingPicked(bool pPicked) {
			if (pPicked) {
				CurrentGrid.RemoveGridEntity(this);
			} else {
				CurrentGrid.AddGridEntity(this);
			}
		}

		/* *** Handlers *** */

		private void TopLeftCoordsEventChanged(Point2D pNewCoord) {
			UpdateGraphics();
			if (Graphics.SoundFXPlayer != null) {
				if (CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER)) {
					Graphics.SoundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnValidMove);
				} else {
					Graphics.SoundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnInvalidMove);
				}
			}
		}

		private void EntitySelectedEventHandler(Point2D pPoint) {
			var man = Manager as EditableBuildingManager;
			if (man != null) {
				man.SetSelectedBuilding(this);
			}
		}

		private void EntityPickedEventHandler() {
			// Remember the pre-drag position as the fallback before the building starts moving.
			if (CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER)) {
				lastValidCoords = TopLeftCoords;
			}
			IsPicked = true;
			SetSelectionPlanes();
			UpdateGraphics();
		}

		private void EntityDroppedEventHandler() {
			// A valid drop becomes the new fallback. An invalid one reverts to the previous
			// fallback before the manager is told about the move.
			if (CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER)) {
				if (CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER)) {
					lastValidCoords = TopLeftCoords;
				}
			} else {
				TopLeftCoords = lastValidCoords;
			}
			IsPicked = false;
			var man = Manager as EditableBuildingManager;
			if (man != null) {
				man.BuildingMoved(this);
				man.UpdateGroundPlanes(IsPicked, this);
			}
			UpdateGraphics();
		}

		/// <summary>
		/// Applies the pointer delta to the current corner, then clears bit 0 so that coordinates
		/// are always even. Example: corner (10,6), before (3,3), after (4,6) gives a delta of
		/// (1,3), then (11,9), which becomes (10,8). The move is discarded unless the rectangle
		/// passes IsRectangleInGrid with 2.
		/// </summary>
		private void EntityMovedEventHandler(Point2D pBefore, Point2D pAfter) {
			Point2D delta = pAfter-pBefore;
			Point2D newCoords = TopLeftCoords + delta;

			// Make sure that we hit the "corner"
			newCoords.x = (int)newCoords.x & ~((int)1);
			newCoords.y = (int)newCoords.y & ~((int)1);
			if (CurrentGrid.IsRectangleInGrid(new Rectangle(newCoords, Size), 2)) {
				TopLeftCoords = newCoords;
			}
		}

		/* *** Private methods *** */

		private void UpdateGraphics() {
			// Position first, then the selection and ground-plane visuals, which both re-run the
			// placement check at that position.
			UpdateGraphicsPosition();
			UpdateGraphicsSelection();
			UpdateGraphicsGroundPlane();
		}

		private void UpdateGraphicsPosition() {
			Graphics.UpdatePosition(TopLeftCoords);
		}

		private void UpdateGraphicsSelection() {
			if (SelectableGraphics != null) {
				SelectableGraphics.UpdateSelection(IsSelected, CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER));
			}
		}

		private void UpdateGraphicsGroundPlane() {
			Graphics.UpdateGroundPlane(IsPicked, CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER));
		}

		/* *** Update handlers *** */

		public void PlayUpgradeEffects() {
			if (Graphics.EffectPlayer != null) {
				Graphics.EffectPlayer.OnBuildingUpgraded();
			}

			// Play upgrade SFX
			if (Graphics.SoundFXPlayer != null) {
				Graphics.SoundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnUpgrade);
			}
		}

		private void OnBuildingUpgradedEvent() {
			if (BuildingUpgraded != null) {
				BuildingUpgraded(this);
			}
		}

		/// <summary>
		/// Level and upgrade time change at once, but the model swap happens only when the asset
		/// callback delivers a non-null object. The old scene object is then destroyed, the new one
		/// is parented under the manager's object, and SetSceneObject re-wires input before the
		/// effects, notification and BuildingUpgraded event fire.
		/// </summary>
		public virtual void LevelUpgraded(GameObject pNewSceneObject = null) {
			Level++;
			RemainingUpgradeTime = 0;
			BuildingAssetManager.Instance.GetBuilding(EntityData.ID, Level, GameAssetContext.Base, (GameObject result) => {
				GameObject go = result;
				if (go != null) {
					if (SceneObject != null) {
						GameObject.Destroy(SceneObject);
						SceneObject = null;
					}
					go.transform.parent = Manager.ParentObject.transform;
					SetSceneObject(go);
					PlayUpgradeEffects();
					NotificationCenter.Instance.Notify<int, Transform>("JALVEDOR.NC.Manager.Building.BUILDING_MODEL_CHANGED", IndexId, SceneObject.transform);
                    OnBuildingUpgradedEvent();
				}
			});
		}

		public override void Dispose() {
			base.Dispose();
			BuildingUpgraded = null;
			// Matches the constructor's subscription. BuildingUpgraded is cleared so subscribers
			// are released.
			TopLeftCoordsChanged -= TopLeftCoordsEventChanged;
		}

		/* *** Properties *** */

		public int RemainingUpgradeTime {
			get {
				// Example: set to 100 at t=1000. At t=1030 this reads 70, and from t=1100 on it
				// reads 0, because the result is clamped at zero.
				int remainingTime = upgradeTime - (Time.GetCurrentTimeStampSec() - upgradeTimeStamp);
				return remainingTime > 0 ? remainingTime : 0;
			}
			set {
				upgradeTime = value;
				upgradeTimeStamp = Time.GetCurrentTimeStampSec();
			}
		}

	}
}
