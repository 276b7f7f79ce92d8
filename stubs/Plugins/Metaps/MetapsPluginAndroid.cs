// Stand-in for the Metaps Android plugin (offer wall with rewards). There is no Metaps service:
// initialisation completes, the offer wall shows nothing and no points are ever retrieved.
using System;

public static class MetapsPluginAndroid
{
	/// <summary>An offer of the wall.</summary>
	public class Offer
	{
		/// <summary>Name of the offered application.</summary>
		public string AppName { get; }
	}

	static bool initialised;

	/// <summary>Raised with the points an offer earned; none are earned.</summary>
	public static event Action<int, Offer> retrievePoints;

	/// <summary>Raised when an offer could not be completed; no offer is ever taken.</summary>
	public static event Action<Offer> finalizeOfferOnError;

	/// <summary>The production SDK mode.</summary>
	public static int SdkModeProduction()
	{
		return 0;
	}

	/// <summary>Initialises the plugin for pApplicationId.</summary>
	public static void Initialize(string pApplicationId, bool pSetting, int pMode)
	{
		initialised = true;
	}

	/// <summary>True once Initialize has run.</summary>
	public static bool IsInitializationFinished()
	{
		return initialised;
	}

	/// <summary>Shows the offer wall; there is none to show, and nothing is granted.</summary>
	public static void LaunchOfferWall(string pEndUserId, string pScenario)
	{
	}
}
