/*
 * In edit mode, draws a red debug grid around this object and blue cubes over the tiles covered by
 * its rectangles, and writes those rectangles into a GridDefinition asset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GridEditor : MonoBehaviour
{
	public GridDefinition gridData;
    public bool showGrid = true;
	public Grid groundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f,0.5f), Vector3.zero);
	public Rect[] rects;
	
	public void OnRenderObject() {
        //Draw grid
        if (showGrid && groundGrid != null)
			GridUtil.DrawDebugGrid(transform.position, groundGrid.Size.x, groundGrid.Size.y, groundGrid.TileSize.x,groundGrid.TileSize.y, Color.red);
    }

	private void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		foreach (var rect in rects) {
			// Uses the same inclusive x..width and y..height bounds as GridDefinition; the cubes
			// sit at tile centres around the world origin, not around this object.
			for (int col = (int)rect.x; col <= (int)rect.width; ++col) {
				for (int row = (int)rect.y; row <= (int)rect.height; ++row) {
					Point2D tile = new Point2D(col, row);
					var worldPos = GridUtil.TileCoordToWorldPoint(tile, groundGrid, false, Vector3.zero);
					Gizmos.DrawCube(worldPos, new Vector3(0.5f,0f,0.5f));
				}
			}
		}
	}

	public void SaveData() {
		gridData.SaveData(rects);
	}
}
