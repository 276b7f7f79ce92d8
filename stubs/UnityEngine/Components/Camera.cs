// Stand-in for UnityEngine.Camera: a plain state holder; nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
	}
}
