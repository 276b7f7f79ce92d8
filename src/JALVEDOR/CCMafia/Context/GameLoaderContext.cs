/*
 * Runs the loading phase that comes before the main base scene. On start it waits once for the
 * player-base-loaded notification, adds a persistent audio listener and plays the loading music
 * once it is loaded. It then starts the game scene's load and manager setup. When the base reports
 * loaded, it completes and swaps itself for the game scene context.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.Context
{
	public class GameLoaderContext : CCMafiaContext
	{
		private GameSceneContext gameContext;

		public GameLoaderContext()
		{
			gameContext = new GameSceneContext();
		}

		protected override void OnStart()
		{
			NotificationCenter.Instance.AddSingleListener("JALVEDOR.NC.Manager.Building.PLAYER_BASE_FULLY_LOADED", OnPlayerBaseFullyLoaded);
			AddAudioListener();

			// load music only.
			MusicManager.Load(() =>
			{
				MusicManager.Instance.Play(Music.Loading, 0f, false);
			});

			gameContext.LoadScene(()=>{});
			gameContext.InitializeManagers();

			base.OnStart();
		}

		private void OnPlayerBaseFullyLoaded()
		{
			OnLoaded();
			GameContextManager.Instance.ReplaceContext(gameContext);
		}

		protected override void OnFinish()
		{
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.GameLoader.FINISHED");
			base.OnFinish();
		}

		private void AddAudioListener()
		{
			GameObject audioListenerObject = new GameObject("_CCMafiaAudioListener");
			audioListenerObject.AddComponent<AudioListener>();
			// Kept across scene loads so audio keeps a listener after the loader's scenes change.
			Object.DontDestroyOnLoad(audioListenerObject);
		}
	}
}
