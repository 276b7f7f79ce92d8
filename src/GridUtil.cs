using System;
using UnityEngine;

/// <summary>
/// Utility class with tools for grid control.
/// Renders a debug grid in the selected dimensions.
/// </summary>
/// <remarks>
/// Keep in mind that the grid uses the X and Z axis as balance, and not both X and Y axis.
/// </remarks>
public static class GridUtil
{
    /// <summary>
    /// Shared buffer reused by GetRandomBuildingWalkableTile; not safe across concurrent calls.
    /// </summary>
    static Rectangle[] walkableAreas = new Rectangle[4];
    /// <summary>
    /// Render a test grid for debug purpose.
    /// </summary>
    /// <param name="pGrid">The grid information.</param>
    /// <param name="p_color">The color of the grid.</param>
    public static void DrawDebugGrid(Grid pGrid, Color p_color)
    {
        // Passes WorldOrigin as the center argument, so the lines are centered on the origin, not
        // on WorldCenter.
        DrawDebugGrid(pGrid.WorldOrigin, pGrid.Size.x, pGrid.Size.y, pGrid.TileSize.x, pGrid.TileSize.y, p_color);
    }

    /// <summary>
    /// Render a test grid for debug purpose.
    /// </summary>
    /// <param name="p_gridCenter">The center of the grid</param>
    /// <param name="p_columns">Amount of columns</param>
    /// <param name="p_rows">Amount of rows</param>
    /// <param name="p_deltaCol">The horizontal side of a singel grid tile</param>
    /// <param name="p_deltaRow">The vertical side of a single grid tile</param>
    /// <param name="p_color">The color of the grid</param>
    public static void DrawDebugGrid(Vector3 p_gridCenter, int p_columns, int p_rows, float p_deltaCol, float p_deltaRow, Color p_color)
    {
        //Columns
        Vector3 startPos = p_gridCenter;
        Vector3 endPos = p_gridCenter;
        // Starts at the bottom edge, min z, and draws Size+1 lines stepping along z, one per tile
        // boundary.
        startPos.x -= ((float)p_columns * 0.5f) * p_deltaCol;
        startPos.z -= ((float)p_rows * 0.5f) * p_deltaRow;
        endPos.x += ((float)p_columns * 0.5f) * p_deltaCol;
        endPos.z -= ((float)p_rows * 0.5f) * p_deltaRow;

        Debug.DrawLine(startPos, endPos, p_color);
        for (int rowLine = 0; rowLine < p_rows; rowLine++)
        {
            startPos.z += p_deltaRow;
            endPos.z += p_deltaRow;
            Debug.DrawLine(startPos, endPos, p_color, -1, true);
        }

        //rows
        startPos = p_gridCenter;
        endPos = p_gridCenter;
        startPos.x -= ((float)p_columns * 0.5f) * p_deltaCol;
        startPos.z -= ((float)p_rows * 0.5f) * p_deltaRow;
        endPos.x -= ((float)p_columns * 0.5f) * p_deltaCol;
        endPos.z += ((float)p_rows * 0.5f) * p_deltaRow;

        Debug.DrawLine(startPos, endPos, p_color, -1, true);
        for (int colLine = 0; colLine < p_columns; colLine++)
        {
            startPos.x += p_deltaCol;
            endPos.x += p_deltaCol;
            Debug.DrawLine(startPos, endPos, p_color, -1, true);
        }
    }

    /// <summary>
    /// Get the center point to spot the top left corner.
    /// </summary>
    /// <param name="p_gridCenter">The grid's center point</param>
    /// <param name="p_columns">The number of columns</param>
    /// <param name="p_rows">The number of rows</param>
    /// <param name="p_deltaCol">Step size for columns</param>
    /// <param name="p_deltaRow">Step size for rows</param>
    /// <returns>A point considered to be the top left corner.</returns>
    public static Vector3 TopLeftOffsetFromCenter(Vector3 p_gridCenter, int p_columns, int p_rows, float p_deltaCol, float p_deltaRow)
    {
        Vector3 offset = Vector3.zero;
        offset.x = (float)p_columns * 0.5f * p_deltaCol;
        offset.z = (float)p_rows * 0.5f * p_deltaRow;

        return offset;
    }

