/*
 * Plays background music on one looping AudioSource placed on a new scene object. Clips come from
 * a MusicDataSet loaded from Resources, and playback follows the music on/off setting. Load must
 * run before Instance is used, because Instance never creates the manager. Fades use a TweenVolume
 * on the source's object. StopTween disables any running fade and clears its finish handlers
 * before another starts, so those handlers do not run later.
 */
namespace JALVEDOR.CCMafia.Audio {
	using System;
	using JALVEDOR.CCMafia.UI;
	using JALVEDOR.Core;
	using UnityEngine;
	
	public class MusicManager {
		private static MusicManager instance;
		
		private static Action MusicManagerLoaded;
		
		private MusicDataSet musicDataSet;
		private AudioSource musicAudioSource;

		private TweenVolume tweenVolume;
		
		private MusicManager() {
			// This must be done on a MonoBehaviour instance, thus put it here 
			var musicAudioSourceContainer = new GameObject("_MusicAudioSource");
			musicAudioSource = musicAudioSourceContainer.AddComponent<AudioSource>();
			musicAudioSource.panLevel = 0f;
            musicAudioSource.loop = true;

			var musicDataSetScript = Resources.Load("Prefabs/Audio/MusicSet") as GameObject;
			musicDataSet = musicDataSetScript.GetComponent<MusicDataSet>();

			SettingServices.Instance.OnMusicStateChanged += MusicStateChangedHandler;
		}

		/// <summary>
		/// Only the first call builds the manager and invokes its handler once; later calls, and
		/// their handlers, are ignored.
		/// </summary>
		public static void Load(Action pManagerLoadedEventHandler) {
			if (instance == null) {
				MusicManagerLoaded = pManagerLoadedEventHandler;
				instance = new MusicManager();
				OnMusicManagerLoaded();
			}
		}
		
		public static MusicManager Instance {
			get {
				return instance;
			}
		}
		
		private static void OnMusicManagerLoaded() {
			if (MusicManagerLoaded != null) {
				MusicManagerLoaded();
				MusicManagerLoaded = null;
			}
		}

		/// <summary>
		/// Turning music back on resumes the paused clip from where it stopped.
		/// </summary>
		private void MusicStateChangedHandler(bool state) {
			if (state) {
            	musicAudioSource.Play();
			}
			else {
            	musicAudioSource.Pause();
			}
		}

        /// <summary>
        /// A playing track is cut without fading. With a fade-in, volume is dropped to 0 and
        /// tweened to 1. When music is off, the clip is assigned but not played, so a later setting
        /// change starts it.
        /// </summary>
        public void Play(Music pMusicId, float pFadeInDuration = 0f, bool pLoop = true) {
			if (musicAudioSource.isPlaying) {
				StopTween();
				musicAudioSource.Stop();
			}

			// Setup MusicData
			musicAudioSource.clip = musicDataSet.GetClip(pMusicId);
			musicAudioSource.volume = 1f;
			musicAudioSource.enabled = true;
            musicAudioSource.loop = pLoop;

			// Play only if music off is off
			if (SettingServices.Instance.isMusicOn)
				musicAudioSource.Play();
			
			if (pFadeInDuration > 0f) {
				musicAudioSource.volume = 0f;
				tweenVolume = TweenVolume.Begin(musicAudioSource.gameObject, pFadeInDuration, 1f);
			}
		}
	
		public void Stop(float pFadeOutDuration = 0f) {
			if (musicAudioSource.isPlaying) {
				StopTween();
				
				if (pFadeOutDuration > 0f) {
					tweenVolume = TweenVolume.Begin(musicAudioSource.gameObject, pFadeOutDuration, 0f);
					// The handler clears the finish list before stopping, so it cannot fire again
					// if this tween is reused.
					tweenVolume.onFinished.Add(new EventDelegate(() => {
						tweenVolume.onFinished.Clear();
						musicAudioSource.Stop();
					}));
				}
				else {
					musicAudioSource.Stop();
				}
			}
		}

		/// <summary>
		/// When a track is playing and pFadeOutDuration is positive, the new track starts only
		/// after the fade-out finishes; otherwise it starts at once.
		/// </summary>
		public void Enqueue(Music pMusicId, float pFadeOutDuration = 0f, float pFadeInDuration = 0f, bool pLoop = true) {
			if (musicAudioSource.isPlaying) {
				if (pFadeOutDuration > 0f) {
					StopTween();
					tweenVolume = TweenVolume.Begin(musicAudioSource.gameObject, pFadeOutDuration, 0f);
					tweenVolume.onFinished.Add(new EventDelegate(() => {
						tweenVolume.onFinished.Clear();
						Play(pMusicId, pFadeInDuration, pLoop);
					}));
				}
				else {
					Play(pMusicId, pFadeInDuration, pLoop);
				}
			}
			else {
				StopTween();
				Play(pMusicId, pFadeInDuration, pLoop);
			}
		}

		private void StopTween() {
			if (tweenVolume != null) {
				// Disabling the tween halts the volume change, leaving the volume where the fade
				// had reached.
				tweenVolume.enabled = false;
				tweenVolume.onFinished.Clear();
			}
		}
	}
}
