// Stand-in for Unibill's PurchasableItem: a product of the store.
public class PurchasableItem
{
	internal PurchasableItem(string pId)
	{
		Id = pId;
		name = pId;
	}

	/// <summary>The product id.</summary>
	public string Id { get; private set; }

	/// <summary>The product's display name (its id: the store stand-in has no product details).</summary>
	public string name { get; private set; }
}
