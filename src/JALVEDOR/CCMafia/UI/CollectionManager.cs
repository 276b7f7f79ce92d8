namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Kinds of resource a factory's collect button collects.
	/// </summary>
	public static class CollectionManager
	{
		/// <summary>
		/// MONEY is 0, the value the collect button shows the cash icon for.
		/// </summary>
		public enum CollectionType
		{
			MONEY = 0,
			BOOZE = 1
		}
	}
}
