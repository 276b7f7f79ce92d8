/*
 * Wraps MetapsPluginAndroid as a self-creating MonoBehaviour singleton that opens the offer wall
 * and logs the plugin's callbacks. Awake records the component as the instance and subscribes to
 * the point and error events, Start initializes the plugin in production mode, and OnDestroy
 * unsubscribes. LaunchMetapsOfferWall refuses to open until the plugin reports that initialization
 * has finished.
 */
using UnityEngine;

namespace JALVEDOR.SOP
{
	public class SopMetapsManager : MonoBehaviour
	{
		#region Data
		static SopMetapsManager instance;
		#endregion
		#region Instance
		/// <summary>
		/// AddComponent runs Awake at once, which already sets instance; Start, and with it plugin
		/// initialization, follows only later, before the component's first Update.
		/// </summary>
		public static SopMetapsManager Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("_SopMetapsManager");
					instance = go.AddComponent<SopMetapsManager>();
				}
				return instance;
			}
		}
		#endregion
		#region Private Values
		/*Metaps Variables starts here*/
		string applicationId = "YOUR_METAPS_APPLICATION_ID";
		string endUserId =  "YOUR_METAPS_END_USER_ID";
		string scenario = "YOUR_METAPS_SCENARIO";
		#endregion
		#region public Functions
		public void InitEmpty()
		{

		}

		/*Metaps Functions starts here*/
		/// <summary>
		/// Init the Metaps plugin once the app started
		/// </summary>
		void Start() {
			// The calling thread is attached to the JVM before the plugin call only on Android.
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidJNI.AttachCurrentThread();
			}
			MetapsPluginAndroid.Initialize(applicationId, true, MetapsPluginAndroid.SdkModeProduction());
		}

		void Awake()
		{
			instance = this;
			MetapsPluginAndroid.retrievePoints += MetapsRetrivePoints;
			MetapsPluginAndroid.finalizeOfferOnError += MetapsFinalizeOfferOnError;
		}
		void OnDestroy()
		{
			MetapsPluginAndroid.retrievePoints -= MetapsRetrivePoints;
			MetapsPluginAndroid.finalizeOfferOnError -= MetapsFinalizeOfferOnError;
		}
		public static void InitSopMetapsManager(GameObject pObj)
		{
		}

		/// <summary>
		/// open offer wall
		/// </summary>
		public void LaunchMetapsOfferWall() {
			// Start may not have run yet, or the plugin may still be initializing; in that case
			// the call only logs and returns.
			if (!MetapsPluginAndroid.IsInitializationFinished()) {
				writeLog("Initialization process is not yet finished");
				return;
			}

			writeLog("Launch Offer Wall");
			// call LaunchOfferWall method to show Offer Wall
			MetapsPluginAndroid.LaunchOfferWall(endUserId, scenario);
		}

		/// <summary>
		/// Points are only logged here; nothing is credited.
		/// </summary>
		public void MetapsRetrivePoints(int points, MetapsPluginAndroid.Offer offer) {
			writeLog("Points retrieved " + points + " from " + offer.AppName);
		}

		public void MetapsFinalizeOfferOnError(MetapsPluginAndroid.Offer offer) {
			writeLog("Error with " + offer.AppName);
		}

		private void writeLog(string log) {
			SopDebugLog.Log(log);
		}
		/*Metaps Functions ends here*/
		#endregion
	}
}
