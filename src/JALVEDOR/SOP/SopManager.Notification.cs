/*
 * Collects the Sop manager notification keys. They cover game-data maintenance and readiness, the
 * login and account-binding steps, shop promotions, purchases and their results, a third-party ID
 * binding check, access-key expiry, game reloads and a debug key. Each value is PREFIX followed by
 * the constant's own name, so every value can be read directly from the name.
 */
namespace JALVEDOR.SOP
{

    public static class SopManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Sop.";

        #region Notification for Login JALVEDOR
        public const string MSG_SOP_GAMEDATA_ISMAINTENANCE          = PREFIX + "MSG_SOP_GAMEDATA_ISMAINTENANCE";
        public const string MSG_SOP_GAMEDATA_ISREADY                = PREFIX + "MSG_SOP_GAMEDATA_ISREADY";
        /// <summary>
        /// The MSG_SOP_LOGIN_* keys here and the MSG_*_LOGIN keys further down are distinct
        /// strings, so code must use the exact constant it means.
        /// </summary>
        public const string MSG_SOP_LOGIN_GAMECENTER                = PREFIX + "MSG_SOP_LOGIN_GAMECENTER";
        public const string MSG_SOP_LOGIN_GOOGLPLAY                 = PREFIX + "MSG_SOP_LOGIN_GOOGLPLAY";
        /// <summary>
        /// Anonymous login has a single key and no platform variant.
        /// </summary>
        public const string MSG_ANONYMOUS_LOGIN                     = PREFIX + "MSG_ANONYMOUS_LOGIN";
        public const string MSG_IGGID_READY                         = PREFIX + "MSG_IGGID_READY";
        /// <summary>
        /// Binding by key is paired with the separate bind-result key on the next line.
        /// </summary>
        public const string MSG_BINDTO_IGGID_BYKEY                  = PREFIX + "MSG_BINDTO_IGGID_BYKEY";
        public const string MSG_ACCOUNT_BIND_RESULT                 = PREFIX + "MSG_ACCOUNT_BIND_RESULT";
        public const string MSG_GOOGLEPLAY_LOGIN                    = PREFIX + "MSG_GOOGLEPLAY_LOGIN";
        public const string MSG_GAMECENTER_LOGIN                    = PREFIX + "MSG_GAMECENTER_LOGIN";
        /// <summary>
        /// These two binding outcomes, a game reload and a differing platform account ID, use keys
        /// separate from the generic bind result.
        /// </summary>
        public const string MSG_BINDIGGID_RELOAD_GAME               = PREFIX + "MSG_BINDIGGID_RELOAD_GAME";
        public const string MSG_BINDIGGID_DIFFERENT_GAMECENTER_ID   = PREFIX + "MSG_BINDIGGID_DIFFERENT_GAMECENTER_ID";
        #endregion

        #region Notification for Purchase

        /// <summary>
        /// Shop promotion data goes through this request and response pair.
        /// </summary>
        public const string MSG_REQUEST_SHOPPROMOTION               = PREFIX + "MSG_REQUEST_SHOPPROMOTION";
        public const string MSG_RESPONSE_SHOPPROMOTION              = PREFIX + "MSG_RESPONSE_SHOPPROMOTION";

        public const string MSG_RESPONSE_PAYNOTIFY_TO_JALVEDOR           = PREFIX + "MSG_RESPONSE_PAYNOTIFY_TO_JALVEDOR";

        public const string MSG_REQUEST_BUY_POINTS                  = PREFIX + "MSG_REQUEST_BUY_POINTS";

        /// <summary>
        /// Payment success and failure are separate keys, so a handler that reacts to both outcomes
        /// must match both.
        /// </summary>
        public const string MSG_PAYRESULT_SUCCESS                   = PREFIX + "MSG_PAYRESULT_SUCCESS";
        public const string MSG_PAYRESULT_FAIL                      = PREFIX + "MSG_PAYRESULT_FAIL";

        // Notification for third part ID

        public const string MSG_THIRDPARTID_CHECK_IS_BINDED         = PREFIX + "MSG_THIRDPARTID_CHECK_IS_BINDED";
        #endregion


        #region Notification for Check  AccessKey is expired
        /// <summary>检查accesskey是否过期 发送此通知，会触发关闭游戏，可能关闭copy出来的游戏，主游戏无法运行</summary>
        public const string MSG_CHECK_ACCESSKEY_IS_EXPIRED          = PREFIX + "MSG_CHECK_ACCESSKEY_IS_EXPIRED";
        /// <summary>检查accesskey是否过期 发送此通知，会触发关闭游戏，可能关闭copy出来的游戏，主游戏无法运行 携带IGGID_GAMEID号</summary>
        public const string MSG_IGGID_RELOAD_GAME                   = PREFIX + "MSG_IGGID_RELOAD_GAME";
        #endregion

        #region Notification for Debug
        /// <summary>
        /// Sits in the debug region, and its value ends in the same mixed-case text as its name.
        /// </summary>
        public const string MSG_test                                = PREFIX + "MSG_test";
        #endregion
    }
}
