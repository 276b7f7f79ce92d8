/*
 * Pairs a deployed fight club unit with its lane and its depth position.
 */
using JALVEDOR.CCMafia.FightClub;

namespace JALVEDOR.CCMafia.FightClub
{
    public struct DeployedHero {
        public FightClubMobileUnit hero;
        public FightClubConsts.DeploymentPosition lane;
        public FightClubConsts.SubPosition depth;
    }
}