    /// <summary>
    /// Get the grid tile coordinates that were touched.
    /// </summary>
    /// <param name="pGrid">The grid.</param>
    /// <returns>A pair of coordinates that match the tile that was touched.</returns>
    public static Point2D GetTouchedTileCoords(Grid pGrid)
    {
        Point2D rowCol;
        rowCol.x = -1;
        rowCol.y = -1;

        //Get the touch position on the grid's plane.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        float rayDistance;
        // The grid is taken to lie on the y = 0 plane; if the ray misses it the result stays
        // (-1,-1).
        Plane plane = new Plane(Vector3.up, 0);
        if (plane.Raycast(ray, out rayDistance))
        {
            Vector3 planePoint = ray.GetPoint(rayDistance);
            // Converts assuming the grid center is at world origin.
            rowCol = WorldPointToTileCoord(planePoint, pGrid, false, Vector3.zero);
        }
        
        return rowCol;
    }

    /// <summary>
    /// Get the tile's coordinates from given a world point.
    /// </summary>
    /// <param name="p_planePoint">Any point on the grid's plane.</param>
    /// <param name="pGrid">The grid instance.</param>
    /// <param name="p_ApplyNavOffset">
    /// A bool value that specifies whether or not to offset the navigation grid by half a tile.
    /// This is a hack that let's us preserve backwards compatability with the original grid while implementing new features on top of it.
    /// Since all the coordinates are calculated using a single function it is problematic to get reasonable values without this hack.
    /// </param>
    /// <param name="pOffset">The world position of the grid's center.</param>
    /// <returns>The column and row of the tile.</returns>
    public static Point2D WorldPointToTileCoord(Vector3 p_planePoint, Grid pGrid, bool p_ApplyNavOffset, Vector3 pOffset)
    {
        // X calculations
        float startPosition = pOffset.x - (float)pGrid.Size.x * 0.5f * pGrid.TileSize.x;
        float endPosition = pOffset.x + (float)pGrid.Size.x * 0.5f * pGrid.TileSize.x;

        if (p_ApplyNavOffset)
        {
            p_planePoint.x += 0.5f * pGrid.TileSize.x;
        }
        // Clamp the value --> so because of the offset we cann't press any more out of grid cell 
        p_planePoint.x = Mathf.Clamp(p_planePoint.x, startPosition, endPosition);
        Point2D gridCoords = new Point2D();
        // The cast truncates toward zero; clamping keeps the value non-negative so this acts as
        // floor.
        gridCoords.x = Mathf.Min((int)((p_planePoint.x - startPosition) / pGrid.TileSize.x), pGrid.Size.x - 1);

        // Z calculation
        startPosition = pOffset.z - (float)pGrid.Size.y * 0.5f * pGrid.TileSize.y;
        endPosition = pOffset.z + (float)pGrid.Size.y * 0.5f * pGrid.TileSize.y;
        if (p_ApplyNavOffset)
        {
            p_planePoint.z += 0.5f * pGrid.TileSize.y;
        }
        p_planePoint.z = Mathf.Clamp(p_planePoint.z, startPosition, endPosition);
        gridCoords.y = Mathf.Min((int)((p_planePoint.z - startPosition) / pGrid.TileSize.y), pGrid.Size.y - 1);
        return gridCoords;
    }

