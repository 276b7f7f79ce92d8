// Stand-in for UnityEngine.Collider and BoxCollider: plain state holders; no physics runs. The
// bounds are the world-space box around the collider's shape.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>The world-space box that encloses the collider.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class BoxCollider : Collider
	{
		/// <summary>The centre of the box in the object's local space.</summary>
		public Vector3 center { get; set; }

		/// <summary>The size of the box in the object's local space.</summary>
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The box's eight corners taken through the transform, enclosed in one world box.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 half = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center - half), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
					b.Encapsulate(transform.TransformPoint(center + corner));
				}
				return b;
			}
		}
	}
}
