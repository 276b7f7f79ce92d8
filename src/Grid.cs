/*
 * Keeps a column-major tile map for a building grid, indexed tiles[x][y], where each tile records
 * an occupying entity, a walkable flag and a defend-area flag. Adding an entity stamps three
 * regions, each clamped to the grid, and then keeps the entity in a list: its footprint, its
 * non-walkable sub-rectangle, and its footprint widened by its defend range. Removing an entity
 * clears the footprint and the widened region. The placement checks test a no-build border and
 * tile occupancy, and the other queries read tiles with or without bounds checks. GridDefinition
 * builds an 84 by 84 grid whose walkable tiles come from stored rectangles.
 */
using UnityEngine;
using System.Collections.Generic;


public class Grid
{
	public Grid(Point2D pSize, Vector2 pTileSize, Vector3 pWorldCenter) {
		Size = pSize;
		TileSize = pTileSize;
		WorldCenter = pWorldCenter;
		// WorldOrigin is the centre shifted back by half the grid extent on X and Z; for 84 by 84
		// tiles of size 0.5 it is WorldCenter minus (21, 0, 21).
		WorldOrigin = pWorldCenter - GridUtil.TopLeftOffsetFromCenter(pWorldCenter,Size.x,Size.y,TileSize.x,TileSize.y);

		// The outer array runs over x (columns) and each inner array over y (rows), so every
		// lookup below is tiles[x][y].
		tiles = new GridTile[Size.x][];
        for (int r1 = 0; r1 < Size.x; r1++){ 
			tiles[r1] =new GridTile[Size.y];			
			for (int r2 = 0; r2 < Size.y; r2++){
				tiles[r1][r2] =new GridTile();	
			}
		}
		entityList = new List<IGridEntity>(Size.x + Size.y);
	}

    public Point2D Size { get; private set; }
    public Vector2 TileSize { get; private set; }
    public Vector3 WorldOrigin { get; private set; }
    public Vector3 WorldCenter { get; private set; }
    public GridTile[][] Tiles { get { return tiles; } }

    private GridTile[][] tiles;
    private List<IGridEntity> entityList;
    public List<IGridEntity> EntityList { get { return entityList; } }
    
  
    /// <summary>
    /// Get a <see cref="IGridEntity"/>.
    /// </summary>
    /// <param name="pPosition">The position where the entity</param>
    public IGridEntity GetEntityAtPosition(Point2D pPosition)
    {
        // There is no bounds check here: a coordinate outside 0..Size-1 throws
        // IndexOutOfRangeException, while an empty tile inside the grid returns null.
        GridTile tile = tiles[pPosition.x][pPosition.y];
        return tile.EntityInstance;
    }

    /// <summary>
    /// Add a <see cref="IGridEntity"></see> to the grid.
    /// </summary>
    /// <remarks>
    /// Note that the <see cref="IGridEntity.TopLeftCoords"/>, <see cref="IGridEntity.Size"/> must all be given as valid properties.
    /// </remarks>
    /// <see cref="IGridEntity"/>
    /// <param name="p_entity">an <see cref="IGridEntity"/>.</param>
    public void AddGridEntity(IGridEntity p_entity)
    {
        // The three stamps run before the list add, and each clamps its rectangle to the grid, so
        // any part lying outside the grid is dropped with no error.
        AddBuilding(p_entity);
        AddBuildingNonWalkableArea(p_entity);
        AddBuildingDefendArea(p_entity);
        entityList.Add(p_entity);
    }

    private void AddBuilding(IGridEntity p_entity)
    {
        Point2D topLeft = p_entity.TopLeftCoords;
        // Start and end are clamped to 0..Size and the end is exclusive; an entity at x 82 with
        // width 3 on an 84-wide grid covers only columns 82 and 83.
        int startCol = Mathf.Clamp(topLeft.x, 0, Size.x);
        int endCol = Mathf.Clamp(topLeft.x + p_entity.Size.x, 0, Size.x);
        int startRow = Mathf.Clamp(topLeft.y, 0, Size.y);
        int endRow = Mathf.Clamp(topLeft.y + p_entity.Size.y, 0, Size.y);

        for (int col = startCol; col < endCol; ++col)
        {
            for (int row = startRow; row < endRow; ++row)
            {
                tiles[col][row].EntityInstance = p_entity;
            }
        }
    }

