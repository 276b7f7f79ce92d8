/*
 * Shows confirm and cancel controls over a ghost building being placed, and relays the player's
 * choice through NotificationCenter. Awake subscribes to position-validity updates, a request to
 * remove these buttons and building selection; OnDestroy removes the same handlers. Confirm goes
 * through only after a valid-position update has arrived; it sends useGems with the request and
 * then destroys the buttons. Cancel and selecting any building both send the cancel request.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using static JALVEDOR.NC.Manager.BuildingManagerNotification;

using JALVEDOR.Core;
using JALVEDOR.DC;

using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingBuildButtons : TargetFollowingUI
    {
        /// <summary>
        /// Static, so it is shared by every instance. It is sent with the confirm request, and
        /// Dispose sets it back to false.
        /// </summary>
        public static bool useGems = false;
        /// <summary>
        /// Stays false until the first validity update arrives, so confirming does nothing before
        /// then.
        /// </summary>
        private bool isValidPosition;

        private void Awake()
        {
            SpaceOffsetY = 1.0f;
            ScreenOffsetY = 150.0f;


            JALVEDOR.NC.NotificationCenter.Instance.AddListener<bool>("JALVEDOR.NC.Manager.Building.GHOST_BUILDING_VALID_POSITION_UPDATE", new NotifyDelegate<bool>(PositionChangeHandler));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.REMOVE_GHOST_BUTTONS", new NotifyDelegate(Dispose));
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", new NotifyDelegate<BuildingInfo>(BuildingSelectHandler));
        }

        protected override void OnDestroy()
        {
            // Removal works with new delegate instances because delegates over the same method and
            // target compare equal.
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<bool>("JALVEDOR.NC.Manager.Building.GHOST_BUILDING_VALID_POSITION_UPDATE", new NotifyDelegate<bool>(PositionChangeHandler));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.REMOVE_GHOST_BUTTONS", new NotifyDelegate(Dispose));
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", new NotifyDelegate<BuildingInfo>(BuildingSelectHandler));

            base.OnDestroy();
        }

        public void PositionChangeHandler(bool pIsValid)
        {
            isValidPosition = pIsValid;
        }

        public void OnConfirm()
        {
            if (isValidPosition)
            {
                JALVEDOR.NC.NotificationCenter.Instance.Notify<bool>("JALVEDOR.NC.Manager.Building.DO_CONFIRM_GHOST_BUILDING", useGems);
                // Destroys the buttons only after the confirm request has been sent.
                Dispose();
            }
        }

        public void OnCancel()
        {
            JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_CANCEL_GHOST_BUILDING");
        }

        private void BuildingSelectHandler(BuildingInfo pInfo)
        {
            // Selecting any building, whatever its id, cancels the placement.
            JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_CANCEL_GHOST_BUILDING");
        }

        private void Dispose()
        {
            useGems = false; //reset
            GameObject.Destroy(gameObject);
        }
    }
}
