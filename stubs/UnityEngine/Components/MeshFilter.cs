// Stand-in for UnityEngine.MeshFilter and Mesh: the mesh an object shows, kept as plain data;
// nothing is drawn.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; }

		public Vector2[] uv { get; set; }

		public int[] triangles { get; set; }
	}
}