    private void AddBuildingNonWalkableArea(IGridEntity p_entity)
    {
        Point2D topLeft = p_entity.TopLeftCoords;
        // NonWalkableArea.TopLeft is an offset from the entity's top-left, so the blocked
        // rectangle is placed relative to the footprint.
        topLeft += p_entity.NonWalkableArea.TopLeft;
        int startCol = Mathf.Clamp(topLeft.x, 0, Size.x);
        int endCol = Mathf.Clamp(topLeft.x +p_entity.NonWalkableArea.Size.x, 0, Size.x);
        int startRow = Mathf.Clamp(topLeft.y, 0, Size.y);
        int endRow = Mathf.Clamp(topLeft.y + p_entity.NonWalkableArea.Size.y, 0, Size.y);

        for (int col = startCol; col < endCol; ++col)
        {
            for (int row = startRow; row < endRow; ++row)
            {
                tiles[col][row].Walkable = false;
            }
        }
    }

    private void AddBuildingDefendArea(IGridEntity p_entity)
    {
        Point2D topLeft = p_entity.TopLeftCoords;
        topLeft += p_entity.NonWalkableArea.TopLeft;
        // The defend rectangle is the footprint grown by DefendRange on every side; top-left
        // (10,10), size (3,3) and range 2 give columns and rows 8 through 14.
        int startCol = Mathf.Clamp(p_entity.TopLeftCoords.x - p_entity.DefendRange, 0, Size.x);
        int startRow = Mathf.Clamp(p_entity.TopLeftCoords.y - p_entity.DefendRange, 0, Size.y);
        int endCol = Mathf.Clamp(p_entity.TopLeftCoords.x + p_entity.Size.x + p_entity.DefendRange, 0, Size.x);
        int endRow = Mathf.Clamp(p_entity.TopLeftCoords.y + p_entity.Size.y + p_entity.DefendRange, 0, Size.y);

        for (int col = startCol; col < endCol; ++col)
        {
            for (int row = startRow; row < endRow; ++row)
            {
                if(col < tiles.Length && row < tiles[col].Length)
                {
                    tiles[col][row].IsDefendArea = true;
                }
            }
        }
    }

    public void RemoveGridEntity(IGridEntity p_entity)
    {
        // Entity references are cleared and Walkable is restored over the whole footprint
        // rectangle, not only over the NonWalkableArea rectangle that was blocked on add.
        int startCol = Mathf.Clamp(p_entity.TopLeftCoords.x, 0, Size.x);
        int endCol = Mathf.Clamp(p_entity.TopLeftCoords.x + p_entity.Size.x, 0, Size.x);
        int startRow = Mathf.Clamp(p_entity.TopLeftCoords.y, 0, Size.y);
        int endRow = Mathf.Clamp(p_entity.TopLeftCoords.y + p_entity.Size.y, 0, Size.y);
        for (int col = startCol; col < endCol; ++col)
        {
            for (int row = startRow; row < endRow; ++row)
            {
                tiles[col][row].EntityInstance = null;
                tiles[col][row].Walkable = true;
            }
        }

        // This rebuilds the same widened rectangle as AddBuildingDefendArea, so the flags set
        // there are cleared here.
        startCol = Mathf.Clamp(p_entity.TopLeftCoords.x - p_entity.DefendRange, 0, Size.x);
        startRow = Mathf.Clamp(p_entity.TopLeftCoords.y - p_entity.DefendRange, 0, Size.y);
        endCol = Mathf.Clamp(p_entity.TopLeftCoords.x + p_entity.Size.x + p_entity.DefendRange, 0, Size.x);
        endRow = Mathf.Clamp(p_entity.TopLeftCoords.y + p_entity.Size.y + p_entity.DefendRange, 0, Size.y);

        for (int col = startCol; col < endCol; ++col)
        {
            for (int row = startRow; row < endRow; ++row)
            {
                if (col < tiles.Length && row < tiles[col].Length)
                {
                    tiles[col][row].IsDefendArea = false;
                }
            }
        }
        // List.Remove drops only the first matching reference and does nothing if the entity is
        // not in the list.
        entityList.Remove(p_entity);
    }

	public bool CanPlaceGridEntity(IGridEntity pEntity,int p_NoBuildBorder)
    {
		// The right and bottom edges are exclusive: with border 2 on an 84-wide grid, a 3-wide
		// entity fits at x 2 through 79, since 79 + 3 = 82 = 84 - 2.
		if(pEntity.TopLeftCoords.x < p_NoBuildBorder||
           pEntity.TopLeftCoords.y<p_NoBuildBorder ||
           ( pEntity.TopLeftCoords.x + pEntity.Size.x) > (Size.x-p_NoBuildBorder)||
           ( pEntity.TopLeftCoords.y + pEntity.Size.y) >(Size.y-p_NoBuildBorder))
        {
			return false;
		}

        // Tiles already held by this same entity do not block, so the entity can be checked at a
        // spot that overlaps its current footprint.
        for (int col = pEntity.TopLeftCoords.x; col < pEntity.TopLeftCoords.x + pEntity.Size.x; col++)
        {
            for (int row = pEntity.TopLeftCoords.y; row < pEntity.TopLeftCoords.y + pEntity.Size.y; row++)
            {
				IGridEntity gEntity = tiles [col] [row].EntityInstance;
                if (gEntity != null && gEntity != pEntity)
                {
                    return false;
                }
            }
        }
		
		return true;
	}

