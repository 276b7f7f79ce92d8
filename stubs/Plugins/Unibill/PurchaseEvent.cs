// Stand-in for Unibill's PurchaseEvent: a completed purchase and its receipt.
public class PurchaseEvent
{
	internal PurchaseEvent(PurchasableItem pItem, string pReceipt)
	{
		PurchasedItem = pItem;
		Receipt = pReceipt;
	}

	/// <summary>The product bought.</summary>
	public PurchasableItem PurchasedItem { get; private set; }

	/// <summary>The store's receipt for the purchase.</summary>
	public string Receipt { get; private set; }
}
