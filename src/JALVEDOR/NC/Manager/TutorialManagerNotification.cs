/*
 * Key constants for the tutorial. Two keys under Local cover starting and completing a step. Six
 * under Global cover checking the main guide, data arrivals, setting the queue's starting unit,
 * skipping everything and resetting.
 */
using JALVEDOR.NC;

namespace JALVEDOR.NC.Manager
{
    public class TutorialManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Tutorial.";
        // Local
        public const string TUTORIAL_START_STEP = PREFIX + "TUTORIAL_START_STEP";
        public const string TUTORIAL_COMPLETE_STEP = PREFIX + "TUTORIAL_COMPLETE_STEP";

        // Global
        public const string TUTORIAL_CHECK_MAIN_GUIDE = PREFIX + "TUTORIAL_CHECK_MAIN_GUIDE";
        public const string TUTORIAL_GAME_CONTEXT_GAME_OBJECT_RECEIVED = PREFIX + "TUTORIAL_GAME_CONTEXT_GAME_OBJECT_RECEIVED";
        public const string TUTORIAL_PLAYER_DATA_RECEIVED = PREFIX + "TUTORIAL_PLAYER_DATA_RECEIVED";
        public const string TUTORIAL_QUEUE_STARTING_UNIT_SET = PREFIX + "TUTORIAL_QUEUE_STARTING_UNIT_SET";
        public const string TUTORIAL_SKIP_ALL = PREFIX + "TUTORIAL_SKIP_ALL";
        public const string TUTORIAL_RESET = PREFIX + "TUTORIAL_RESET";
    }
}
