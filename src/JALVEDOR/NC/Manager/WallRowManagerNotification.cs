/*
 * Names the wall-row notification keys: select, rotate and upgrade actions, and selected,
 * deselected and upgraded events, plus a struct that carries row levels.
 */
namespace JALVEDOR.NC.Manager
{
    public static class WallRowManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.WallRowManager.";

        public const string DO_SELECT_WALL_ROW                      = PREFIX + "DO_SELECT_WALL_ROW";
        public const string DO_ROTATE_WALL_ROW                      = PREFIX + "DO_ROTATE_WALL_ROW";
        public const string DO_UPGRADE_WALL_ROW                     = PREFIX + "DO_UPGRADE_WALL_ROW";

        public const string WALL_ROW_SELECTED                       = PREFIX + "WALL_ROW_SELECTED";
        public const string WALL_ROW_DESELECTED                     = PREFIX + "WALL_ROW_DESELECTED";
        public const string WALL_ROW_UPGRADED                       = PREFIX + "WALL_ROW_UPGRADED";

        public struct WallRowInfo
        {
            /// <summary>
            /// Arrays are reference types, so copies of this struct share one level array, and the
            /// field is null until it is assigned.
            /// </summary>
            public int[] wallRowLevels;
        }
    }
}
