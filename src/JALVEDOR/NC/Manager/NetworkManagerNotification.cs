/*
 * Holds network notification keys for an unreachable network, a failed connection and an
 * established one, plus an enum that names the server a connection failed on.
 */
namespace JALVEDOR.NC.Manager
{
    public static class NetworkManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Network.";

        public const string NETWORK_UNREACHABLE						= PREFIX + "NETWORK_UNREACHABLE";
        public const string CONNECTION_FAILED                       = PREFIX + "CONNECTION_FAILED";

        public const string CONNECTION_ESTABLISHED					= PREFIX + "CONNECTION_ESTABLISHED";

		public enum ConnectionFailedInfo
		{
			OnSOPServer,
			OnLoginServer,
			OnGameServer
		}
    }
}
