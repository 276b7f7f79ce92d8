/// <summary>
/// An area of grid tiles given by its top-left tile and its size. The corners are tiles inside the
/// area, so a 2x2 area at (3, 4) has BottomRight (4, 5).
/// </summary>
public struct Rectangle
{
	#region Constructors

	public Rectangle(Point2D pTopLeft, Point2D pSize) : this()
	{
		TopLeft = pTopLeft;
		Size = pSize;
	}

	public Rectangle(int pX, int pY, int pWidth, int pHeight) : this(new Point2D(pX, pY), new Point2D(pWidth, pHeight))
	{
	}

	#endregion


	#region Properties

	public Point2D TopLeft { get; set; }

	/// <summary>
	/// Width in x and height in y, in tiles.
	/// </summary>
	public Point2D Size { get; set; }

	public Point2D TopRight
	{
		get { return new Point2D(TopLeft.x + Size.x - 1, TopLeft.y); }
	}

	public Point2D BottomLeft
	{
		get { return new Point2D(TopLeft.x, TopLeft.y + Size.y - 1); }
	}

	public Point2D BottomRight
	{
		get { return new Point2D(TopLeft.x + Size.x - 1, TopLeft.y + Size.y - 1); }
	}

	#endregion


	#region Methods

	/// <summary>
	/// True when pPoint is one of the area's tiles.
	/// </summary>
	public bool Contains(Point2D pPoint)
	{
		return pPoint.x >= TopLeft.x && pPoint.x < TopLeft.x + Size.x
			&& pPoint.y >= TopLeft.y && pPoint.y < TopLeft.y + Size.y;
	}

	#endregion
}
