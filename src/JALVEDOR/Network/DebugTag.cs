namespace JALVEDOR.Network
{
	/// <summary>
	/// Log levels of the network layer, as the bit values of LogMsgType that the logger masks.
	/// </summary>
	public static class DebugTag
	{
		public const int ERROR = (int)LogMsgType.Error;
		public const int WARNING = (int)LogMsgType.Warning;
		public const int NET_DATA = (int)LogMsgType.Data;
		public const int NET_INFO = (int)LogMsgType.ServerConnection;
	}
}
