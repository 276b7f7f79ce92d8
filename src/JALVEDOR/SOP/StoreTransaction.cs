namespace JALVEDOR.SOP
{
	/// <summary>
	/// A completed store purchase as the platform's pay notification takes it: the signed purchase
	/// data and its signature.
	/// </summary>
	public class StoreTransaction
	{
		public string OriginalJson;

		public string signature;

		/// <summary>
		/// Takes the purchase's receipt as the signed data; the receipt carries its own proof, so
		/// the signature stays empty.
		/// </summary>
		public void SetStoreKitTransaction(PurchaseEvent pEvent)
		{
			OriginalJson = pEvent.Receipt;
			signature = string.Empty;
		}
	}
}
