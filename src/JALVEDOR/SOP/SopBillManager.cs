/*
 * Keeps a lazily created, scene-level singleton that runs the store: the shop promotion list,
 * reading the local store XML, and purchases made through Unibiller. The Instance getter builds
 * the GameObject and calls InitData, which registers the shared ShopStashData container, starts
 * the XML load on a helper object and subscribes to Unibiller events. A promotion reply from the
 * server, or the local XML list when the reply is missing or cannot be decoded, fills the stash.
 * The stash is then published with NotifyChange, every product id is registered with Unibiller,
 * and product data is initialised. When a purchase completes, the event is raised and the receipt
 * is posted to the server, whose reply becomes an on-screen message.
 */
using JALVEDOR.CCMafia.SharedData;
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.Authentication;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.NC;
using System;
using System.IO;
using System.Xml.Serialization;

using JALVEDOR.CCMafia.UI;
using JALVEDOR.Util;


namespace JALVEDOR.SOP
{
    /// <summary>
    /// MonoBehaviour used as a singleton through Instance. Other code should use that getter rather
    /// than add this component, because InitData only runs there.
    /// </summary>
    public class SopBillManager : MonoBehaviour
    {
        private static SopBillManager instance = null;
        public event System.Action<List<StoreItem>> OnStoreItemReceived;
        public event System.Action<string> OnStoreItemRequestFailed;
        public event System.Action<StoreTransaction> OnStoreItemPurchaseSuccessful;
        public event System.Action<string> OnStoreItemPurchaseFailed;
        public event System.Action<string> OnStoreItemPurchaseCancelled;
        public event System.Action<string> OnGoogleBillingSupported;
        public event System.Action<string> OnGoogleBillingNotSupported;

        ///////////////////////////////SOP Server
        private DataContainer<ShopStashData> pShopStashDataContainer;
        
        /// <summary>
        /// Promotion entries shared with other code through pShopStashDataContainer. After each
        /// change the whole list is rebuilt and NotifyChange is called once.
        /// </summary>
        private JALVEDOR.CCMafia.SharedData.ShopStashData pShopStashData
        {
            get;
            set;
        }

        //////////IAP and Android//////////////
        private PurchasableItem[] items;
        public SopJsonObject pSopJsonObject = null;

        /////////////Google Play/////////
        /////////////////////////////////
        private RootStore rootStore;


        /// <summary>
        /// Set only by onBillerReady. It stays false when Unibiller is never initialised, so
        /// CanMakePurchase reports false in that case.
        /// </summary>
        private bool m_canMakePayments;
        //google play 没有支持的商品列表，需要自定义一个。抓取到 apple可购买的商品产品id时就保存下来。购买时使用
        private string m_strProductCurrentPurchase = null;

		private System.Collections.Hashtable m_ProductNeedConsumed = null;
        private List<NodeStoreItem> pStoreItemList;
        ////////////////////////////////

        private List<StoreItem> storeItems;

        //越狱的时候，就要进入SOP进货，向SOP请求并管理购买后请求赔偿接口
        private List<ShopPromotionItem> ProductsList;
        /// <summary>
        /// Must run once per instance before any other member is used. It creates the stash,
        /// subscribes to the promotion notification, starts the asynchronous XML load and hooks
        /// Unibiller.
        /// </summary>
        public void InitData()
        {
            pShopStashData = new ShopStashData();
            pShopStashDataContainer =  DataCenter.Instance.CreateData<ShopStashData>("JALVEDOR.SharedData.ShopStashData", pShopStashData);

            NotificationCenter.Instance.AddListener<string>("JALVEDOR.NC.Manager.Sop.MSG_RESPONSE_SHOPPROMOTION",OnResponseShopPromotion);
            
            // Starts empty and is filled only when the XML coroutine finishes. Until then, the
            // local fallback finds no items.
            pStoreItemList = new List<NodeStoreItem>();
            
            // Asynchronous: the list is still empty when this returns, and RequestProductData runs
            // only after the download and deserialisation finish.
            this.LoadXml();//it will call loadxmlsynchronousfinished function when load xml file complete.

            this.ReigsterEvents();

        }

