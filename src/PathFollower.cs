/*
 * Moves a Unity object along a list of grid tiles, turning in place toward the next tile and then
 * stepping forward until the tile under it matches. It registers with PathFollowerController in
 * Awake. It is advanced through UpdateMonoBehaviour, which recomputes the current tile from the
 * world position, pops the next tile on arrival and raises the enter-tile and target-reached
 * events. Grid must be assigned before a path is given, because every tile-to-world conversion
 * uses it.
 */
using System;

using UnityEngine;

using JALVEDOR.AI;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.Util;

public class PathFollower : MonoBehaviour, IUpdatableMonoBehaviour
{
	#region Fields

	private AStarList<Point2D> path;
	private Point2D nextTile;

	// Character match stuffs
	private Grid grid;

	private Vector3 targetPosition;
	private Quaternion targetRotation;

	private Transform transformCached;
	private DeltaTimeTracker deltaTime;

	#endregion


	#region Events

	public event Action OnTargetReached;
	public event Action OnStartMoving;
	public event Action OnEnterTile;

	public event Action OnUpdate;

	#endregion


	#region Properties

	public Single Speed { get; set; }
	public Single RotationSpeed { get; set; }

	/// <summary>
	/// Setting a path stops the current one, copies the entries into the follower's own list so the
	/// caller's list can be reused, and takes the first popped tile as NextTile; a null or empty
	/// value just leaves the follower stopped.
	/// </summary>
	public AStarList<Point2D> Path
	{
		get
		{
			return path;
		}

		set
		{
			Stop();

			if (value == null || value.Count == 0)
				return;

			// Do like the AStarList (AddRange doesn't exist)
			for (int i = 0; i < value.Count; i++)
			{
				path.Add(value[i]);
			}

			// Assigning through the setter also skips tiles already reached and aims at whatever
			// tile remains.
			NextTile = path.Pop();

			// A path that ends on the current tile reports arrival at once instead of starting to
			// move.
			if (IsTargetReached)
			{
				if (OnTargetReached != null)
					OnTargetReached();
			}
			else
			{
				if (OnStartMoving != null)
					OnStartMoving();
			}
		}
	}

	public Point2D CurrentTile { get; private set; }
	/// <summary>
	/// Every assignment recomputes the target position and rotation.
	/// </summary>
	public Point2D NextTile
	{
		get
		{
			return nextTile;
		}

		private set
		{
			nextTile = value;

			UpdateTargetForward();
		}
	}


	/** Convenience method used to transform the world position of the node in logic grid coordinates */
	public Grid Grid
	{
		get
		{
			return grid;
		}

		// Assigning a grid snaps the current and next tile to the object's present position, so
		// the follower starts at rest.
		set
		{
			grid = value;
			CurrentTile = GridUtil.WorldPointToTileCoord(transformCached.position, grid, false, Vector3.zero);
			NextTile = CurrentTile;
		}
	}

	public Boolean IsTargetReached
	{
		get
		{
			// Counts as arrived only when no tiles remain to pop and the current tile equals the
			// next one.
			return path.Count == 0 && IsNextTileReached;
		}
	}

	public Boolean IsNextTileReached
	{
		get
		{
			return CurrentTile == nextTile;
		}
	}

	#endregion


	#region Unity Methods

	private void Awake()
	{
		transformCached = this.transform;

		path = new AStarList<Point2D>();
		path.Reserve(42);

		CurrentTile = new Point2D();
		nextTile = CurrentTile;

		targetPosition = transformCached.position;
		targetRotation = transformCached.rotation;

		Speed = 1.5f;
		RotationSpeed = 360.0f;

		// Updates come from the controller's group after this call; OnDestroy removes the follower
		// again.
		PathFollowerController.AddPathFollower(this);
		deltaTime = new DeltaTimeTracker(0.1f);
	}

	private void OnDestroy()
	{
		PathFollowerController.RemovePathFollower(this);
	}

	void OnEnable()
	{
		// Just make it so that the next flush will reset the delta time
		deltaTime.Reset();
	}

	public void UpdateMonoBehaviour()
	{
		deltaTime.Update();

		if (!IsTargetReached)
		{
			// The current tile is read from the world position on each update rather than advanced
			// step by step.
			CurrentTile = GridUtil.WorldPointToTileCoord(transformCached.position, this.Grid, false, Vector3.zero);

			if (IsNextTileReached)
			{
				NextTileReached();
			}
		}

		// NOTE: we are doing the two checks in sequence because we could have reached the next tile just in this update
		if (!IsTargetReached)
		{
			UpdateFacing();

			bool isFacingTarget = IsFacingTarget();

			// Movement waits until the rotation's Euler angles equal the target's, so the object
			// turns in place before it moves.
			if (isFacingTarget)
			{
				MoveForward();
			}
		}

		if (OnUpdate != null)
			OnUpdate();
	}

