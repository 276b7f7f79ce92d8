using JALVEDOR.Asset;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.GameConnect;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.SOP;
using UnityEngine;

namespace JALVEDOR.CCMafia
{
	/// <summary>
	/// The starter of the scene "GameLoadingScreen". With the platform on, it shows the connect
	/// popup's scene, runs the platform's maintenance check and then its sign-in, waiting for each
	/// to report ready; then it loads the game data and the asset index and pushes the loader
	/// context, which loads the player base, and logs when the base is fully loaded.
	/// </summary>
	public class GameStarter : MonoBehaviour
	{
		#region Unity Messages

		void Awake()
		{
			if (SopManager.IsEnable)
			{
				// Every platform reply goes through the connect popup, so its scene comes first.
				GameConnectManager.Instance.InitEmpty();
				StartCoroutine(GameConnectManager.LoadGameConnectPop(CheckMaintenance));
			}
			else
			{
				LoadGame();
			}
		}

		#endregion

		#region Private Methods

		private void CheckMaintenance()
		{
			NotificationCenter.Instance.AddSingleListener(SopManagerNotification.MSG_SOP_GAMEDATA_ISREADY, SignIn);
			SopGameMaintanceManager.Instance.InitEmpty();
		}

		private void SignIn()
		{
			NotificationCenter.Instance.AddSingleListener<string, string, string>(SopManagerNotification.MSG_IGGID_READY, OnSignedIn);
			SopLoginAndBindHelper.Instance.InitEmpty();
		}

		private void OnSignedIn(string pJalvedorId, string pAccessKey, string pGuest)
		{
			LoadGame();
		}

		private void LoadGame()
		{
			NotificationCenter.Instance.AddSingleListener(BuildingManagerNotification.PLAYER_BASE_FULLY_LOADED, () => Debug.Log("Player base fully loaded"));
			GameData.Instance.LoadAsynchronous(() =>
			{
				AssetManager.LoadDefaultIndex();
				GameContextManager.Instance.PushContext(new GameLoaderContext());
			});
		}

		#endregion
	}
}