        void OnDestroy()
        {
            pStoreItemList.Clear();
            pStoreItemList = null;

            this.UnregisterEvents();
        }
        //Init member for empty function for cache manager
        public void InitEmpty()
        {
            
        }

        public void DebugLog(string str)
        {
        }

        //preview object by singleton pattern 
        public static SopBillManager Instance
        {
            get
            {              
                // The field is assigned before InitData runs. Code reached from InitData that
                // reads Instance therefore gets this same object instead of creating a second one.
                if (instance == null)
                {
                    GameObject gameObject = new GameObject("_SopBillManager");
                    instance = gameObject.AddComponent<SopBillManager>();
                    instance.InitData();
                }
                return instance;
            }
        }

        //request shopPromotion from Server
        public void OnRequestShopPromotion()
        {
            // The reply comes back through OnResponseShopPromotion, the same handler that also
            // listens for the notification registered in InitData.
            string strUrl = SopUrlHelper.getInstance().getShopPromotionUrl();
            DebugLog(strUrl);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(strUrl, new System.Action<string>(OnResponseShopPromotion), this);
        }

        /// <summary>
        /// Fallback used when the server gives no usable promotion list. It rebuilds the stash from
        /// the XML store items, mapping the product id, comment, points and price. pc_type, pc_flag
        /// and the discount fields are left at their defaults.
        /// </summary>
        private void LoadLocalShopPromotionFromStoreManager()
        {
            // Clearing first makes the stash a copy of the XML list rather than an addition to
            // earlier entries.
            pShopStashData.Clear();
    
            List<NodeStoreItem> localList = SopBillManager.Instance.GetStoreItemList();
            for (int index = 0; index < localList.Count; index++)
            {
                ShopPromotionEntity shopPromotionEntity = new ShopPromotionEntity();
                shopPromotionEntity.pc_id = localList[index].AppleStoreProductId;
                shopPromotionEntity.pc_name = localList[index].Comment;
                shopPromotionEntity.pc_point = localList[index].Points;
                shopPromotionEntity.pcc_price_usd = localList[index].Price;
                this.pShopStashData.AddShopData(shopPromotionEntity);
            }
            // Listeners are told once, after the full list is in place.
            pShopStashDataContainer.NotifyChange();
            this.CheckPromotionItemWithUnibill();

            Unibiller.InitProductData();
        }

