/*
 * Connects TapjoyPlugin once through a lazily created MonoBehaviour singleton and shows its offer
 * wall. Init passes the player's JalvedorId as user_id, picks the per-platform connect call and
 * subscribes to show-offers failures; OnDestroy removes that subscription.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.SOP
{
	public class SopTapjoyManager : MonoBehaviour
	{
		#region Data
		static SopTapjoyManager instance;
		#endregion
		#region Instance
		/// <summary>
		/// Init runs synchronously here, so SopGameProperty.Instance.JalvedorId must already hold
		/// the user id when the singleton is first touched.
		/// </summary>
		public static SopTapjoyManager Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("Tapjoy_object");
					instance = go.AddComponent<SopTapjoyManager>();
					instance.Init();
				}
				return instance;
			}
		}
		#endregion

		#region Fuctions
		/// <summary>
		/// Init the Tapjoy plugin once the app started.
		/// </summary>
		void Init() {

			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidJNI.AttachCurrentThread();
			}

			Dictionary<string, object> connectOptions = new Dictionary<string, object>();
			string userId = SopGameProperty.Instance.JalvedorId;
			connectOptions.Add("user_id", userId);
			// Only Android and iOS connect; on any other platform the failure handler is still
			// attached, but no connect request is made.
			if (Application.platform == RuntimePlatform.Android)
			{
				TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_ANDROID_APP_ID", "YOUR_TAPJOY_ANDROID_SECRET_KEY", connectOptions);
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// iOS gets one extra option added to the same dictionary before connecting.
				connectOptions.Add("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");
				TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_IOS_APP_ID", "YOUR_TAPJOY_IOS_SECRET_KEY", connectOptions);
			}

			TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;
		}
		void OnDestroy()
		{
			TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;
		}
		/// <summary>
		/// 开启Tapjoy转换器
		/// </summary>
		public void ShowOfferWall() {
			TapjoyPlugin.ShowOffers();
		}

		void HandleShowOffersFailed()
		{
			SopDebugLog.Log("SOPTapjoyHelper.HandleShowOffersFailed()>>> Show Offers Failed!");
		}
		/// <summary>
		/// 初始化Singleton对象。
		/// </summary>
		public void InitData(MonoBehaviour pMono)
		{
			// Replaces the static instance with a new component on pMono's GameObject and connects
			// again. The previous component is not destroyed and keeps its own failure
			// subscription until it is.
			instance = pMono.gameObject.AddComponent<SopTapjoyManager>();
			instance.Init();
		}
		#endregion
	}

}
