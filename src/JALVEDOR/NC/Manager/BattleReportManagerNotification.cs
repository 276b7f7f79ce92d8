/*
 * Keys for battle report email traffic: a request and response for email info, a request and
 * response for reading email, and a key for having finished viewing results.
 */
using JALVEDOR.NC.Manager;

namespace JALVEDOR.NC.Manager
{
    public static class BattleReportManagerNotification
    {
        #region Contants
        /// <summary>
        /// Each key is this prefix followed by the constant's own name.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Manager.BattleReport.";
        /**
         * request
         * param0: void
        */
        public const string BATTLE_REPORT_REQUEST_EMAILINFO = "JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_EMAILINFO";

        /**
         * response
         * param0: void
        */
        public const string BATTLE_REPORT_RESPONSE_EMAILINFO = "JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_EMAILINFO";

        /**
         * request
         * param0: void
        */
        public const string BATTLE_REPORT_REQUEST_READEMAIL = "JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_READEMAIL";

        /**
         * response
         * param0: void
        */
        public const string BATTLE_REPORT_RESPONSE_READEMAIL = "JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_READEMAIL";

        /// <summary>
        /// Unlike the four keys above, this one has no documented request or response role and no
        /// documented parameter.
        /// </summary>
        public const string BATTLE_REPORT_FINISHED_VIEWING_RESULTS = "JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_FINISHED_VIEWING_RESULTS";
        #endregion
    }
}