        /// <summary>
        /// Parses the promotion reply, a JSON array of objects with string-valued fields except
        /// pc_free_point. A null string or a decode that yields null falls back to the local XML
        /// list.
        /// </summary>
        private void OnResponseShopPromotion(string pResponseMessage)
        {
            // The request object is finished once its reply arrives. Dropping it here also lets
            // onPurchasedCompletely create its own.
            pSopJsonObject = null;

            string strJsonString = pResponseMessage;
            DebugLog(" jsonstring:" + strJsonString);

            if (strJsonString == null)
            {
                //on error. still load shoppromotion from store xml
                LoadLocalShopPromotionFromStoreManager();
                return;
            }

            ArrayList jsonDecode = (ArrayList)MiniJSON.jsonDecode(strJsonString);
            if (jsonDecode == null)
            {
                LoadLocalShopPromotionFromStoreManager();
                return;
            }

            pShopStashData.Clear();
            foreach (var item in jsonDecode)
            {
                Hashtable data = item as Hashtable;
                // Array elements that are not JSON objects are skipped.
                if(data == null) continue;

                ShopPromotionEntity shopPromotionEntity = new ShopPromotionEntity();
                shopPromotionEntity.pc_id = (string)data["pc_id"];
                shopPromotionEntity.pc_name = (string)data["pc_name"];
                shopPromotionEntity.pc_point = (string)data["pc_point"];
                shopPromotionEntity.pc_type = Convert.ToInt32((string)data["pc_type"]);
                shopPromotionEntity.pc_flag = Convert.ToInt32((string)data["pc_flag"]);
                // Only the exact string "0" gives false. Any other value, including a missing key
                // (null), counts as selected.
                shopPromotionEntity.pc_selected = ((string)data["pc_selected"] == "0") ? false : true;
                shopPromotionEntity.pc_credit_rate = (string)data["pc_credit_rate"];
                shopPromotionEntity.pcc_price_usd = (string)data["pcc_price_usd"];
                shopPromotionEntity.pcc_price_cfg = (string)data["pcc_price_cfg"];
                shopPromotionEntity.pc_free_point = (double)data["pc_free_point"];
                shopPromotionEntity.pcc_memo = (string)data["pcc_memo"];

                // new_points is the base points plus the free points. For example, pc_point "100"
                // with pc_free_point 15 gives "115".
                int iPcPoint = Convert.ToInt32(shopPromotionEntity.pc_point);
                int iFreePoind = (int)shopPromotionEntity.pc_free_point;
                shopPromotionEntity.new_points = (iPcPoint + iFreePoind).ToString();
                if (iFreePoind > 0)
                {
                    // Bonus as a whole percentage of the base points, rounded half up. For 7 free
                    // on 30 points: 7*100/30 = 23.33, plus 0.5 is 23.83, truncated to 23, so
                    // "23%". For 15 free on 100 points it gives "15%".
                    int iRate = (int)(iFreePoind * 100.0f / iPcPoint + 0.5f);
                    shopPromotionEntity.discount_rate = iRate.ToString() + "%";
                    shopPromotionEntity.isDisccount = true;
                }

                // Flags 1 to 4 map to Normal, Discount, HotSale and NewProduct. Only HotSale and
                // NewProduct also set a promotion text. Any other flag leaves flagType at its
                // default.
                if (shopPromotionEntity.pc_flag == 1)
                {
                    shopPromotionEntity.flagType = ShopFlagType.Normal;
                }else if (shopPromotionEntity.pc_flag == 2)
                {
                    shopPromotionEntity.flagType = ShopFlagType.Discount;
                }else if (shopPromotionEntity.pc_flag == 3)
                {
                    shopPromotionEntity.flagType = ShopFlagType.HotSale;
                    shopPromotionEntity.promotionText = "hot";
                }else if (shopPromotionEntity.pc_flag == 4)
                {
                    shopPromotionEntity.flagType = ShopFlagType.NewProduct;
                    shopPromotionEntity.promotionText = "new";
                }
                this.pShopStashData.AddShopData(shopPromotionEntity);
            }
            pShopStashDataContainer.NotifyChange();
            // Runs before Unibiller.InitProductData, as in the fallback path, so every id in the
            // stash is already known to Unibiller when product data is initialised.
            this.CheckPromotionItemWithUnibill();

            Unibiller.InitProductData();
            DebugLog("billmanager is end");
        }

        /// <summary>
        /// Registers with Unibiller any stash product id it does not yet know. Ids it already has
        /// are left untouched, so repeated calls add nothing twice.
        /// </summary>
        private void CheckPromotionItemWithUnibill()
        {
            List<ShopPromotionEntity> lst = pShopStashData.GetList();
            for (int i = 0; i < lst.Count; i++ )
            {
                ShopPromotionEntity entity = lst[i];
                PurchasableItem item = Unibiller.GetPurchasableItemById(entity.pc_id);
                if (item == null)
                {
                    Unibiller.AddPurchaseItem(entity.pc_id);
                    DebugLog("we need to add purchaseid to unibiller:" + entity.pc_id);
                }
            }
        }

        /// <summary>
        /// Drops the singleton reference. The Instance read on the next line then builds a fresh
        /// GameObject and runs InitData again.
        /// </summary>
        public void ClearCache()
        {
            instance = null;
            Instance.InitEmpty();
        }

