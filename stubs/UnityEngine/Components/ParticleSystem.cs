// Stand-in for UnityEngine.ParticleSystem: a plain state holder; no particles are shown. A system
// plays from Play until Stop (it loops, as a new system does in Unity).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			Play(true);
		}

		/// <summary>Plays this system, and with withChildren the systems below it too.</summary>
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Affected(withChildren))
			{
				p.isPlaying = true;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Affected(withChildren))
			{
				p.isPlaying = false;
			}
		}

		/// <summary>Removes the particles shown: there are none.</summary>
		public void Clear()
		{
		}

		ParticleSystem[] Affected(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