	private void MoveForward()
	{
		// The step is elapsed time times Speed, cut to the remaining distance so the object stops
		// on the target point: at Speed 1.5 and 0.04 s the step is 0.06, and with 0.05 left it
		// becomes 0.05.
		Single distanceSpan = deltaTime.DeltaTime * Speed;

		Vector3 diff = targetPosition - transformCached.position;

		if (distanceSpan * distanceSpan > diff.sqrMagnitude)
		{
			distanceSpan = diff.magnitude;
		}

		Vector3 movementVector = new Vector3(0.0f, 0.0f, distanceSpan);
		// Moves along the local forward axis and relies on the facing check to point it at the
		// target.
		transformCached.Translate(movementVector, Space.Self);
	}

	/// <summary>
	/// OnEnterTile fires before the arrival check, so it is raised for the final tile too.
	/// </summary>
	private void NextTileReached()
	{
		if (OnEnterTile != null)
			OnEnterTile();

		if (IsTargetReached)
		{
			if (OnTargetReached != null)
				OnTargetReached();
		}
		else
		{
			NextTile = path.Pop();
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[ContextMenu("Debug Reach Code")]
	private void DebugReachCode()
	{
		Time.timeScale = 10;
	}

	#endregion


	#region Facing And Movement Utilities

	private void UpdateTargetForward()
	{
		// Pops past tiles equal to the current one, so repeated entries, or a path that starts
		// under the object, are skipped.
		while (IsNextTileReached && path.Count != 0)
		{
			nextTile = path.Pop();
		}

		targetPosition = GridUtil.TileCoordToWorldPoint(NextTile, Grid, false, Vector3.zero);
		// The target keeps the object's own height, so both movement and facing stay level.
		targetPosition.y = transformCached.position.y;

		Vector3 targetDirection = targetPosition - transformCached.position;
		targetDirection.y = 0;

		// A zero direction keeps the old rotation, because there is nothing to look along.
		if (targetDirection.sqrMagnitude > 0.0f)
		{
			targetRotation = Quaternion.LookRotation(targetDirection, Vector3.up);
		}
	}

	/// <summary>
	/// Turns immediately without changing targetRotation, so while moving, UpdateFacing turns the
	/// object back toward its next tile.
	/// </summary>
	public void FocusPoint(Point2D pPoint)
	{
		Vector3 targetDirection = GridUtil.TileCoordToWorldPoint(pPoint, Grid, false, Vector3.zero) - transformCached.position;
		transformCached.forward = targetDirection;
	}

	private bool IsFacingTarget()
	{
		Quaternion currentRotation = transformCached.rotation;

		bool isFacing = (currentRotation.eulerAngles == targetRotation.eulerAngles);

		return isFacing;
	}

	void UpdateFacing()
	{
		Quaternion currentRotation = transformCached.rotation;

		// Turns at most RotationSpeed degrees per second of tracked time.
		Quaternion newRotation = Quaternion.RotateTowards(currentRotation, targetRotation, deltaTime.DeltaTime * RotationSpeed);
		transformCached.rotation = newRotation;
	}

    #endregion


	#region Machine Utilties

	/// <summary>
	/// Clearing the path and setting the next tile to the current one makes IsTargetReached true;
	/// resetting the targets to the present pose cancels any pending turn.
	/// </summary>
	public void Stop()
	{
		path.Clear();

		if (transformCached != null)
			CurrentTile = GridUtil.WorldPointToTileCoord(transformCached.position, Grid, false, Vector3.zero);

		NextTile = CurrentTile;

		if (transformCached != null)
		{
			targetPosition = transformCached.position;
			targetRotation = transformCached.rotation;
		}
	}

	/// <summary>
	/// Teleports the object to the tile and then stops, so the tile and target state match the new
	/// place.
	/// </summary>
	public void SetPosition(Point2D pNewGridPosition)
	{
		transformCached.position = GridUtil.TileCoordToWorldPoint(pNewGridPosition, Grid, false, Vector3.zero);

		Stop();
	}

	#endregion


	#region Debug

	/// <summary>
	/// Play mode only: draws the remaining path in list order, links its last entry to NextTile,
	/// and joins the object to NextTile.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (!Application.isPlaying || this.Grid == null)
			return;

		Gizmos.color = Color.green;

		// Draw path
		var pathEnumerator = Path.GetEnumerator();
		Vector3 nextTilePosition = GridUtil.TileCoordToWorldPoint(NextTile, this.Grid, false, Vector3.zero);

		if (pathEnumerator.MoveNext())
		{
			Vector3 current = GridUtil.TileCoordToWorldPoint(pathEnumerator.Current, this.Grid, false, Vector3.zero);
			Gizmos.DrawSphere(current, 0.25f);

			while (pathEnumerator.MoveNext())
			{
				Vector3 next = GridUtil.TileCoordToWorldPoint(pathEnumerator.Current, this.Grid, false, Vector3.zero);

				Gizmos.DrawLine(current, next);
				Gizmos.DrawSphere(next, 0.25f);

				current = next;
			}

			Gizmos.DrawLine(current, nextTilePosition);
		}

		Gizmos.DrawSphere(nextTilePosition, 0.25f);
		Gizmos.DrawLine(transformCached.position, nextTilePosition);
	}
	#endregion
}
