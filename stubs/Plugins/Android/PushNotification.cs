// Stand-in for the Android bridge plugin (push notifications, Google account sign-in, rating,
// shortcuts, the publisher SDK). There is no device behind it: no account is on it, so sign-in
// reports not signed in, nothing is rated, and notifications and shortcuts do nothing. Answers go,
// as the plugin's do, to the "PushNotification" object by message, on the next frame.
using UnityEngine;

public static class PushNotification
{
	const string RECEIVER = "PushNotification";

	static void SendToGame(string pMethod, string pMessage)
	{
		PlayerLoop.NextFrame(() =>
		{
			GameObject aReceiver = GameObject.Find(RECEIVER);
			if (aReceiver != null)
			{
				aReceiver.SendMessage(pMethod, pMessage);
			}
		});
	}

	/// <summary>Loads the plugin.</summary>
	public static void InitEmpty()
	{
	}

	/// <summary>Signs in with the Google account pAccount; there is none, so the sign-in fails.</summary>
	public static void GoogleAcountLogin(string pAccount)
	{
		SendToGame("GooglePlayLoginFailed", pAccount);
	}

	/// <summary>Binds the Google account pAccount to the player; there is none, so the binding fails.</summary>
	public static void GoogleAcountBindingLogin(string pAccount)
	{
		SendToGame("GooglePlayBindingLoginFailed", pAccount);
	}

	/// <summary>Shows the device's account chooser; there is no account to choose.</summary>
	public static void ShowGoogleAcount()
	{
	}

	/// <summary>The Google accounts on the device: none.</summary>
	public static string[] GetGoogleEmailAcount()
	{
		return new string[0];
	}

	/// <summary>The device id the plugin reads: none, so empty.</summary>
	public static string GetID()
	{
		return string.Empty;
	}

	/// <summary>Asks the player to rate the game; nothing is rated, so the answer is "false".</summary>
	public static void RateGooglePlayApplication()
	{
		SendToGame("RateGooglePlayApplicationSucceeded", "false");
	}

	/// <summary>Opens pUrl in the store app (the engine logs the URL).</summary>
	public static void OpenGooglePlayStoreApp(string pUrl)
	{
		Application.OpenURL(pUrl);
	}

	/// <summary>Adds a home-screen shortcut; there is no home screen.</summary>
	public static void addShortcut(string pName, bool pForceUpdate)
	{
	}

	/// <summary>Starts the publisher SDK for the player; there is no device to start it on.</summary>
	public static void InitJalvedorSDK(string pPlayerId, string pGameId, string pGameName, string pAccessKey, bool pOption)
	{
	}

	/// <summary>Turns push notifications on; there is no device to notify.</summary>
	public static void OpenNotification()
	{
	}

	/// <summary>Turns push notifications off.</summary>
	public static void CloseNotification()
	{
	}
}
