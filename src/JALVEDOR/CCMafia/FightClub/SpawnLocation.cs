/*
 * Marks a clickable deployment spot whose lane, depth and team are set in the inspector. OnClick
 * broadcasts DEPLOYMENT_POSITION_PICKED with those values, and HeroSpawnLocationSelector listens
 * for that message.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.FightClub
{
    public class SpawnLocation : MonoBehaviour 
    {
        [SerializeField]
        private FightClubConsts.DeploymentPosition lane;

        [SerializeField]
        private FightClubConsts.SubPosition depth;

        [SerializeField]
        private FightClubConsts.Team team;

        public FightClubConsts.DeploymentPosition GetLane()
        {
            return lane;
        }

        public FightClubConsts.Team GetTeam()
        {
            return team;
        }

        public FightClubConsts.SubPosition GetDepth()
        {
            return depth;
        }

        private void OnClick()
        {
            // The argument order lane, depth, team must match the listener's generic signature.
            NC.NotificationCenter.Instance.Notify<FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition, FightClubConsts.Team>("JALVEDOR.NC.Context.FightClubContext.DEPLOYMENT_POSITION_PICKED", lane, depth, team);
        }
    }
}
