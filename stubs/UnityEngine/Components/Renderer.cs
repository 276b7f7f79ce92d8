// Stand-in for UnityEngine.Renderer: a plain state holder; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}
}
