/*
 * Key constants for game connection events: disconnect, the no-internet response, the game reload
 * request and response, and a popup key.
 */
using JALVEDOR.Core;
using JALVEDOR.NC;

namespace JALVEDOR.NC.Manager
{
    public class GameConnectManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.GameConnectManagerNotification.";
        /// <summary>
        /// NetworkManager posts this key on every failed authentication, connection and game-server
        /// login.
        /// </summary>
        public const string MSG_GAME_DISCONNECT   = PREFIX + "MSG_GAME_DISCONNECT";

        public const string MSG_RESPONSE_DISCONNECT_NOINTERNET = PREFIX + "MSG_RESPONSE_DISCONNECT_NOINTERNET";
        public const string MSG_REQUEST_RELOAD_GAME   = PREFIX + "MSG_REQUEST_RELOAD_GAME";
        public const string MSG_RESPONSE_RELOAD_GAME  = PREFIX + "MSG_RESPONSE_RELOAD_GAME";
        public const string MSG_GAMECONNECT_POP   = PREFIX + "MSG_GAMECONNECT_POP";
    }
}
