/*
 * Drives one purchasable row in the stash or shield shop: cash, booze, gems, a shield, or an extra
 * builder. SetData turns a PurchaseShopDataItem into an amount (value), a gem cost or a real-money
 * price, and the grayed or active look. OnButtonClick opens the prompt for that buy type using the
 * numbers from the last SetData. Awake subscribes to the shared player data, so each resource
 * change re-runs SetData with the stored item and keeps amounts and buyability current. OnDestroy
 * removes that subscription.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System.Collections.Generic;
using JALVEDOR.SOP;
using ProductType = JALVEDOR.CCMafia.Data.BuildingUpgradeCost.CurrencyType;
using BuyType = JALVEDOR.CCMafia.Data.PurchaseShopDataItem.BuyType;
using UnityEngine;


namespace JALVEDOR.CCMafia.UI
{
	public class ShopPurchaseItem : MonoBehaviour
	{
		public UILabel TitleLabel;
		public UISprite Image;
		public UILabel ValueLabel;
		public UILabel CostLabel;
		public GameObject ClockIcon;
		public UISprite ValueIcon;
		public UISprite CurrencyIcon;

		[SerializeField] private UISprite ButtonSprite;

		private BuyType buyType;
		private int id;
		private int value;
		private int cost;

		private int pc_id;
		private float price;

		private DataContainer<PlayerData> playerResourceDataContainer;
		private PurchaseShopDataItem itemData;
		/// <summary>
		/// Each child label's color as first seen, so SetUIDisabled can restore it after turning
		/// labels white.
		/// </summary>
		private Dictionary<UILabel, Color> labels;
		private Vector3 costLabelBasePosition;

		/// <summary>
		/// Subscribes before any SetData call; the handler ignores changes until an item has been
		/// stored.
		/// </summary>
		private void Awake()
		{
			playerResourceDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			playerResourceDataContainer.OnDataChanged += OnResourceDataChangeHandler;
		}

		/// <summary>
		/// Rebuilds the row from the same item so fill-to-max amounts and gem costs follow the
		/// player's current resources.
		/// </summary>
		private void OnResourceDataChangeHandler(PlayerData pData)
		{
			if (itemData != null)
			{
				SetData(itemData);
			}
		}

		/// <summary>
		/// Runs its body only on the first call, capturing colors and the cost label position
		/// before SetData changes them; inactive child labels are included as well.
		/// </summary>
		private void InitItem()
		{
			if (labels == null)
			{
				labels = new Dictionary<UILabel, Color>();
				costLabelBasePosition = CostLabel.transform.localPosition;
				var allLabels = gameObject.GetComponentsInChildren<UILabel>(true);
				foreach (var label in allLabels)
				{
					labels.Add(label, label.color);
				}
			}
		}

		public void SetData (PurchaseShopDataItem pItem)
		{
			InitItem();
			itemData = pItem;
			TitleLabel.text = GameData.Instance.Textdata.GetTextEntry(pItem.NameId2).Text;
			Image.spriteName = pItem.Icon;
			Image.MakePixelPerfect();
			id = pItem.Id;
			pc_id = pItem.PC_ID;

			buyType = pItem.buyType;

			// Renames the GameObject to the id padded to two digits plus the title, e.g. id 7
			// gives "07_" followed by the title.
			name = id.ToString("D2") + "_" + GameData.Instance.Textdata.GetTextEntry(pItem.NameId2).Text;
			bool canBuy = false;
			switch (buyType)
			{
			case BuyType.Gold :
			{
				// Cash and booze rows buy a resource amount and price it in gems through the
				// shared conversion; canBuy decides the grayed look.
				value = GetResourceToBuyAmount(true, pItem.Amount, ref canBuy);
				cost = UIUtil.ConvertResourceToGems(value, ProductType.Gold);

				SetUIDisabled(!canBuy);
				ValueIcon.spriteName = "icon_cash";
				ValueLabel.text = value.ToString("N0");
				CostLabel.text = cost.ToString("N0");
				SetClock(false);
				break;
			}
			case BuyType.Mana :
			{
				value = GetResourceToBuyAmount(false, pItem.Amount, ref canBuy);
				cost = UIUtil.ConvertResourceToGems(value, ProductType.Crystal);
				SetUIDisabled(!canBuy);
				ValueIcon.spriteName = "icon_booze";
				ValueLabel.text = value.ToString("N0");
				CostLabel.text = cost.ToString("N0");
				SetClock(false);
				break;
			}
			case BuyType.Gems :
			{
				// Gems are bought with real money, so the float price is kept for the prompt and
				// shown with two decimals, and the currency icon is hidden.
				value = (int)pItem.Amount;
				price = pItem.Cost;
				ValueIcon.spriteName = "icon_gold";
				ValueLabel.text = pItem.Amount.ToString("N0");
				NGUITools.SetActive(CurrencyIcon.gameObject, false);
				CostLabel.text = pItem.Cost.ToString("N2");
				// The shift is taken from the authored position, so repeated SetData calls
				// keep the gems cost label 20 units left of it.
				CostLabel.transform.localPosition = costLabelBasePosition + new Vector3(-20f, 0, 0);
				SetClock(false);
				break;
			}
			case BuyType.Shield :
			{
				// Shield rows show a formatted duration text with a clock icon in place of the
				// value icon, and are never grayed here.
				ValueLabel.text = TextHelper.GetFormatedText(pItem.TextId, pItem.Amount.ToString("N0"));
				CostLabel.text = pItem.Cost.ToString("N0");
				value = (int)pItem.Amount;
				cost = (int)pItem.Cost;
				SetClock(true);
				break;
			}
			case BuyType.Builder :
			{
				// Reads the worker cap directly from the shared player data container.
				int workerCount = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.WorkersMax;

				// A cap above 4 grays the row, matching the "/5" maximum in the label.
				if (workerCount > 4)
				{
					SetUIDisabled(true);
				}
				ValueLabel.text = workerCount + "/5";
				// The price doubles per builder: a cap of 2 gives 500, 3 gives 1000, 4 gives 2000,
				// 5 gives 4000.
				value = (int)(500 * Mathf.Pow(2, workerCount - 2));
				cost = (int)(500 * Mathf.Pow(2, workerCount - 2));
				CostLabel.text = cost.ToString("N0");
				SetClock(false);
				NGUITools.SetActive(ValueIcon.gameObject, false);
				break;
			}
			}
			ValueIcon.MakePixelPerfect();
		}

		private void SetClock(bool pIsClock)
		{
			NGUITools.SetActive(ClockIcon, pIsClock);
			NGUITools.SetActive(ValueIcon.gameObject, !pIsClock);
		}

		//If percent is 1, it's Max cap
		private int GetResourceToBuyAmount(bool pIsCash, float pPercent, ref bool pCanBuy)
		{
			// A percent of exactly 1 means fill storage to the cap; any other value buys that
			// fraction of the cap.
			int curentValue = pIsCash ? UIUtil.getPlayerGold () : UIUtil.getPlayerMana ();
			int max = pIsCash ? UIUtil.getPlayerGoldMaxStorage () : UIUtil.getPlayerManaMaxStorage ();
			int amount = 0;
			
			// With a cap of 10000 and 7500 held, this buys 2500; a full store gives 0 and cannot
			// be bought.
			if (pPercent == 1)
			{
				amount = max - curentValue;
				pCanBuy = amount > 0;
			}
			else
			{
				// With a cap of 10000 and 0.1, this buys 1000, and holding 9500 makes it unbuyable
				// since 10500 exceeds the cap.
				amount = (int)(max * pPercent);
				pCanBuy = (amount + curentValue) <= max;
			}
			return amount;
		}

		/// <summary>
		/// Relies on labels being filled by InitItem; disabled rows turn every label white, and
		/// enabled rows get their captured colors back.
		/// </summary>
		private void SetUIDisabled(bool pIsDisabled)
		{
			Image.IsGrayscaled = pIsDisabled;
			ValueIcon.IsGrayscaled = pIsDisabled;
			CurrencyIcon.IsGrayscaled = pIsDisabled;
			UIUtil.SetButtonEnabled(ButtonSprite, !pIsDisabled);

            foreach (var value in labels)
            {
                value.Key.color = pIsDisabled ? Color.white : value.Value;
            }
        }

		private void OnCallbackForBuyingGold()
		{
			// Sends the row's product id as a string to request a real-money purchase of gems.
			NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.Sop.MSG_REQUEST_BUY_POINTS", pc_id.ToString());
		}

		/// <summary>
		/// Uses the value, cost, price and id stored by the last SetData call.
		/// </summary>
		public void OnButtonClick()
		{
			switch (buyType)
			{
			case BuyType.Gold :
			{
				CostPromptPopup.OpenBuyCashWindow(value, cost);
				break;
			}
			case BuyType.Mana :
			{
				CostPromptPopup.OpenBuyBoozeWindow(value, cost);
				break;
			}
			case BuyType.Gems :
			{
				// For gems a confirmation prompt is shown first, and only its confirm callback
				// sends the purchase request.
				PromptPopup.OpenWindow(TextHelper.GetText(68),
				                       TextHelper.GetFormatedText(1641, value, TextHelper.GetText(34091)) + TextHelper.GetFormatedText(1851, price),
				                       TextHelper.GetText(1), OnCallbackForBuyingGold);
				
				break;
			}
			case BuyType.Shield :
			{
				CostPromptPopup.OpenBuyProtectionWindow(id, value, cost);
				break;
			}
			case BuyType.Builder :
			{
				CostPromptPopup.OpenAddBuildersWindow();
				break;
			}
			}
		}

		/// <summary>
		/// Pairs with the subscription in Awake so the shared container stops calling into this
		/// destroyed row.
		/// </summary>
		private void OnDestroy()
		{
			playerResourceDataContainer.OnDataChanged -= OnResourceDataChangeHandler;
		}
	}
}
