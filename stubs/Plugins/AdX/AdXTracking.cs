// Stand-in for the AdX install-tracking plugin. There is no tracking service: nothing is reported,
// and the app was installed through no referral.
public static class AdXTracking
{
	/// <summary>Reports that the app opened; there is no service to report to.</summary>
	public static void reportAppOpen(string pClientId, string pAppStoreId)
	{
	}

	/// <summary>Reports an event; there is no service to report to.</summary>
	public static void SendAdXEvent(string pClientId, string pEventName, string pData, string pCurrency)
	{
	}

	/// <summary>The referral the app was installed through: none, so empty.</summary>
	public static string GetReferral()
	{
		return string.Empty;
	}
}
