using System.Collections.Generic;

namespace JALVEDOR.SOP
{
	/// <summary>
	/// The local store list, StoreAndroid.xml, read with XmlSerializer:
	/// &lt;RootStore&gt;&lt;StoreItems&gt;&lt;NodeStoreItem&gt; with one element per field of
	/// NodeStoreItem.
	/// </summary>
	public class RootStore
	{
		public List<NodeStoreItem> StoreItems = new List<NodeStoreItem>();
	}
}
