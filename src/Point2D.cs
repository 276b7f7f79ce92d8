using System;

/// <summary>
/// A tile coordinate on the grid: x is the column, y the row.
/// </summary>
public struct Point2D
{
	#region Fields

	public int x;
	public int y;

	#endregion


	#region Constructors

	public Point2D(int pX, int pY)
	{
		x = pX;
		y = pY;
	}

	#endregion


	#region Properties

	/// <summary>
	/// Squared length, in whole tiles, so distances compare without a square root.
	/// </summary>
	public int MagnitudeSquared
	{
		get { return x * x + y * y; }
	}

	/// <summary>
	/// Length in tiles.
	/// </summary>
	public float Magnitude
	{
		get { return (float)Math.Sqrt(MagnitudeSquared); }
	}

	#endregion


	#region Operators

	public static Point2D operator +(Point2D pA, Point2D pB)
	{
		return new Point2D(pA.x + pB.x, pA.y + pB.y);
	}

	public static Point2D operator -(Point2D pA, Point2D pB)
	{
		return new Point2D(pA.x - pB.x, pA.y - pB.y);
	}

	public static Point2D operator *(Point2D pPoint, int pFactor)
	{
		return new Point2D(pPoint.x * pFactor, pPoint.y * pFactor);
	}

	public static bool operator ==(Point2D pA, Point2D pB)
	{
		return pA.x == pB.x && pA.y == pB.y;
	}

	public static bool operator !=(Point2D pA, Point2D pB)
	{
		return !(pA == pB);
	}

	public override bool Equals(object pOther)
	{
		return pOther is Point2D && this == (Point2D)pOther;
	}

	public override int GetHashCode()
	{
		return (x * 397) ^ y;
	}

	/// <summary>
	/// Written as "(x, y)".
	/// </summary>
	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}

	#endregion
}