        /// <summary>
        /// Coroutine run on the helper object made by LoadXml. It downloads the XML from streaming
        /// assets, replaces pStoreItemList with its StoreItems, then calls pAction.
        /// </summary>
        private IEnumerator LoadXmlSynchronous(MonoBehaviour pBehaviour, Action pAction)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(RootStore));

            string pXmlPath = string.Empty;
            pXmlPath = "StoreAndroid.xml";
            WWW pWWW = this.GetXmlFileWWW(pXmlPath);
            // Yielding the WWW suspends until the download finishes. The loop below then only
            // checks for a reported error.
            yield return pWWW;
            while (!pWWW.isDone)
            {
                if (!string.IsNullOrEmpty(pWWW.error))
                {
                    DebugLog("storemanagerload xml error:" +pWWW.error);
                    break;
                }
                yield return 0;
            }

            // Destroy takes effect at the end of the frame, so the parsing below still runs in
            // this frame, before the host object is gone.
            Destroy(pBehaviour.gameObject);
            StringReader sr = new StringReader(pWWW.text);
            rootStore = serializer.Deserialize(sr) as RootStore;
            // Cleared before copying, so a reload replaces the list instead of appending to it.
            pStoreItemList.Clear();
            for (int i = 0; i < rootStore.StoreItems.Count; i++)
            {
                pStoreItemList.Add(rootStore.StoreItems[i]);
            }