    /// <summary>
    /// Get the constraints offset for rect if outside of the boundries.
    /// </summary>
    /// <param name="pRect">Rectangle with some position and size.</param>
    /// <param name="pGrid">The grid instance</param>
    /// <param name="pConsiderBorders">A boolean to indicate of whether to observe 2 cell borders around the grid</param>
    public static Point2D GetConstraintOffset(Rectangle pRect, Grid pGrid, bool pConsiderBorders = true)
    {
        Rectangle gridArea;
        if (pConsiderBorders)
        {
            // The fixed 2-tile border matches the no-build border the placement checks are usually
            // given.
            Point2D tl = new Point2D(2, 2);
            Point2D size = pGrid.Size-(tl*2);
            gridArea = new Rectangle(tl, size);
        }
        else
        {
            gridArea = new Rectangle(new Point2D(), pGrid.Size);
        }

        int offsetX = 0;
        int offsetY = 0;
        if(pRect.TopLeft.x < gridArea.TopLeft.x)
        {
            offsetX = gridArea.TopLeft.x - pRect.TopLeft.x;
        }
        if (pRect.TopLeft.y < gridArea.TopLeft.y)
        {
            offsetY = gridArea.TopLeft.y - pRect.TopLeft.y;
        }
        // Right and bottom checks run after left and top, so a rect bigger than the area gets the
        // far-edge offset.
        if (pRect.BottomRight.x > gridArea.BottomRight.x)
        {
            offsetX = gridArea.BottomRight.x - pRect.BottomRight.x;
        }
        if (pRect.BottomRight.y > gridArea.BottomRight.y)
        {
            offsetY = gridArea.BottomRight.y - pRect.BottomRight.y;
        }
        
        return new Point2D(offsetX, offsetY);
    }
    /// <summary>
    /// Get the world coordinate from a tile coordinate.
    /// </summary>
    /// <param name="p_TileCoord">Tile locations (not world location).</param>
    /// <param name="p_ApplyNavOffset">
    /// A bool value that specifies whether or not to offset the navigation grid by half a tile.
    /// This is a hack that let's us preserve backwards compatability with the original grid while implementing new features on top of it.
    /// Since all the coordinates are calculated using a single function it is problematic to get reasonable values without this hack.
    /// </param>
    /// <returns>a valid point in the world space.</returns>
    public static Vector3 TileCoordToWorldPoint(Point2D p_TileCoord,Grid pGrid, bool p_ApplyNavOffset, Vector3 pOffset)
    {
        Vector3 worldPoint = Vector3.zero;
        // Returns the tile's center: e.g. tile 0 on 84 tiles of 0.5 gives x = -20.75 with zero
        // offset.
        worldPoint.x = pOffset.x + (pGrid.TileSize.x * (p_TileCoord.x + 0.5f - ((float)pGrid.Size.x * 0.5f)));
        worldPoint.z = pOffset.z + (pGrid.TileSize.y * (p_TileCoord.y + 0.5f - ((float)pGrid.Size.y * 0.5f)));

        if (p_ApplyNavOffset)
        {
            // Shifts by half a tile so the point lands on the tile corner instead.
            worldPoint.x -= 0.5f * pGrid.TileSize.x;
            worldPoint.z -= 0.5f * pGrid.TileSize.y;
        }
        return worldPoint;
    }

    /// <summary>
    /// Convert tile size to it's size in world units.
    /// </summary>
    /// <param name="pTileSize">1x1 at least.</param>
    /// <param name="pGrid">The grid instance.</param>        
    /// <returns>A <see cref="Vector3"/> representing the size of pTileSize in world units.</returns>
    public static Vector3 TileSizeToWorldSize(Point2D pTileSize, Grid pGrid)
    {
        Vector3 size = Vector3.zero;
        size.x = pGrid.TileSize.x * pTileSize.x;
        size.z = pGrid.TileSize.y * pTileSize.y;
        return size;
    }

    public static Rect GetWorldRect(Rectangle pRectangle, Grid pGrid) {
        return new Rect {
            x = pGrid.TileSize.x * (pRectangle.TopLeft.x - pGrid.Size.x * 0.5f),
            y = pGrid.TileSize.y * (pRectangle.TopLeft.y- pGrid.Size.y * 0.5f),
            width = pRectangle.Size.x * pGrid.TileSize.x,
            height = pRectangle.Size.y * pGrid.TileSize.y
        };
    }

