/*
 * Draws editor gizmos for one building entity, once Init has supplied the entity and its grid and
 * DrawGizmos is set. It draws a green wire rectangle for the building's whole footprint, a blue
 * one for its non-walkable area, and a red sphere at its top-left tile.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Buildings;

public class BuildingEntityDebug : MonoBehaviour
{
	public Grid Grid
	{
		get;
		private set;
	}

	public BuildingEntity Entity
	{
		get;
		private set;
	}


	public bool DrawGizmos
	{
		get;
		set;
	}


	public void Init(BuildingEntity pEntity, Grid pGrid)
	{
		Entity = pEntity;
		Grid = pGrid;
	}

	#region Unity_Methods

	void OnDrawGizmos() 
	{
		if (DrawGizmos == false)
			return;

		if (Entity != null)
		{
			Matrix4x4 backupCopy = Gizmos.matrix;
			Gizmos.matrix = Matrix4x4.identity;

			Gizmos.color = Color.green;
			Rect rectangle = GridUtil.GetWorldRect(new Rectangle(Entity.TopLeftCoords, Entity.Size), Grid);

			Gizmos.DrawWireCube(new Vector3(rectangle.center.x, 0.1F, rectangle.center.y) + Grid.WorldCenter, new Vector3(rectangle.width, 0, rectangle.height));

			Gizmos.color = Color.blue;

			Rectangle nonWalkableArea = Entity.NonWalkableArea;
			// NonWalkableArea is relative to the building, so its corner is shifted by the
			// entity's top-left tile before it is converted to world space.
			nonWalkableArea.TopLeft = nonWalkableArea.TopLeft + Entity.TopLeftCoords;
			rectangle = GridUtil.GetWorldRect(nonWalkableArea, Grid);

			Gizmos.DrawWireCube(new Vector3(rectangle.center.x, 0.1F, rectangle.center.y) + Grid.WorldCenter, new Vector3(rectangle.width, 0, rectangle.height));

			Gizmos.color = Color.red;
			Gizmos.DrawSphere(GridUtil.TileCoordToWorldPoint(Entity.TopLeftCoords, Grid, false, Vector3.zero), 0.125F);
			Gizmos.matrix = backupCopy;
		}
	}
	
	#endregion
}
