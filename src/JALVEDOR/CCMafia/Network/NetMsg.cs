using JALVEDOR.Network;

namespace JALVEDOR.CCMafia.Network
{
	public static class NetMsg
	{
		/// <summary>
		/// The received message as the class its handler was registered for.
		/// </summary>
		public static T Cast<T>(IMessage pMessage) where T : BaseMsg
		{
			return (T)pMessage;
		}
	}
}
