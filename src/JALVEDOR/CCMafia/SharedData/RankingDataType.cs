/*
 * Three ranking list kinds: Ranking (0, the default), Arena (1) and Guild (2).
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum RankingDataType
    {
        Ranking = 0,
        Arena = 1,
        Guild = 2,
    }
}
