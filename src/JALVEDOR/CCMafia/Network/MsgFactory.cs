namespace JALVEDOR.CCMafia.Network
{
	public static class MsgFactory
	{
		/// <summary>
		/// A new message of type T with its fixed arrays allocated, ready to fill and send.
		/// </summary>
		public static T Create<T>() where T : BaseMsg, new()
		{
			return new T();
		}
	}
}
