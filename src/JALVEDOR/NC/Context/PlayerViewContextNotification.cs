/*
 * Holds the string keys for player-view context notifications: five signals that parts of the view
 * have loaded, and three requests to return home, view a player base or attack one. Each value is
 * a compile-time constant built from PREFIX, so it can be used in switch case labels and attribute
 * arguments.
 */
namespace JALVEDOR.NC.Context
{
	[NotificationKeyContainer]
    public static class PlayerViewContextNotification
    {
        /// <summary>
        /// Prepended to the keys below so they stay apart from keys in the other notification
        /// classes, which use different prefixes.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Context.PlayerViewContext.";

        public const string ENVIRONMENT_LOADED                      = PREFIX + "ENVIRONMENT_LOADED";
        public const string LOGIC_SCENE_LOADED                      = PREFIX + "LOGIC_SCENE_LOADED";
        public const string LOGIC_SCENE_GROUND_COLLIDER_LOADED      = PREFIX + "LOGIC_SCENE_GROUND_COLLIDER_LOADED";
        public const string MENU_LOADED                             = PREFIX + "MENU_LOADED";
        public const string BUILDINGS_LOADED                        = PREFIX + "BUILDING_LOADED";

        public const string PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME           = PREFIX + "PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME";
        public const string PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE      = PREFIX + "PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE";
        public const string PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE    = PREFIX + "PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE";
    }
}
