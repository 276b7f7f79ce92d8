/*
 * Holds an inspector-assigned lane for a waypoint object, read through GetLane.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.FightClub 
{
    public class WaypointLocation : MonoBehaviour
    {
        [SerializeField]
        private FightClubConsts.DeploymentPosition lane;

        public FightClubConsts.DeploymentPosition GetLane()
        {
            return lane;
        }
    }
}
