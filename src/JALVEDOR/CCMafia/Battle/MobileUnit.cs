using JALVEDOR.CCMafia.Buildings;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
	/// <summary>
	/// A unit that walks the ground grid: its scene object with the path follower and mesh animator
	/// found on it. It plays Walk while the follower moves and Idle once it stops, and lifts the
	/// unit onto the top of a wall whose tile it enters.
	/// </summary>
	public abstract class MobileUnit
	{
		private static int nextUniqueUnitId = 0;

		protected PathFollower pathFollower;
		private Grid groundGrid;

		/// <summary>
		/// Gives the follower the ground grid, so the unit's tile is known from the start.
		/// </summary>
		public MobileUnit(GameObject pSceneObject, Grid pGroundGrid)
		{
			SceneObject = pSceneObject;
			UniqueUnitId = nextUniqueUnitId++;
			groundGrid = pGroundGrid;

			MeshAnimator = pSceneObject.GetComponentInChildren<MeshAnimator>();
			pathFollower = pSceneObject.GetComponentInChildren<PathFollower>();
			pathFollower.Grid = pGroundGrid;
			pathFollower.OnStartMoving += StartMovingEventHandler;
			pathFollower.OnTargetReached += TargetReachedEventHandler;
			pathFollower.OnEnterTile += EnterTileEventHandler;
		}

		#region Properties

		public GameObject SceneObject { get; private set; }
		public MeshAnimator MeshAnimator { get; private set; }
		public PathFollower PathFollower { get { return pathFollower; } }

		/// <summary>
		/// Distinct for every unit created, whatever its side or kind.
		/// </summary>
		public int UniqueUnitId { get; private set; }

		/// <summary>
		/// The tile the follower last found the unit on.
		/// </summary>
		public Point2D CurrentPosition { get { return pathFollower.CurrentTile; } }

		#endregion

		/// <summary>
		/// Clears the path and, if the unit was walking, plays Idle.
		/// </summary>
		public void Stop()
		{
			pathFollower.Stop();
			PlayIdleIfWalking();
		}

		/// <summary>
		/// Puts the unit back on the ground height of the grid, where it stands off any wall.
		/// </summary>
		public void WarpToGround()
		{
			SetHeight(groundGrid.WorldCenter.y);
		}

		/// <summary>
		/// Climbs onto the wall: the unit stays at the top of the wall's collider until it enters a
		/// tile without a wall.
		/// </summary>
		protected virtual void WallTileEntered(BuildingEntity pWall)
		{
			Collider wallCollider = pWall.SceneObject.collider;
			if (wallCollider != null)
			{
				SetHeight(wallCollider.bounds.max.y);
			}
		}

		private void SetHeight(float pHeight)
		{
			Vector3 position = SceneObject.transform.position;
			position.y = pHeight;
			SceneObject.transform.position = position;
		}

		private void PlayIdleIfWalking()
		{
			if (MeshAnimator.CurrentAnimation != null && MeshAnimator.CurrentAnimation.Name == "Walk")
			{
				MeshAnimator.Play("Idle", true);
			}
		}

		#region Path Follower Events

		private void StartMovingEventHandler()
		{
			MeshAnimator.Play("Walk", true);
		}

		private void TargetReachedEventHandler()
		{
			PlayIdleIfWalking();
		}

		/// <summary>
		/// Runs before the follower takes its next tile, so the height set here is the one it keeps
		/// walking at.
		/// </summary>
		private void EnterTileEventHandler()
		{
			BuildingEntity building = groundGrid.GetEntityAtPosition(pathFollower.CurrentTile) as BuildingEntity;
			if (building != null && building.IsWall())
			{
				WallTileEntered(building);
			}
			else
			{
				WarpToGround();
			}
		}

		#endregion
	}
}