    public bool CanPlaceGridEntity(Point2D pTopLeftCoords, Point2D pSize,int p_NoBuildBorder)
    {
		if(pTopLeftCoords.x < p_NoBuildBorder||
           pTopLeftCoords.y<p_NoBuildBorder ||
           ( pTopLeftCoords.x + pSize.x) >(Size.x-p_NoBuildBorder)||
           ( pTopLeftCoords.y + pSize.y) >(Size.y-p_NoBuildBorder))
        {
			return false;
		}

        for (int col = pTopLeftCoords.x; col < pTopLeftCoords.x + pSize.x; col++)
        {
            for (int row = pTopLeftCoords.y; row < pTopLeftCoords.y + pSize.y; row++)
            {
                // Unlike the entity overload, any occupant blocks here, because there is no entity
                // to exempt.
                if (tiles[col][row].EntityInstance != null)
                {
                    return false;
                }
            }
        }
		
		return true;
	}
	
	/// <summary>
	/// Applies the same exclusive-edge border rule as CanPlaceGridEntity, without looking at any
	/// tile.
	/// </summary>
	public bool IsRectangleInGrid(Rectangle p_rect,int p_NoBuildBorder)
	{
        if (p_rect.TopLeft.x < p_NoBuildBorder || p_rect.TopLeft.y < p_NoBuildBorder ||
            (p_rect.TopLeft.x + p_rect.Size.x) > (Size.x - p_NoBuildBorder) ||
            (p_rect.TopLeft.y + p_rect.Size.y) > (Size.y - p_NoBuildBorder))
        {
            return false;
        }

        return true;
	}


    public bool IsAreaFree(Rectangle p_rect,int p_NoBuildBorder)
    {
		// The bounds check runs first so that, for a border that is not negative, the loop below
		// only indexes tiles inside the array.
		if(!IsRectangleInGrid( p_rect, p_NoBuildBorder))
        {
			return false;
		}

        for (int col = p_rect.TopLeft.x; col < p_rect.TopLeft.x + p_rect.Size.x; col++)
        {
            for (int row = p_rect.TopLeft.y; row < p_rect.TopLeft.y + p_rect.Size.y; row++)
            {
                if (tiles[col][row].EntityInstance != null)
                {
                    return false;
                }
            }
        }
		
		return true;
	}

    /// <summary>
    /// Check that a tile coordinates is within the grid area.
    /// </summary>
    /// <param name="pTileCoord">A coordinate in tile terms. </param>
    /// <returns>A value that indicates if <see cref="pTileCoord"/> is contained in the grid.</returns>
    public bool IsInsideGrid(Point2D pTileCoord)
    {
        return (pTileCoord.x >= 0 && pTileCoord.x < Size.x && pTileCoord.y >= 0 && pTileCoord.y < Size.y);
    }

    /// <summary>
    /// Check wethert tiles are walkable in this grid.
    /// </summary>
    /// <remarks>
    /// A tile considered walkable if located inside the grid and it is not perenially blocked.
    /// Keep in mind other factors make place their impact on the walkability of a tile (e.g. entity place).
    /// </remarks>
    /// <param name="p_TileCoord">The tile's coordinates to check </param>
    /// <returns>A value indicating if the tile can be walked.</returns>
    public bool IsTileWalkable(Point2D p_TileCoord)
    {
        // The && short-circuit keeps the array access from running for coordinates outside the
        // grid.
        return IsInsideGrid(p_TileCoord) && tiles[p_TileCoord.x][p_TileCoord.y].Walkable;
    }

