// Stand-in for Unibill's Unibiller, the in-app store. There is no store to pay in, so it answers
// unpaid: every purchase ends in onPurchaseFailed, unless a test approved it beforehand with
// ApproveNextPurchaseForTest. Answers come on the next frame, as the native store's do.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Unibiller
{
	static readonly List<PurchasableItem> items = new List<PurchasableItem>();
	static readonly Dictionary<PurchasableItem, int> purchaseCounts = new Dictionary<PurchasableItem, int>();
	static string approvedReceipt;

	/// <summary>Raised when the store has initialised.</summary>
	public static event Action<UnibillState> onBillerReady;

	/// <summary>Raised when earlier purchases have been restored.</summary>
	public static event Action<bool> onTransactionsRestored;

	/// <summary>Raised when the player cancels a purchase.</summary>
	public static event Action<PurchasableItem> onPurchaseCancelled;

	/// <summary>Raised when a purchase fails.</summary>
	public static event Action<PurchasableItem> onPurchaseFailed;

	/// <summary>Raised when a purchase is paid.</summary>
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

	/// <summary>Test-only: the next purchase is paid, with pReceipt as its receipt. Nothing in the
	/// game calls this.</summary>
	public static void ApproveNextPurchaseForTest(string pReceipt)
	{
		approvedReceipt = pReceipt;
	}

	/// <summary>Starts the store; it is ready on the next frame.</summary>
	public static void Initialise()
	{
		PlayerLoop.NextFrame(() =>
		{
			if (onBillerReady != null)
			{
				onBillerReady(UnibillState.SUCCESS);
			}
		});
	}

	/// <summary>Fetches the details of the products; the store stand-in has none beyond their ids.</summary>
	public static void InitProductData()
	{
	}

	/// <summary>Adds the product pId to the store.</summary>
	public static void AddPurchaseItem(string pId)
	{
		if (GetPurchasableItemById(pId) == null)
		{
			items.Add(new PurchasableItem(pId));
		}
	}

	/// <summary>The product pId, or null when the store does not have it.</summary>
	public static PurchasableItem GetPurchasableItemById(string pId)
	{
		return items.Find(pItem => pItem.Id == pId);
	}

	/// <summary>How many times pItem has been bought.</summary>
	public static int GetPurchaseCount(PurchasableItem pItem)
	{
		int aCount;
		return pItem != null && purchaseCounts.TryGetValue(pItem, out aCount) ? aCount : 0;
	}

	/// <summary>Buys the product pId. The answer comes on the next frame: onPurchaseFailed, or
	/// onPurchaseCompleteEvent when a test approved the purchase.</summary>
	public static void initiatePurchase(string pId, string pDeveloperPayload)
	{
		PurchasableItem aItem = GetPurchasableItemById(pId);
		if (aItem == null)
		{
			Debug.LogError("Unibiller: unknown product " + pId);
			return;
		}
		string aReceipt = approvedReceipt;
		approvedReceipt = null;
		PlayerLoop.NextFrame(() =>
		{
			if (aReceipt == null)
			{
				if (onPurchaseFailed != null)
				{
					onPurchaseFailed(aItem);
				}
				return;
			}
			purchaseCounts[aItem] = GetPurchaseCount(aItem) + 1;
			if (onPurchaseCompleteEvent != null)
			{
				onPurchaseCompleteEvent(new PurchaseEvent(aItem, aReceipt));
			}
		});
	}
}
