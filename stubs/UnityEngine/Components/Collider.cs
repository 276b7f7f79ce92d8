// Stand-in for UnityEngine.Collider: a plain state holder; no physics runs.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
}
