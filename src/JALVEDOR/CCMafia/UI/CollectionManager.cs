namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Kinds of resource a factory's collect button gathers; the button shows the cash icon for
	/// MONEY and the booze icon for any other.
	/// </summary>
	public class CollectionManager
	{
		public enum CollectionType
		{
			MONEY = 0,
			BOOZE = 1
		}
	}
}