            if (pAction != null)
            {
                pAction();
            }
        }

        /// <summary>
        /// Gets the store item list.
        /// </summary>
        /// <returns>The store item list.</returns>
        public List<NodeStoreItem> GetStoreItemList()
        {
            // Returns the live list, not a copy. Callers see it fill once the XML load completes.
            return pStoreItemList;
        }

        //this function will be called that load xml complete when inited
        private void LoadXmlSynchronousFinished()
        {
            this.RequestProductData();
        }
        /// <summary>
        /// Loads the xml.
        /// </summary>
        private void LoadXml()
        {
            // A separate object hosts the coroutine. Marking it DontDestroyOnLoad keeps a scene
            // change from stopping the download; the coroutine destroys the object itself when
            // done.
            GameObject gameObject = new GameObject("_StoreManagerLoadXml");
            DontDestroyOnLoad(gameObject);
            MonoBehaviour behaviour = gameObject.AddComponent<CoroutineHost>();
            behaviour.StartCoroutine(this.LoadXmlSynchronous(behaviour, new Action(this.LoadXmlSynchronousFinished)));
        }


        /// <summary>
        /// Gets the xml file W.
        /// </summary>
        /// <returns>The xml file W.</returns>
        /// <param name="pXmlFile">P xml file.</param>
        private WWW GetXmlFileWWW(string pXmlFile)
        {
            string pPath = null;
            string strAssetPath = "/GameData/Xmls/";

            // The file is looked up under /GameData/Xmls/ in streaming assets. The returned WWW
            // starts the request as soon as it is created.
            pPath = JALVEDOR.Asset.AssetManagerUtils.GetStreamingAssetFilePath(strAssetPath, pXmlFile);

            return new WWW(pPath);
        }

        public void ResponseProductsInfo (object obj)
		{
            // Calls go through Instance, so they reach the singleton even if this method is
            // invoked on another component.
            SopBillManager.Instance.HandleSOPProductsInfo();

            DebugLog("StoreManager.ResponseProductsInfo()>>> Got ResponseProductsInfo!");
            
            SopBillManager.Instance.RequestProductData();
		}


        public void HandleSOPProductsInfo()
        {
            
      
        }

        public List<StoreItem> getStoreItems()
        {
            return  storeItems;
        }

        public List<ShopPromotionItem> getProductsList()
        {
            return ProductsList;
        }

        /// <summary>
        /// Determines whether this instance can make purchase.
        /// </summary>
        /// <returns><c>true</c> if this instance can make purchase; otherwise, <c>false</c>.</returns>
        public bool CanMakePurchase()
        {
            return m_canMakePayments;
        }
        /// <summary>
        /// Purchases the product.
        /// </summary>
        /// <param name="pProductID">Product id</param>
        public void PurchaseProduct( string pProductID )
        {
            this.DebugLog("you will buy projuct id: " + pProductID);
           // The result arrives later through the Unibiller callbacks registered in
           // ReigsterEvents: onPurchasedCompletely, onPurchasedFailed or onCancelled.
           Unibiller.initiatePurchase(pProductID, string.Empty);
        }

        public void RequestProductData()
        {
        
        }
        /// <summary>
        /// Subscribes to Unibiller and starts it, but only when the unibillInventory.json resource
        /// loads. Without it, no handler is attached and m_canMakePayments stays false.
        /// </summary>
        private void ReigsterEvents()
		{
            //these code for SOP demo platform
            if (Resources.Load("unibillInventory.json") == null)
            {
                return;
            }
            

            
			// The handlers are attached before Initialise, so the onBillerReady raised by
			// initialisation has a subscriber.
			Unibiller.onBillerReady += onBillerReady;
			Unibiller.onTransactionsRestored += onTransactionsRestored;
			Unibiller.onPurchaseCancelled += onCancelled;
			Unibiller.onPurchaseFailed += onPurchasedFailed;
			Unibiller.onPurchaseCompleteEvent += onPurchasedCompletely;
            
			Unibiller.Initialise();
            
			
		}

        /// <summary>
        /// Called from OnDestroy. Removing a handler that was never added, as when ReigsterEvents
        /// returned early, has no effect in C#.
        /// </summary>
        private void UnregisterEvents()
        {
            Unibiller.onBillerReady -= onBillerReady;
            Unibiller.onTransactionsRestored -= onTransactionsRestored;
            Unibiller.onPurchaseCancelled -= onCancelled;
            Unibiller.onPurchaseFailed -= onPurchasedFailed;
            Unibiller.onPurchaseCompleteEvent -= onPurchasedCompletely;
        }

        /// <summary>
        /// Purchases are allowed only when Unibiller reports SUCCESS; any other state turns them
        /// off.
        /// </summary>
        private void onBillerReady(UnibillState state)
        {
            if (state == UnibillState.SUCCESS)
            {
                m_canMakePayments = true;
            }
            else
            {
                m_canMakePayments = false;
            }
            DebugLog("onBillerReady:"+ state);
        }

        private void onTransactionsRestored(bool success)
        {
            DebugLog("Transactions restored." + success);
        }

        private void onCancelled(PurchasableItem item)
        {
            DebugLog("Purchase cancelled: " + item.Id);
        }

        private void onPurchasedFailed(PurchasableItem item)
        {
            DebugLog("Purchase failed: " + item.Id);
        }

        /// <summary>
        /// Handles a completed purchase. It clears the pending Android product id, wraps the event
        /// in a StoreTransaction, raises OnStoreItemPurchaseSuccessful, then posts the receipt to
        /// the buy-notify URL.
        /// </summary>
        private void onPurchasedCompletely(PurchaseEvent e)
        {     
            DebugLog("Receipt: " + e.Receipt);
            DebugLog(string.Format("{0} has now been purchased {1} times.", 
                e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));
            DebugLog("purchaseSuccessful()>>>purchased product: " + e.PurchasedItem.Id + " - " + e.PurchasedItem.name);
            m_strProductCurrentPurchase = null;

            StoreTransaction pTransaction = new StoreTransaction();
            pTransaction.SetStoreKitTransaction(e);
            
            // Subscribers are told before the server notification is sent and before its reply
            // arrives.
            if (this.OnStoreItemPurchaseSuccessful != null)
            {
                this.OnStoreItemPurchaseSuccessful(pTransaction);
            }


            string strBuyNotifyUrl = SopUrlHelper.getInstance().getBuyNotifyUrl();
            if (SopLoadJsonHelper.getInstance() != null)
            {
                // The form carries the transaction's original JSON as signed_data, its signature,
                // and the user id as a decimal string in u_id.
                WWWForm pForm = new WWWForm();
                pForm.AddField("signed_data", pTransaction.OriginalJson);
                DebugLog("StoreManager.purchaseSuccessful()>>>>> signed_data is [" + pTransaction.OriginalJson + "]");
                pForm.AddField("signature", pTransaction.signature);

                long lJalvedorId = AuthManager.Instance.UserID;

                string strJalvedorId = Convert.ToString(lJalvedorId);

                pForm.AddField("u_id", strJalvedorId);
                DebugLog("StoreManager.purchaseSuccessful()>>>>> u_id is [" + strJalvedorId + "]");

                // Replaces any earlier request object. The server's answer goes to
                // OnPayNotifyToJALVEDORFromSopServer.
                pSopJsonObject = new SopJsonObject();
                pSopJsonObject.InitData(strBuyNotifyUrl, pForm, new System.Action<string>(OnPayNotifyToJALVEDORFromSopServer), this);


            }
            else
            {
                DebugLog("StoreManager.purchaseSuccessful() == null");
            }
        }

        //Android 下单
        public void PurchaseProductAndroid( string pProductID )
        {
            // Only records the pending product id; no purchase is started here.
            // onPurchasedCompletely sets it back to null.
            m_strProductCurrentPurchase = string.Copy(pProductID);

            DebugLog("preparing to purchase product: " + m_strProductCurrentPurchase);
        }

        //sop server return message to SOP server.
        private void OnPayNotifyToJALVEDORFromSopServer(string strResponseMessage)
        {
            // An empty or null reply shows nothing. Otherwise code starts at -1 and stays there
            // when the reply does not decode to a JSON object, so that case is shown as a failure.
            string jsonString = strResponseMessage;
            bool bShowError = false;
            string strError = string.Empty;

//            {"notification_id":"JALVEDOR789102323","order_id":"3710960","code":0,"msg":"0k!"};0-OK 1000-OrderID为空或没有此Order;1001-sign验证不正确;1002-notification_id 为空；9999-非正常错误

            if (string.IsNullOrEmpty(jsonString))return;
            string notification_id = string.Empty;
            string order_id = string.Empty;
            int code = -1;
            string msg = string.Empty;

            Hashtable jsonDecode = (Hashtable)MiniJSON.jsonDecode(jsonString);
            if (jsonDecode != null)
            {
                notification_id = (string)jsonDecode["notification_id"];
                order_id = (string)jsonDecode["order_id"];
                // MiniJSON returns JSON numbers as double, so this branch turns the numeric code
                // into an int.
                if (jsonDecode["code"].GetType() == typeof(double))
                {
                    code = (int)(double)jsonDecode["code"];
                }
                else if (jsonDecode["code"].GetType() == typeof(Int16))
                {
                    code = (int)jsonDecode["code"];
                }
                msg = (string)jsonDecode["msg"];
            }
            string log_str = string.Format("notification_id: {0}, order_id: {1}, code:{2}, msg:{3}; ", notification_id, order_id, code, msg);
            DebugLog(" >>jsonDecode is:" + log_str);
            // Code 0 selects text 1872 and any other code selects text 1873; the third argument to
            // Push is true only for code 0.
            if (code == 0)
            {
                strError = TextHelper.GetText(1872);
                bShowError = false;
            }
            else
            {
                strError = TextHelper.GetText(1873);
                bShowError = true;
            }
            if (!string.IsNullOrEmpty(strError))
            {
                bool loging = !bShowError;
                OverScreenText.Push(strError, false, loging);
            }
          
        }
        
    }

}; 
