using UnityEngine;

/// <summary>
/// Draws a red debug grid, but Awake removes this component as soon as it wakes.
/// </summary>
public class DebugGridRenderer : MonoBehaviour 
{
    public Vector2 size;
    public Vector2 tileSize;
    public bool showGrid = true;

	// Use this for initialization
	void Awake () 
    {
        //hmm destroy me
        Destroy(this);
	}
	
    void OnRenderObject()
    {
        if (showGrid)
        {
            //draw my grid
            GridUtil.DrawDebugGrid(transform.position, (int)size.x, (int)size.y, tileSize.x, tileSize.y, Color.red);
        }
    }
}
