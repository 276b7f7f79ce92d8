/*
 * Sets up the store, login and message helpers once through a lazily built singleton, and keeps
 * the shop catalogue that other code reads through the DataCenter. When IsEnable is true at
 * construction, InitData initializes the helper singletons and registers a ShopStashData
 * container. It then asks SopBillManager for promotions, hooks its purchase events and listens for
 * buy-point requests on the NotificationCenter. Shop data is refilled from a server JSON response
 * or, when that is missing or unreadable, from the bill manager's local item list; both paths
 * clear the stash, add entities, then call NotifyChange once. The remaining public methods log and
 * forward to other singletons, or open pages whose URLs SopUrlHelper builds.
 */
using System;
using System.Collections;
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;

namespace JALVEDOR.SOP
{
	public class SopManager
	{
		#region Data
		/// <summary>
		/// Container registered with DataCenter under a fixed key; calling NotifyChange on it tells
		/// listeners that pShopStashData was refilled. It stays null when IsEnable was false at
		/// construction.
		/// </summary>
		DataContainer<ShopStashData> pShopStashDataContainer;

		/// <summary>
		/// Read only by the constructor and SopLoginIsReady; changing it after the singleton exists
		/// neither runs nor undoes InitData.
		/// </summary>
		static bool _IsEnable = true;
		public static bool IsEnable
		{
			get
			{
				return _IsEnable;
			}
			set{
				_IsEnable = value;
			}
		}
		#endregion
		#region Instance
		private static SopManager instance;
		private SopManager()
		{
			if (_IsEnable) {
				this.InitData();
			}
		}
		/// <summary>
		/// Lazily creates the singleton on first access. Create does the same ahead of time, so
		/// InitData runs at a chosen moment rather than on first use.
		/// </summary>
		public static SopManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SopManager();
				}
				return instance;
			}
		}
		/// <summary>
		/// When the layer is disabled this reports true, so callers waiting on login are never held
		/// up; otherwise it defers to SopLoginAndBindHelper.
		/// </summary>
		public bool SopLoginIsReady
		{
			get
			{
				if (IsEnable) {
					return SopLoginAndBindHelper.Instance.SopLoginIsReady;
				}
				return true;
			}
		}
		public static void Create()
		{
			if (instance == null)
			{
				instance = new SopManager();
			}
		}
		#endregion
		#region metaps

		public void LaunchMetapsOfferWall()
		{
		}

		#endregion
		#region Private Values
		ShopStashData pShopStashData{ get; set; }		//商店内容暂存
		#endregion

		#region Fuctions
		private void InitAdx()
		{
			AdXTracking.reportAppOpen(SopGameProperty.AdxClientId, SopGameProperty.ItunesId);
			AdXTracking.SendAdXEvent(SopGameProperty.AdxClientId, "Launch", string.Empty, string.Empty);
		}

		/// <summary>
		/// Returns string.Empty instead of throwing when PlayerPrefs raises PlayerPrefsException.
		/// </summary>
		public static string GetLoaclSaveString(string p_strKey)
		{
			string result = string.Empty;
			try
			{
				result = PlayerPrefs.GetString(p_strKey);
			}
			catch (PlayerPrefsException)
			{
			}
			return result;
		}

		/// <summary>
		/// Returns false if SetString threw, yet PlayerPrefs.Save still runs either way, so earlier
		/// pending writes are flushed.
		/// </summary>
		public static bool SaveLocalString(string p_strKey, string p_strValue)
		{
			bool result = true;
			try
			{
				PlayerPrefs.SetString(p_strKey, p_strValue);
			}
			catch (PlayerPrefsException)
			{
				result = false;
			}
			PlayerPrefs.Save();
			return result;
		}
		void InitFacebook()
		{
		}

		void InitDelegate()
		{

		}
		/// <summary>
		/// Detaches the three purchase handlers that InitData attached, so SopBillManager stops
		/// calling into this object.
		/// </summary>
		~SopManager()
		{
			SopBillManager.Instance.OnStoreItemPurchaseSuccessful -=OnMallPointPurchaseSuccessful;
			SopBillManager.Instance.OnStoreItemPurchaseCancelled -=OnMallPointPurchaseCancelled;
			SopBillManager.Instance.OnStoreItemPurchaseFailed -=OnMallPointPurchaseFailed;
		}
		/// <summary>
		/// Order matters: the stash and its container exist before the promotion request is sent,
		/// so the refill methods below always find them. The purchase handlers and the buy-points
		/// listener are attached only after the bill manager is initialized.
		/// </summary>
		void InitData()
		{
			SopLoginAndBindHelper.Instance.InitEmpty();
			SopMessageNotification.Instance.InitEmpty();
			this.pShopStashData = new ShopStashData();
			pShopStashDataContainer = DataCenter.Instance.CreateData<ShopStashData>("JALVEDOR.SharedData.ShopStashData", this.pShopStashData);
			SopBillManager.Instance.InitEmpty();
			SopBillManager.Instance.OnRequestShopPromotion();
			SopBillManager.Instance.OnStoreItemPurchaseSuccessful +=OnMallPointPurchaseSuccessful;
			SopBillManager.Instance.OnStoreItemPurchaseCancelled +=OnMallPointPurchaseCancelled;
			SopBillManager.Instance.OnStoreItemPurchaseFailed +=OnMallPointPurchaseFailed;
			// Other code asks for a purchase by posting this message with a product id string.
			NotificationCenter.Instance.AddListener<string>("JALVEDOR.NC.Manager.Sop.MSG_REQUEST_BUY_POINTS", OnRequestBuyPoints);
			InitAdx();
		}
		public void DebugLog(string str)
		{
			SopDebugLog.Log("[sopmanager]:" + str);
		}
		public  void ShowGoogleAccount()
		{
			this.DebugLog("ShowGoogleAccount");
			SopMessageNotification.Instance.ShowGoogleAcount();
		}
		public void LaunchTapjoyOfferWall() {

			try{
				SopTapjoyManager.Instance.ShowOfferWall();
			}catch(Exception ex)
			{
				SopDebugLog.Log(ex.Message);
			}
		}
		/// <summary>
		/// Starts a purchase only when the bill manager reports purchasing is possible. Otherwise
		/// it shows the localized text with id 1883 as an on-screen notice, and nothing is bought.
		/// </summary>
		void OnRequestBuyPoints(string pProductID)
		{
			if(SopBillManager.Instance.CanMakePurchase())
			{
				SopBillManager.Instance.PurchaseProduct(pProductID);
				this.DebugLog("you will buy product id:." + pProductID);
			}
			else
			{
				string text = JALVEDOR.CCMafia.UI.TextHelper.GetText(1883);
				OverScreenText.Push(text, false, false);
			}
		}
		/// <summary>
		/// The three purchase callbacks only log; they do not credit anything.
		/// </summary>
		void OnMallPointPurchaseSuccessful(StoreTransaction transaction)
		{
			this.DebugLog("Mall point purchase succeed.");
		}

		void OnMallPointPurchaseFailed(string error)
		{
			this.DebugLog(error);
		}

		void OnMallPointPurchaseCancelled(string error)
		{
			this.DebugLog(error);
		}
		/// <summary>
		/// 从StoreManager内获取商店信息
		/// </summary>
		void LoadLocalShopPromotionFromStoreManager()
		{
			this.DebugLog("LoadLocalShopPromotionFromStoreManager():url");
			// Rebuilds the stash from the bill manager's item list, mapping AppleStoreProductId to
			// pc_id, Comment to pc_name, Points to pc_point and Price to pcc_price_usd; other
			// entity fields keep their defaults. An empty list leaves an empty stash, but
			// listeners are still notified.
			pShopStashData.Clear();
			var data = SopBillManager.Instance.GetStoreItemList();
			for(int i=0;i<data.Count;i++)
			{
				ShopPromotionEntity entity = new ShopPromotionEntity();
				entity.pc_id = data[i].AppleStoreProductId;
				entity.pc_name = data[i].Comment;
				entity.pc_point = data[i].Points;
				entity.pcc_price_usd = data[i].Price;
				pShopStashData.AddShopData(entity);
			}
			pShopStashDataContainer.NotifyChange();
		}
		/// <summary>
		/// 拼服务器信息
		/// </summary>
		private void OnResponseShopPromotion(string pResponseMessage)
		{
			string result= pResponseMessage;
			this.DebugLog("[sopmanager] jsonstring:" + pResponseMessage);
			// A null response, or a body that does not decode to a JSON array, falls back to the
			// local item list, so the shop is always refilled.
			if(result == null)
			{
				this.LoadLocalShopPromotionFromStoreManager();
				return;
			}
			ArrayList cardInfoList = (ArrayList)MiniJSON.jsonDecode(result);
			if(cardInfoList == null)
			{
				this.LoadLocalShopPromotionFromStoreManager();
				return;
			}
			// Old entries are dropped only once the response is known to be an array.
			pShopStashData.Clear();
			foreach (var item in cardInfoList){
				Hashtable cardInfo = item as Hashtable;

				// Array elements that are not JSON objects are skipped silently.
				if (cardInfo == null)
				{
					continue;
				}

				ShopPromotionEntity entity = new ShopPromotionEntity();
				entity.pc_id = (string)cardInfo["pc_id"];
				entity.pc_name = (string)cardInfo["pc_name"];
				entity.pc_point = (string)cardInfo["pc_point"];
				// Fields arrive as strings. Convert.ToInt32 turns a missing (null) pc_type or
				// pc_flag into 0 and throws FormatException on a non-numeric value.
				entity.pc_type = Convert.ToInt32((string)cardInfo["pc_type"]);
				entity.pc_flag = Convert.ToInt32((string)cardInfo["pc_flag"]);
				// True for any value other than the string "0", including a missing key: "1" gives
				// true, "0" gives false.
				entity.pc_selected = (string)cardInfo["pc_selected"] != "0";
				entity.pc_credit_rate = (string)cardInfo["pc_credit_rate"];
				entity.pcc_price_usd = (string)cardInfo["pcc_price_usd"];
				entity.pcc_price_cfg = (string)cardInfo["pcc_price_cfg"];
				// Unboxed as double, so the value must be a JSON number rather than a quoted
				// string; MiniJSON stores numbers as double.
				entity.pc_free_point = (double)cardInfo["pc_free_point"];
				entity.pcc_memo = (string)cardInfo["pcc_memo"];

				pShopStashData.AddShopData(entity);
			}
			// Listeners are told once, after the whole list is built.
			pShopStashDataContainer.NotifyChange();
		}
		#endregion
		public void RateApplication()
		{
			this.DebugLog("RateApplication");
			SopMessageNotification.Instance.RateApplication();
		}

		/// <summary>
		/// Each Open method here asks SopUrlHelper for the URL at call time, so it carries the
		/// current SopGameProperty values, and passes it to Application.OpenURL.
		/// </summary>
		public void OpenLiveSupportInShop()
		{
			this.DebugLog("OpenLiveSupportInShop" + SopUrlHelper.getInstance().getLiveSupportInShopUrl());
			Application.OpenURL(SopUrlHelper.getInstance().getLiveSupportInShopUrl());
		}

		public void OpenLiveSupportInLogin()
		{
			this.DebugLog("OpenLiveSupportInShop" + SopUrlHelper.getInstance().getLiveSupportInLoginUrl());
			Application.OpenURL(SopUrlHelper.getInstance().getLiveSupportInLoginUrl());
		}

		public void OpenForumLink()
		{
			this.DebugLog("OpenLiveSupportInShop" + SopUrlHelper.getInstance().getForumLinkUrl());
			Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
		}
		public void OpenTicketSystem()
		{
			this.DebugLog("OpenLiveSupportInShop" + SopUrlHelper.getInstance().getTicketSystemUrl());
			Application.OpenURL(SopUrlHelper.getInstance().getTicketSystemUrl());
		}
		public void OpenTermsofService()
		{
			Application.OpenURL(SopUrlHelper.getInstance().getTermsofServiceUrl());
		}
		public void OpenPrivacyPolicy()
		{
			Application.OpenURL(SopUrlHelper.getInstance().getPrivacyPolicyUrl());
		}
	}
}
