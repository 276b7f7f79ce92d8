/*
 * Key constants for chat: sending world and private messages, receiving, polling, friend changes,
 * the private target and online checks.
 */
using JALVEDOR.Core;
using JALVEDOR.NC;

namespace JALVEDOR.NC.Manager
{
    public class ChatManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Chat.";
        /// <summary>
        /// The key text ends in CHAT_SEND_WORL, not the constant's name, so listeners should match
        /// on the constant.
        /// </summary>
        public const string CHAT_SEND_WORLD = PREFIX + "CHAT_SEND_WORL";
        public const string CHAT_SEND_PRIVATE = PREFIX + "CHAT_SEND_PRIVATE";
        public const string CHAT_RECEIVE = PREFIX + "CHAT_RECEIVE";
        public const string CHAT_POLL = PREFIX + "CHAT_POLL";
        public const string CHAT_ADDFRIEND = PREFIX + "CHAT_AddFriend";
        public const string CHAT_REMOVEFRIEND = PREFIX + "CHAT_RemoveFriend";
        public const string CHAT_SETPRIVATEUSER = PREFIX + "CHAT_SETPRIVATEUSER";
        /// <summary>
        /// The text of this key carries a CHAT_ prefix that its constant name lacks.
        /// </summary>
        public const string CHECKFRIENDSONLINE = PREFIX + "CHAT_CHECKFRIENDSONLINE";

        public const string CHECK_ID_ONLINE = PREFIX + "CHECK_ID_ONLINE";
        public const string RESPONSE_ID_ONLINE = PREFIX + "RESPONSE_ID_ONLINE";

    }
}
