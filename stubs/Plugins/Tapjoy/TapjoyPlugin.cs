// Stand-in for the Tapjoy plugin (ads and offer wall). There is no Tapjoy service: nothing
// connects, the offer wall cannot be shown (showOffersFailed on the next frame) and nothing is
// granted.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TapjoyPlugin
{
	/// <summary>Raised when the offer wall could not be shown.</summary>
	public static event Action showOffersFailed;

	/// <summary>Connects to the Tapjoy service; there is none to connect to.</summary>
	public static void RequestTapjoyConnect(string pAppId, string pSecretKey, Dictionary<string, object> pOptions)
	{
	}

	/// <summary>Shows the offer wall; it cannot be shown, so showOffersFailed follows on the next frame.</summary>
	public static void ShowOffers()
	{
		PlayerLoop.NextFrame(() =>
		{
			if (showOffersFailed != null)
			{
				showOffersFailed();
			}
		});
	}
}