    /// <summary>
    /// Get a near tile that can be used to build in.
    /// </summary>
    /// <param name="pGrid">The grid instance.</param>
    /// <param name="pPoint">A point tile coordinate</param>
    /// <param name="pSize">The building size.</param>
    /// <param name="pBuildBorder"> The no build border</param>
    /// <returns>A tile easy to build in.</returns>
    public static Point2D GetPlaceablePoint(Grid pGrid, Point2D pPoint, Point2D pSize, int pBuildBorder)
    {
        if (pGrid.CanPlaceGridEntity(pPoint, pSize, pBuildBorder))
        {
            return pPoint;
        }
        else
        {
            // Searches square rings of growing radius around pPoint, checking the left, right, top
            // then bottom edges, so nearer rings win and ties go left first.
            int circleIndex = 0;
            while (circleIndex < pGrid.Size.x && circleIndex < pGrid.Size.y )
            {
                circleIndex++;
                // Ring positions can fall outside the grid; CanPlaceGridEntity rejects those
                // through its border check.
                int topLeftX = pPoint.x - circleIndex;
                int topLeftY = pPoint.y - circleIndex;
                int bottomRightX = pPoint.x + circleIndex;
                int bottomRightY = pPoint.y + circleIndex;
    
                // left vertical column
                for (int newY = topLeftY; newY <= bottomRightY; ++newY)
                {
                    Point2D tmpPoint = new Point2D(topLeftX,newY);
                    if(pGrid.CanPlaceGridEntity(tmpPoint,pSize,pBuildBorder))
                    {
                        return  tmpPoint;
                    }                    
                }

                // right vertical column
                for (int newY = topLeftY; newY <= bottomRightY; ++newY)
                {
                    Point2D tmpPoint = new Point2D(bottomRightX,newY);
                    if(pGrid.CanPlaceGridEntity(tmpPoint,pSize,pBuildBorder))
                    {
                        return  tmpPoint;
                    } 
                }

                // top horizontal row
                for (int newX = topLeftX + 1; newX < bottomRightX; ++newX)
                {
                    Point2D tmpPoint = new Point2D(newX,topLeftY);
                    if(pGrid.CanPlaceGridEntity(tmpPoint,pSize,pBuildBorder))
                    {
                        return  tmpPoint;
                    } 
                }

                // bottom horizontal row
                for (int newX = topLeftX + 1; newX < bottomRightX; ++newX)
                {
                    Point2D tmpPoint = new Point2D(newX,bottomRightY);
                    if(pGrid.CanPlaceGridEntity(tmpPoint,pSize,pBuildBorder))
                    {
                        return  tmpPoint;
                    } 
                }
            }
        }
        // (-1,-1) means no spot was found within as many rings as the grid's shorter side.
        return new Point2D(-1,-1);
    }

    /// <summary>
    /// Get a place out of the building area.
    /// </summary>
    /// <param name="pGridEntity">The grid entity instance.</param>
    /// <returns>A point, which is not in the building's area.</returns>
    public static Point2D GetRandomBuildingWalkableTile(IGridEntity pGridEntity)
    {
        Point2D unitWarpingCoords = new Point2D();
        
        Point2D topLeft = pGridEntity.TopLeftCoords;
        Point2D bottomRight = topLeft + pGridEntity.Size - new Point2D (1,1);
        Point2D nWTopLeft = topLeft + pGridEntity.NonWalkableArea.TopLeft;
        Point2D nWBottomRight = nWTopLeft + pGridEntity.NonWalkableArea.Size - new Point2D (1,1);
        // Create rect for each walkable area.
        walkableAreas[0] = new Rectangle(topLeft.x, topLeft.y, nWBottomRight.x , nWTopLeft.y-1);
        walkableAreas[1] = new Rectangle(nWBottomRight.x+1, topLeft.y, bottomRight.x, nWBottomRight.y);
        walkableAreas[2] = new Rectangle(nWTopLeft.x, nWBottomRight.y+1, bottomRight.x, bottomRight.y);
        walkableAreas[3] = new Rectangle(topLeft.x, nWTopLeft.y, nWTopLeft.x-1, bottomRight.y);
        
        // Choose randomly walkable area.
        int randomAreaIndex = 0;
        // Area index is 0..3 because the int Range excludes 4.
        randomAreaIndex = UnityEngine.Random.Range(0, 4);
        // Int Random.Range excludes the maximum, and throws nothing when min equals max but
        // returns min, so a zero-width strip yields its start.
        unitWarpingCoords.x = UnityEngine.Random.Range(walkableAreas[randomAreaIndex].TopLeft.x, walkableAreas[randomAreaIndex].Size.x);
        unitWarpingCoords.y = UnityEngine.Random.Range(walkableAreas[randomAreaIndex].TopLeft.y, walkableAreas[randomAreaIndex].Size.y);
        return unitWarpingCoords;
    }
}
