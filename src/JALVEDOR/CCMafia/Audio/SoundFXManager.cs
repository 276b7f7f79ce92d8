namespace JALVEDOR.CCMafia.Audio {
	using System.Collections;
	using System.Collections.Generic;
	using JALVEDOR.CCMafia.Data;
	using JALVEDOR.CCMafia.UI;
	using UnityEngine;

	/// <summary>
	/// Plays sound effects by id. Each sound plays on the channel GameData's SoundFXChannel table
	/// gives it (channel 0 when unlisted); a channel plays one sound at a time, so a new sound cuts
	/// the one before on its channel. Clips are Resources under Audio/SoundFX, named by id.
	/// Instance stays null until Create is called.
	/// </summary>
	public class SoundFXManager : MonoBehaviour {
		private const string SOUND_FX_RESOURCES_PATH = "Audio/SoundFX/";

		private static SoundFXManager instance;

		private Dictionary<string, int> soundChannels;
		private Dictionary<int, AudioSource> channelSources = new Dictionary<int, AudioSource>();
		private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

		public static SoundFXManager Instance {
			get {
				return instance;
			}
		}

		/// <summary>
		/// Later calls keep the existing manager.
		/// </summary>
		public static void Create() {
			if (instance == null) {
				var managerObject = new GameObject("_SoundFXManager");
				DontDestroyOnLoad(managerObject);
				instance = managerObject.AddComponent<SoundFXManager>();
			}
		}

		/// <summary>
		/// Reads the channel table and loads the clip of every sound it lists.
		/// </summary>
		public void Preload() {
			soundChannels = GameData.Instance.soundFXChannelData.GetAllChannels();
			foreach (string soundFXId in soundChannels.Keys) {
				GetClip(soundFXId);
			}
		}

		/// <summary>
		/// Plays the sound after pDelay seconds; nothing plays while sound effects are off.
		/// </summary>
		public void PlaySoundFX(string pSoundFXId, float pDelay = 0f) {
			if (!SettingServices.Instance.isSoundEffectsOn) {
				return;
			}
			if (pDelay > 0f) {
				StartCoroutine(PlayAfterDelay(pSoundFXId, pDelay));
				return;
			}
			AudioSource source = GetChannelSource(GetChannel(pSoundFXId));
			source.Stop();
			source.clip = GetClip(pSoundFXId);
			source.Play();
		}

		private IEnumerator PlayAfterDelay(string pSoundFXId, float pDelay) {
			yield return new WaitForSeconds(pDelay);
			PlaySoundFX(pSoundFXId);
		}

		private int GetChannel(string pSoundFXId) {
			int channel;
			if (soundChannels != null && soundChannels.TryGetValue(pSoundFXId, out channel)) {
				return channel;
			}
			return 0;
		}

		private AudioSource GetChannelSource(int pChannel) {
			AudioSource source;
			if (!channelSources.TryGetValue(pChannel, out source)) {
				source = gameObject.AddComponent<AudioSource>();
				// A pan level of 0 makes the source 2D, so effects sound the same wherever the
				// listener is.
				source.panLevel = 0f;
				channelSources[pChannel] = source;
			}
			return source;
		}

		private AudioClip GetClip(string pSoundFXId) {
			AudioClip clip;
			if (!clips.TryGetValue(pSoundFXId, out clip)) {
				clip = Resources.Load(SOUND_FX_RESOURCES_PATH + pSoundFXId, typeof(AudioClip)) as AudioClip;
				clips[pSoundFXId] = clip;
			}
			return clip;
		}
	}
}
