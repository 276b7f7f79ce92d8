/*
 * Gives the notification keys for player actions: adding workers, buying gold or mana with gems
 * and buying protection, plus role creation and its response.
 */
namespace JALVEDOR.NC.Manager
{
    public static class PlayerManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Player.";

        public const string DO_INCREASE_WORKERS                     = PREFIX + "DO_INCREASE_WORKERS";
        public const string DO_BUY_GOLD_WITH_GEMS                   = PREFIX + "DO_BUY_GOLD_WITH_GEMS";
        public const string DO_BUY_MANA_WITH_GEMS					= PREFIX + "DO_BUY_MANA_WITH_GEMS";
        public const string DO_BUY_PROTECTION                       = PREFIX + "DO_BUY_PROTECTION";

        public const string CREATE_ROLE								= PREFIX + "CREATE_ROLE";
        public const string CREATE_ROLE_RESPONSE					= PREFIX + "CREATE_ROLE_RESPONSE";
    }
}
