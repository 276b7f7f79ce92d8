using System.Collections;
using JALVEDOR.AI;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.Units
{
	/// <summary>
	/// A soldier or hero in the player's base that wanders between random walkable tiles of the
	/// building it belongs to, idling for a while after each walk.
	/// </summary>
	public class BuildingBoundMobileUnit : MobileUnit
	{
		private const float IDLE_DURATION = 2.5f;

		private BuildingBoundNavGridEnvironment navEnvironment;
		private BuildingEntity buildingEntity;
		private Coroutine idleRoutine;
		private bool isActive;

		/// <summary>
		/// pMoveSpeed is the raw speed of the unit's data, scaled as in battle. The unit starts
		/// walking at once.
		/// </summary>
		public BuildingBoundMobileUnit(GameObject pSceneObject, Grid pGroundGrid, BuildingEntity pBuildingEntity, float pMoveSpeed, UnitType pMoveType)
			: base(pSceneObject, pGroundGrid)
		{
			buildingEntity = pBuildingEntity;
			pathFollower.Speed = pMoveSpeed * AbstractBattleMobileUnit.MOVING_SPEED_MULTIPLIER;
			pathFollower.RotationSpeed = pMoveSpeed * AbstractBattleMobileUnit.ROTATION_SPEED_MULTIPLIER;
			pathFollower.OnTargetReached += WalkFinishedEventHandler;

			NavGridEnvironment.Mode mode = (pMoveType == UnitType.Air) ? NavGridEnvironment.Mode.Flying : NavGridEnvironment.Mode.Defence;
			navEnvironment = new BuildingBoundNavGridEnvironment(pGroundGrid, pBuildingEntity, mode, pathFollower.Speed);

			Activate(true);
		}

		public bool IsDisposed { get; private set; }

		/// <summary>
		/// An inactive unit stands where it is and takes no new walks; activating it starts a walk.
		/// </summary>
		public void Activate(bool pIsActive)
		{
			isActive = pIsActive;
			StopIdling();
			if (isActive)
			{
				WalkToRandomTile();
			}
			else
			{
				pathFollower.Stop();
			}
		}

		/// <summary>
		/// Moves the unit onto its building's new place, as after the building was moved, and walks
		/// on from there.
		/// </summary>
		public void UpdateGridEntity(BuildingEntity pBuildingEntity)
		{
			buildingEntity = pBuildingEntity;
			navEnvironment.gridEntity = pBuildingEntity;
			pathFollower.SetPosition(GridUtil.GetRandomBuildingWalkableTile(pBuildingEntity));
			if (isActive)
			{
				StopIdling();
				WalkToRandomTile();
			}
		}

		/// <summary>
		/// Finds a new path to the tile the unit is walking to, as another building may now stand
		/// in the way.
		/// </summary>
		public void UpdatePath()
		{
			if (isActive && !pathFollower.IsTargetReached)
			{
				Point2D target = pathFollower.Path.Count > 0 ? pathFollower.Path[0] : pathFollower.NextTile;
				WalkTo(target);
			}
		}

		/// <summary>
		/// Destroys the scene object; the unit takes no further calls.
		/// </summary>
		public void Dispose()
		{
			isActive = false;
			StopIdling();
			pathFollower.OnTargetReached -= WalkFinishedEventHandler;
			Object.Destroy(SceneObject);
			IsDisposed = true;
		}

		private void WalkToRandomTile()
		{
			WalkTo(GridUtil.GetRandomBuildingWalkableTile(buildingEntity));
		}

		/// <summary>
		/// A tile that cannot be reached counts as a walk already finished, so the unit idles and
		/// tries again.
		/// </summary>
		private void WalkTo(Point2D pTile)
		{
			NavGridPathfinderManager pathfinder = NavGridPathfinderManager.Instance;
			if (pathFollower.Grid.IsTileWalkable(pTile)
				&& pathfinder.FindPath(pathFollower.CurrentTile, pTile, navEnvironment) == AStar<Point2D>.SearchResult.SR_PathFound)
			{
				pathFollower.Path = pathfinder.GetPath(0f, pTile, pathFollower.Grid);
			}
			else
			{
				WalkFinishedEventHandler();
			}
		}

		private void WalkFinishedEventHandler()
		{
			if (isActive)
			{
				StopIdling();
				idleRoutine = pathFollower.StartCoroutine(IdleThenWalk());
			}
		}

		private IEnumerator IdleThenWalk()
		{
			yield return new WaitForSeconds(IDLE_DURATION);
			idleRoutine = null;
			WalkToRandomTile();
		}

		private void StopIdling()
		{
			if (idleRoutine != null)
			{
				pathFollower.StopCoroutine(idleRoutine);
				idleRoutine = null;
			}
		}
	}
}
