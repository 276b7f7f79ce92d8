/*
 * Holds two ranking request keys, one for rank information and one for a rank-info number.
 */
namespace JALVEDOR.NC.Manager
{
    public static class RankingManagerNotification
    {
        private const string PREFIX="JALVEDOR.NC.Manager.Ranking.";

        public const string RANKING_REQUEST_RANKINFO                = PREFIX + "RANKING_REQUEST_RANKINFO";
        public const string RANKING_REQUEST_RANKINFO_NUMBER         = PREFIX + "RANKING_REQUEST_RANKINFO_NUMBER";
    }
}
