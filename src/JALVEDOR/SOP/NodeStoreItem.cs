namespace JALVEDOR.SOP
{
	/// <summary>
	/// One product of the local store list (StoreAndroid.xml): used when the platform does not
	/// answer with its own list.
	/// </summary>
	public class NodeStoreItem
	{
		public string AppleStoreProductId;

		public string Comment;

		/// <summary>
		/// The gems the product gives.
		/// </summary>
		public string Points;

		public string Price;
	}
}
