/*
 * Turns a picked spawn location into a deploy request for the hero currently selected in the
 * battle HUD data. Start fetches the shared FightClubBattleHudData container and listens for
 * DEPLOYMENT_POSITION_PICKED, which SpawnLocation sends on click. A pick is approved only when a
 * hero is selected, the location's team matches teamForSpawningLocations, and that hero isn't
 * deployed yet. DEPLOY is then broadcast with the hero id, lane and depth.
 */
using JALVEDOR.CCMafia.FightClub;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class HeroSpawnLocationSelector : MonoBehaviour
    {
        /// <summary>
        /// Sentinel meaning no hero is selected.
        /// </summary>
        public const int INVALID_HERO_ID = -1;

        /// <summary>
        /// Only locations of this team are accepted; picks from the other side are ignored.
        /// </summary>
        [SerializeField]
        private FightClubConsts.Team teamForSpawningLocations;

        private DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer;
        private int currentlySelectedHeroServerId = INVALID_HERO_ID;

        private void Start()
        {
            fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
            NC.NotificationCenter.Instance.AddListener<FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition, FightClubConsts.Team>("JALVEDOR.NC.Context.FightClubContext.DEPLOYMENT_POSITION_PICKED", OnDeploymentPositionClicked);
        }

        private void OnDestroy()
        {
            NC.NotificationCenter.Instance.RemoveListener<FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition, FightClubConsts.Team>("JALVEDOR.NC.Context.FightClubContext.DEPLOYMENT_POSITION_PICKED", OnDeploymentPositionClicked);
        }

        private void OnDeploymentPositionClicked(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, FightClubConsts.Team pTeam)
        {
            // Re-read on each click, so the reset after deploying is overwritten on the next pick.
            currentlySelectedHeroServerId = fightClubBattleHudDataContainer.Data.CurrentSelectedHeroId;
            bool isHeroSelected = currentlySelectedHeroServerId != INVALID_HERO_ID;
            bool sameSide = pTeam == teamForSpawningLocations;
            // Evaluated even when no hero is selected; a deploy needs all three checks to hold.
            bool notDeployed = !fightClubBattleHudDataContainer.Data.IsDeployed(currentlySelectedHeroServerId);

            bool approved = isHeroSelected && sameSide && notDeployed;

            if (approved)
            {
                NC.NotificationCenter.Instance.Notify<int, FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition>("JALVEDOR.NC.Context.FightClubContext.DEPLOY", currentlySelectedHeroServerId, pLane, pDepth);
                currentlySelectedHeroServerId = INVALID_HERO_ID;
            }
        }
    }
}