    /// <summary>
    /// Get a walkable random tile.
    /// </summary>
    /// <returns>A valid random tile coordinates.</returns>
    public Point2D GetRandomWalkableTile()
    {
        Point2D randTile;
        // The int overload of Random.Range excludes its upper bound, so the first pick lies in
        // 0..Size-2; the last column and row are reached only through the retry steps.
        randTile.x = Random.Range(0, Size.x - 1);
        randTile.y = Random.Range(0, Size.y - 1);

        // Each retry jumps by a step that grows up to the grid size and then starts again at 1, in
        // a random diagonal direction, clamped to the edges; the loop never ends if no walkable
        // tile is reachable, including on a fully blocked grid.
        int count = 2;
        while (!IsTileWalkable(randTile))
        {
            randTile.x += Random.value > 0.5f ? count : -count;
            randTile.y += Random.value > 0.5f ? count : -count;
            randTile.x = Mathf.Clamp(randTile.x, 0, Size.x - 1);
            randTile.y = Mathf.Clamp(randTile.y, 0, Size.y - 1);
            ++count;
            if (count >= Mathf.Max(Size.x, Size.y))
                count = 1;
        }

		return randTile;
    }

    /// <summary>
    /// Clear the grid to it's initial position.
    /// </summary>
    public void Clear()
    {
        // Every tile goes back to walkable, empty and undefended, and the entity list is emptied;
        // the size, tile size and world position are kept.
        foreach (GridTile[] tilesCols in tiles)
        {
            foreach (GridTile tile in tilesCols)
            {
                tile.Reset();
            }
        }

        entityList.Clear();
    }

    public bool[][] GetDefendArea() 
    {
        // Builds a new array on each call, so the caller gets a snapshot that later adds and
        // removes do not change.
        bool[][] tempDefendArea = new bool[Size.x][];
        for (int col = 0; col < Size.x; ++col)
        {
            tempDefendArea[col] = new bool[Size.y];
            for (int row = 0; row < Size.y; ++row)
            {
                tempDefendArea[col][row] = tiles[col][row].IsDefendArea;
            }
        }
        return tempDefendArea;
    }

    public bool IsTileDefend(Point2D pPoint)
    {
        // Unlike GetEntityAtPosition, a coordinate outside the grid returns false instead of
        // throwing.
        if(pPoint.x >= 0 && pPoint.x < Size.x && pPoint.y >= 0 && pPoint.y < Size.y)
        {
          return tiles[pPoint.x][pPoint.y].IsDefendArea;
        }
        return false;
    }
    
    public override string ToString()
    {
        string stringGrid = string.Empty;
        // Each output line is one column (x) and each character is one row (y), with '1' marking a
        // tile that is not walkable; a 2 by 3 grid that is all walkable prints "000" on two lines.
        foreach (GridTile[] tiles in Tiles)
        {
            foreach (GridTile tile in tiles)
            {
                if(tile.Walkable)
                    stringGrid += "0";
                else
                    stringGrid += "1";
            }
            stringGrid += "\n";
        }
        return stringGrid;
    }
}

/// <summary>
/// Holds per-tile state; the constructor calls Reset, so a new tile starts walkable, empty and
/// outside any defend area.
/// </summary>
public class GridTile
{
    public GridTile()
    {
        Reset();
    }

    public bool Walkable { get; set; }
    public bool IsDefendArea { get; set; }
    public IGridEntity EntityInstance { get; set; }

    public void Reset()
    {
        Walkable = true;
        EntityInstance = null;
        IsDefendArea = false;
    }
}

[System.Serializable]
public class GridDefinition : ScriptableObject
{
    /// <summary>
    /// Each Rect is read as inclusive tile bounds: x and y are the first column and row, and width
    /// and height are the last column and row, not extents.
    /// </summary>
    public Rect[] rects;
    public Grid GetGridByDefinition()
    {
        // Size, tile size and centre are fixed here rather than read from the asset; every tile
        // starts blocked and only the tiles inside the rectangles are opened.
        Grid mGroundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), Vector3.zero);
        foreach (var tileCol in mGroundGrid.Tiles)
        {
            foreach (var tile in tileCol)
            {
                tile.Walkable = false;
            }
        }

        foreach (var rect in rects)
        {
            // Rect(10, 20, 12, 22) opens columns 10..12 and rows 20..22, nine tiles in all; the
            // float fields are truncated to int, and a bound past 83 throws
            // IndexOutOfRangeException.
            for (int col = (int)rect.x; col <= (int)rect.width; ++col)
            {
                for (int row = (int)rect.y; row <= (int)rect.height; ++row)
                {
                    mGroundGrid.Tiles[col][row].Walkable = true;
                }
            }
        }

        return mGroundGrid;
    }

    public void SaveData(Rect[] pRects) {
        // Allocates a new array and copies the four fields of each Rect into it.
        rects = new Rect[pRects.Length];
        for (int i = 0; i < pRects.Length; i++) {
            rects[i].x = pRects[i].x;
            rects[i].y = pRects[i].y;
            rects[i].width = pRects[i].width;
            rects[i].height = pRects[i].height;
        }
    }
}
