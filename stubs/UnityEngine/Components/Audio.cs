// Stand-in for UnityEngine.AudioSource, AudioListener and AudioClip: plain state holders; no
// sound is played.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }

		public bool loop { get; set; }

		public float volume { get; set; } = 1f;

		/// <summary>How far the source is placed in 3D: 0 is 2D, 1 fully 3D.</summary>
		public float panLevel { get; set; } = 1f;

		/// <summary>Set by Play when there is a clip; cleared by Pause and Stop.</summary>
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
		}

		public void Pause()
		{
			isPlaying = false;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioClip : Object
	{
	}
}
