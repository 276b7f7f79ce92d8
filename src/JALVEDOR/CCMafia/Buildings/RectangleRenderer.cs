using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Outlines a rectangle of the ground plane (x along world X, y along world Z) in its colour
	/// while enabled. The one in the scene registers itself as instace.
	/// </summary>
	public class RectangleRenderer : MonoBehaviour
	{
		public static RectangleRenderer instace;

		public Rect rectangle;
		public Color color;

		private void Awake()
		{
			instace = this;
		}

		private void OnDrawGizmos()
		{
			if (!enabled)
			{
				return;
			}
			Vector3 topLeft = new Vector3(rectangle.xMin, 0f, rectangle.yMin);
			Vector3 topRight = new Vector3(rectangle.xMax, 0f, rectangle.yMin);
			Vector3 bottomRight = new Vector3(rectangle.xMax, 0f, rectangle.yMax);
			Vector3 bottomLeft = new Vector3(rectangle.xMin, 0f, rectangle.yMax);

			Gizmos.color = color;
			Gizmos.DrawLine(topLeft, topRight);
			Gizmos.DrawLine(topRight, bottomRight);
			Gizmos.DrawLine(bottomRight, bottomLeft);
			Gizmos.DrawLine(bottomLeft, topLeft);
		}
	}
}
