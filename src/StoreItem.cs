/*
 * Holds the product fields of one store entry as strings, including price and currency; only code
 * inside StoreItem can set them.
 */
using UnityEngine;

public class StoreItem
{

	public string productIdentifier { get; private set; }
	public string title { get; private set; }
	public string description { get; private set; }
	public string price { get; private set; }
	public string currencySymbol { get; private set; }
	public string currencyCode { get; private set; }
	public string formattedPrice { get; private set; }

}
