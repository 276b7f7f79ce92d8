// Stand-in for UnityEngine.ParticleSystem: a plain state holder; no particles are shown.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
	}
}
