/*
 * Runs the Store dialog, which switches between a category menu and a scrolling item list built in
 * one UIGrid. OpenWindow and OpenWindowToCatagory push the Store scene with a category parameter.
 * SetupDialog reads that parameter and goes straight to the list unless it is None. Picking a
 * category adds promotion, purchase or building rows under ItemRoot and repositions the grid. Each
 * reposition rebuilds the grid collider. Back destroys those rows, keeping the coming-soon
 * placeholders, and shows the menu again.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.UI;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;


namespace JALVEDOR.CCMafia.UI
{
	public class ShopSection : Subsection
	{
		/// <summary>
		/// None keeps the menu open; for building categories the enum's integer value is the
		/// category number passed to the shop data.
		/// </summary>
		public enum ShopCatagoryType
		{
			None = 0,
			Resource,
			Offence,
			Defence,
			Stash,
			Shield,
			Decoration
		}
		
		private const string WINDOW_SCENE_NAME = "Store";
		/// <summary>
		/// Dialog parameter key; both openers set it, so SetupDialog can read it without a
		/// missing-key check.
		/// </summary>
		private const string PARAM_SHOP_CATAGORY = "__shop_catagory__";
		
		public SubsectionBackButton BackButton;
		public GameObject ChoiceMenuGameObject, ItemListGameObject;
		public ShopChoiceButton[] ChoiceButtons;
		public GameObject ShopItemPrefab, ShopPurchaseItemPrefab, ShopPromotionItemPrefab;
		public UIScrollView ScrollView;
		public UIGrid ItemRoot;
		public GameObject[] ComingSoonItems;
		
		/// <summary>
		/// Callbacks are wired here and again in SetupDialog; OnDestroy clears them and removes the
		/// reposition handler.
		/// </summary>
		private void Start ()
		{
			BackButton.SetCallback(OnBack);
			ItemRoot.onReposition += ResizeCollider;
			for (int i = 0; i < ChoiceButtons.Length; i++)
			{
				ChoiceButtons[i].callback = OnCatagoryPick;
			}
		}
		
		private void OnDestroy()
		{
			BackButton.SetCallback(null);
			ItemRoot.onReposition -= this.ResizeCollider;
			for (int i = 0; i < ChoiceButtons.Length; i++)
			{
				ChoiceButtons[i].callback = null;
			}
		}
		
		public override void SetupDialog (Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			BackButton.SetCallback(OnBack);
			for (int i = 0; i < ChoiceButtons.Length; i++)
			{
				ChoiceButtons[i].callback = OnCatagoryPick;
			}
			SetTitle();
			// The boxed enum is unboxed as its underlying int and cast back.
			OnCatagoryPick((ShopCatagoryType)(int)parameters[PARAM_SHOP_CATAGORY]);
			base.SetupDialog(parameters, onSetupDone);
		}
		
		public static void OpenWindow ()
		{
			Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();
			parameters[PARAM_SHOP_CATAGORY] = ShopCatagoryType.None;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		
		public static void OpenWindowToCatagory (ShopCatagoryType pType)
		{
			Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();
			parameters[PARAM_SHOP_CATAGORY] = pType;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		
		public void OnFreeGold ()
		{
			SopManager.Instance.LaunchTapjoyOfferWall();
		}

		public void OnContactSupport()
		{
			SopManager.Instance.OpenLiveSupportInShop();
		}
		
		/// <summary>
		/// Runs from the back button before that button itself pops the dialog, unless the button
		/// is marked internal.
		/// </summary>
		private void OnBack ()
		{
			SetTitle();
			NGUITools.SetActive(ItemListGameObject, false);
			NGUITools.SetActive(ChoiceMenuGameObject, true);
			ClearItems();
		}
		
		/// <summary>
		/// Adds rows without clearing, so the list must be empty, as it is after OnBack, before a
		/// second pick.
		/// </summary>
		private void OnCatagoryPick (ShopCatagoryType type)
		{
			if (type == ShopCatagoryType.None) return;
			NGUITools.SetActive(ItemListGameObject, true);
			NGUITools.SetActive(ChoiceMenuGameObject, false);
			
			mSectionWindow.SetTitle(GetTitle(type));
			// Stash lists promotion rows first, then purchase rows without gem items.
			if (type == ShopCatagoryType.Stash)
			{
				GetShopPromotion();
                PurchaseShopData purchases = GameData.Instance.ShopData.getPurchaseGemAndResourcesShopData();
				foreach (PurchaseShopDataItem item in purchases.ShopItems)
				{
					if (item.buyType == PurchaseShopDataItem.BuyType.Gems)
					{
						continue;//Create separate page for Gems, as they require external handling
					}
					
					AddShopPurchaseItem(item);
				}
			}
			else if (type == ShopCatagoryType.Shield)
			{
                PurchaseShopData purchases = GameData.Instance.ShopData.getPurchaseShieldShopData();
				foreach (PurchaseShopDataItem item in purchases.ShopItems)
				{
					AddShopPurchaseItem(item);
				}
			}
			else
			{
				
				// Any other category lists building rows from the ids the shop data gives for the
				// category number.
				int[] building = GameData.Instance.ShopData.getBuildingCatagoryBuildingIDS((int)type);
				
				for (int i = 0; i < building.Length; ++i)
				{
					AddShopItem(building[i]);
				}
			}
			// Placeholders are switched after the rows are added, then the scroll resets and the
			// grid lays everything out.
			SetComingSoon(type);

			ScrollView.ResetPosition();
			ItemRoot.Reposition();
		}
		
		#region Promo Code
		/// <summary>
		/// Adds one promotion row per entry in the shared stash data, named with a "0_" prefix and
		/// the index; without data it only logs an error.
		/// </summary>
		private void GetShopPromotion()
		{
			DataContainer<ShopStashData> mShopPromotionContainer = DataCenter.Instance.GetData<ShopStashData>("JALVEDOR.SharedData.ShopStashData");
			
			if (mShopPromotionContainer.Data != null)
			{
				List<ShopPromotionEntity> mList = mShopPromotionContainer.Data.GetList();
				
				for (int i = 0; i < mList.Count; i++)
				{
					ShopPromotionEntity Entity = mList[i];
					
					GameObject ShopPromo = NGUITools.AddChild(ItemRoot.gameObject, ShopPromotionItemPrefab);
					ShopPromo.name = "0_" + i.ToString() + "BuyGold";
					
					ShopPromotionItem mShopPromotion = ShopPromo.GetComponent<ShopPromotionItem>();
					
					
					if (mShopPromotion != null)
					{
						mShopPromotion.InitData(Entity);
					}
				}
				
				ItemRoot.repositionNow = true;
				ItemRoot.Reposition();
			}
			else
			{
				Debug.LogError("SOP purchase data null");
			}
		}
		#endregion
		
		private string GetTitle (ShopCatagoryType pType)
		{
			switch (pType)
			{
			case ShopCatagoryType.Decoration:
				return TextHelper.GetText(1603);
			case ShopCatagoryType.Defence:
				return TextHelper.GetText(1606);
			case ShopCatagoryType.Offence:
				return TextHelper.GetText(1605);
			case ShopCatagoryType.Resource:
				return TextHelper.GetText(1604);
			case ShopCatagoryType.Shield:
				return TextHelper.GetText(1602);
			case ShopCatagoryType.Stash:
				return TextHelper.GetText(1601);
			default :
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Keeps the z of the existing BoxCollider center while AddWidgetCollider refits the
		/// collider around the current children, so ItemRoot must already have a BoxCollider.
		/// </summary>
		private void ResizeCollider ()
		{
			float zPosition = ItemRoot.GetComponent<BoxCollider>().center.z;
			BoxCollider collider = NGUITools.AddWidgetCollider(ItemRoot.gameObject);
			collider.center = new Vector3(collider.center.x, collider.center.y, zPosition);
		}
		
		private void AddShopItem (int pID)
		{
			ShopItem item = NGUITools.AddChild(ItemRoot.gameObject, ShopItemPrefab).GetComponent<ShopItem>();
			item.SetData(pID);
		}
		
		private void AddShopPurchaseItem (PurchaseShopDataItem pItem)
		{
			ShopPurchaseItem item = NGUITools.AddChild(ItemRoot.gameObject, ShopPurchaseItemPrefab).GetComponent<ShopPurchaseItem>();
			item.SetData(pItem);
		}
		
		private void ClearItems ()
		{
			ScrollView.ResetPosition();
			// Children are collected first and destroyed afterwards so the transform list is not
			// changed while it is enumerated.
			List<Transform> toDestroy = new List<Transform>();
			foreach (Transform child in ItemRoot.transform)
			{
				if (!isComingItem(child))
				{
					toDestroy.Add(child);
				}
			}
			for (int i = 0; i < toDestroy.Count; i++)
			{
				Destroy(toDestroy[i].gameObject);
			}
		}
		
		/// <summary>
		/// Matches by transform, so placeholders survive ClearItems and are reused for every
		/// category.
		/// </summary>
		private bool isComingItem (Transform t)
		{
			foreach (GameObject item in ComingSoonItems)
			{
				if (item.transform == t)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Needs at least four placeholders: the first two are always hidden and the third and
		/// fourth show only for Defence.
		/// </summary>
		private void SetComingSoon (ShopCatagoryType i)
		{
			NGUITools.SetActive(ComingSoonItems[0], false);
			NGUITools.SetActive(ComingSoonItems[1], false);
			NGUITools.SetActive(ComingSoonItems[2], i == ShopCatagoryType.Defence);
			NGUITools.SetActive(ComingSoonItems[3], i == ShopCatagoryType.Defence);
		}
	}
}
