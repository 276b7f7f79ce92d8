/*
 * Lists gift-box cash rewards and tasks as GiftBoxItem rows in a grid and reacts to notifications
 * about reward results. Start registers five listeners, creates the row map, subscribes to the
 * gift-box data container and draws its current data at once; OnDestroy removes each listener with
 * the same key and signature. Each data change walks the visible cash rewards and then the
 * extended tasks, refreshing the row stored under a record's Id or instantiating a new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.SharedData;
namespace JALVEDOR.CCMafia.UI
{
	public class GiftBoxSection : Subsection
	{
		const string WINDOW_SCENE_NAME = "GiftBox";

		public GameObject gameObjectGiftBoxItemPrefab;
		public UIGrid pGiftBoxGrid;
		public Hashtable pHashtableObject;
		DataContainer<GiftBoxData> giftBoxDataContainer;
		DataContainer<PlayerData>  playerDataContainer;
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so it is non-null only while a section exists.
		/// </summary>
		public static GiftBoxSection Instance;
		
		public static void OpenWindow()
		{

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			WindowManager.Instance.PushDialog(
				WindowSceneLoader.Loader(WINDOW_SCENE_NAME),
				parameters);
		}

		public override void Awake ()
		{
			base.Awake ();
			Instance = this;
		}

		// Use this for initialization
		void Start () 
		{
			
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_HERO_NEED_MOREROOM", OnRequestRewardHeroNeedMoreRoom);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_MORE_EVENTS", OnRequestRewardMoreEvents);
			NotificationCenter.Instance.AddListener ("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FREE_GOLD", OnRequestRewardFreeGold);
			NotificationCenter.Instance.AddListener ("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_LINK_GOOGLEACCOUNT", OnRequestRewardLinkGoogleAccount);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FIVE_STAR", OnRequestRewardFiveStar);
			
			// Created before the first data pass, because InstantiateItem looks rows up in it.
			pHashtableObject = new Hashtable ();
			
			
			giftBoxDataContainer = DataCenter.Instance.GetData<GiftBoxData> ("JALVEDOR.SharedData.GiftBoxData");
			giftBoxDataContainer.OnDataChanged += OnGiftBoxDataGetChanged;

			// Drawing the current data here covers data that was loaded before the subscription.
			OnGiftBoxDataGetChanged (giftBoxDataContainer.Data);

			SetTitle ();
		}

		void OnDestroy()
		{
			Instance = null;
			giftBoxDataContainer.OnDataChanged -= OnGiftBoxDataGetChanged;
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_HERO_NEED_MOREROOM", OnRequestRewardHeroNeedMoreRoom);

			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_MORE_EVENTS", OnRequestRewardMoreEvents);
			NotificationCenter.Instance.RemoveListener ("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FREE_GOLD", OnRequestRewardFreeGold);
			NotificationCenter.Instance.RemoveListener ("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_LINK_GOOGLEACCOUNT", OnRequestRewardLinkGoogleAccount);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FIVE_STAR", OnRequestRewardFiveStar);
		}

		void OnRequestRewardMoreEvents()
		{
			// Closes this dialog before opening the events window.
			WindowManager.Instance.PopDialog ();
			Debug.Log ("OnRequestRewardMoreEvents");
			EventCarnivalSection.OpenWindow ();
		}

		void OnRequestRewardFiveStar()
		{
			DebugLog("OnRequestRewardFiveStar..........");
			SopManager.Instance.RateApplication ();
		}

		void OnRequestRewardLinkGoogleAccount()
		{
			SopManager.Instance.ShowGoogleAccount ();
		}

		void OnRequestRewardFreeGold()
		{
			Debug.Log ("OnRequestRewardFreeGold");
			SopManager.Instance.LaunchTapjoyOfferWall ();
		}

		void OnRequestRewardHeroNeedMoreRoom(int pRewardId)
		{
			// The title, body and button texts all come from TextHelper; only the body index
			// depends on UIUtil.
			int textIndex = UIUtil.GetTextIndexForNotEnoughHeroSlots();
			PromptPopup.OpenWindow(JALVEDOR.CCMafia.UI.TextHelper.GetText(68),
			                       JALVEDOR.CCMafia.UI.TextHelper.GetText(textIndex),
			                       JALVEDOR.CCMafia.UI.TextHelper.GetText(1));
		}

		void DebugLog (string pStr)
		{
			SopDebugLog.Log (pStr);
		}

		void OnGiftBoxDataGetChanged (GiftBoxData pData)
		{
			if (pData == null) {
				return;
			}

			Dictionary<int, CashRewardSharedData> cashRewards = pData.GetCashRewardSharedDataMap ();
			// i numbers new rows across both maps: two visible cash rewards take 1 and 2, and the
			// first task takes 3. Only cash rewards are filtered by IsVisible.
			int i = 1;
			if (cashRewards != null) {
				foreach (CashRewardSharedData data in cashRewards.Values) {
					if (!data.IsVisible) {
						continue;
					}
					this.InstantiateItem (data, i);
					i++;
				}
			}

			Dictionary<int, ExtendTaskSharedData> extendTasks = pData.GetExtendTaskSharedDataMap ();
            if (extendTasks != null)
            {
                foreach (ExtendTaskSharedData data1 in extendTasks.Values)
                {
                    DebugLog("id;" + data1.Id + " isenable:" + data1.IsEnable);
                    this.InstantiateItem(data1, i);
                    i++;
                }
			}
		}

		public void ButtonFreeGetClick()
		{
			SopManager.Instance.LaunchTapjoyOfferWall ();
		}

		void InstantiateItem(GiftBoxBaseData pData, int pIndex)
		{
			
			if (gameObjectGiftBoxItemPrefab == null) {
				return;
			}
			

			// An Id already in the map refreshes that row in place, and pIndex is then ignored.
			if (pHashtableObject.Contains (pData.Id)) {
				
				GiftBoxItem pGiftBoxItem = pHashtableObject [pData.Id] as GiftBoxItem;
				if (pGiftBoxItem != null) {
					pGiftBoxItem.InitData (pData);
				}
				this.UIGridResetPosition ();
				return;
			}
			
			GameObject pGameObject = Instantiate (gameObjectGiftBoxItemPrefab) as GameObject;
			pGameObject.name = "GiftBox_" + pIndex.ToString ();
			// Setting transform.parent keeps the world transform, so the local position and scale
			// are reset to sit the row in the grid.
			pGameObject.transform.parent = pGiftBoxGrid.gameObject.transform;
			pGameObject.transform.localPosition = Vector3.zero;
			pGameObject.transform.localScale = Vector3.one;
			
			GiftBoxItem pGiftBoxItem2 = pGameObject.GetComponent<GiftBoxItem> ();
			if (pGiftBoxItem2 != null) {
				pGiftBoxItem2.InitData (pData);
			}
			// The entry is stored even when GiftBoxItem is missing; that Id then maps to null, and
			// later refreshes skip it.
			pHashtableObject [pData.Id] = pGiftBoxItem2;
			
			this.UIGridResetPosition ();
		}

		void UIGridResetPosition ()
		{
			if (pGiftBoxGrid != null) {
				pGiftBoxGrid.Reposition ();
			}
		}

		protected override void SetTitle() {
			if (mSectionWindow != null) {
				// A TitleTextID of 0 uses the literal TitleName; any other value is a text entry
				// id. Without mSectionWindow, nothing happens.
				if  (TitleTextID == 0) {
					mSectionWindow.SetTitle(TitleName);
				}
				else {
					mSectionWindow.SetTitleToTextEntry(TitleTextID);
				}
			}
		}
	}
}
