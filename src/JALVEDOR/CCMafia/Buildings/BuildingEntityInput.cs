/*
 * Turns press and drag callbacks on the building's collider into grid-level events. A release on
 * an unselected building raises EntitySelected with the touched tile. On a selected building, a
 * press raises EntityPicked, a release raises EntityDropped, and each drag onto a new cell raises
 * EntityMoved with the previous and current tile. Touch tiles are rounded down to even
 * coordinates, so the entity moves in two-tile steps. Picked, dropped and moved events fire only
 * while isMovable is true, and nothing happens until CurrentGrid is set.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Encapsulates the input methods of building entity
	/// </summary>
	[RequireComponent(typeof(Collider))]
	public class BuildingEntityInput : MonoBehaviour
	{
		public event System.Action EntityPicked;
		public event System.Action EntityDropped;

		public event System.Action<Point2D> EntitySelected;
		public event System.Action<Point2D, Point2D> EntityMoved;

		public bool isMovable = true;
		
		public Grid CurrentGrid
		{
			get;
			set;
		}

		bool IsSelected
		{
			get;
			set;
		}
		
		bool WasGestureDetected
		{
			get;
			set;
		}

		Point2D lastTouchCoords;
		BoxCollider buildingcollider{get;set;}
		private Vector3 originalColliderSize;

		public void BehaveAsSelected(bool bSelected)
		{
			IsSelected = bSelected;
			
			if (buildingcollider != null)
			{
				// Doubling the box collider while the building is selected enlarges the area that
				// receives its touches; deselecting restores the size captured in Awake.
				buildingcollider.size = (bSelected) ? originalColliderSize*2 : originalColliderSize;
			}
		}
		
		void Awake() 
		{
			lastTouchCoords = new Point2D(int.MinValue, int.MinValue);
			buildingcollider = GetComponent<BoxCollider>();
			if (buildingcollider != null)
			{
				originalColliderSize = buildingcollider.size;
			}
		}

		void OnEntitySelected(Point2D pTouchPoint)
		{
			if(EntitySelected != null)
			{
				EntitySelected(pTouchPoint);
			}
		}

		void GestureDetectedHandler(GenericGesture pGesture)
		{
			WasGestureDetected = true;
		}

		void OnEntityMoved(Point2D pTouchBefore, Point2D pTouchAfter) 
		{
			if(isMovable == true && EntityMoved != null)
				EntityMoved(pTouchBefore, pTouchAfter);
		}
		
		void OnEntityPicked()
		{
			if(isMovable == true && EntityPicked != null)
				EntityPicked();
		}			

		void OnEntityDropped()
		{
			if(isMovable == true && EntityDropped != null)
				EntityDropped();
		}
				
		void OnPress(bool pIsDown) 
		{
			if (CurrentGrid == null) 
			{
				// NOTE: Can't really do anything, state not configured yet
				return;
			}

			lastTouchCoords = GridUtil.GetTouchedTileCoords(CurrentGrid);

			if (pIsDown == true)
			{
				FingerGesturesController.GestureDetected += GestureDetectedHandler;

				// ensure point is in topleft, matching the drag coords
				lastTouchCoords.x -= lastTouchCoords.x & 0x1;
				lastTouchCoords.y -= lastTouchCoords.y & 0x1;
			}
			else
			{
				FingerGesturesController.GestureDetected -= GestureDetectedHandler;
			}
			
			// this might be picking/dropping after a finger gesture
			// ignore that.
			if (pIsDown == false && WasGestureDetected == true)
			{
				WasGestureDetected = false;
				return;
			}
			
			WasGestureDetected = false;
			
			
			if (pIsDown == false && IsSelected == false) 
			{
				OnEntitySelected(lastTouchCoords);
			}
			else if (IsSelected == true)
			{
				if(pIsDown)
				{
					OnEntityPicked();
				}
				else 
				{
					OnEntityDropped();
				}
			}

			// Gesture handling is switched off only while a selected building is pressed. The
			// early return after a detected gesture skips this line.
			FingerGesturesController.Instance.IgnoreGestures = pIsDown && IsSelected;
		}
		
		void OnDrag(Vector2 p_delta) 
		{
			if (CurrentGrid == null) 
			{
				// NOTE: Can't really do anything, state not configured yet
				return;
			}

			if (IsSelected == false)
			{
				return;
			}

			Point2D currentTouchCoords = GridUtil.GetTouchedTileCoords(CurrentGrid);
					
			// ensure point is in topleft
			currentTouchCoords.x -= currentTouchCoords.x & 0x1;
			currentTouchCoords.y -= currentTouchCoords.y & 0x1;

			// Drags within the same two-tile cell raise no event, and lastTouchCoords advances
			// only when the cell changes.
			if (currentTouchCoords == lastTouchCoords)
				return;
			
			OnEntityMoved(lastTouchCoords, currentTouchCoords);

			lastTouchCoords = currentTouchCoords;
		}
	}
}
