/*
 * Shows a protection effect as a child of this object while the player's ProtectTimeStamp lies in
 * the future. It subscribes to PlayerData change events in Start and unsubscribes in OnDestroy,
 * and it only reacts when such an event fires, not as time passes. At most one effect instance
 * exists at a time.
 */
using UnityEngine;

using JALVEDOR.DC;
using JALVEDOR.Asset;
using JALVEDOR.Util;
using JALVEDOR.CCMafia.SharedData;


namespace JALVEDOR.Animation
{
    public class PlayerProtectionAnimationLoader : MonoBehaviour
    {
        public GameObject ProtectionAnimPrefab;
        private GameObject ProtectionAnimInstance;

        private DataContainer<PlayerData> playerResourceDataContainer;

        void Start()
        {
            playerResourceDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
            playerResourceDataContainer.OnDataChanged += new DataContainer<PlayerData>.DataChangedDelegate(PlayerDataChangedHandler);
        }

        void PlayerDataChangedHandler(PlayerData pPlayerData)
        {
            // Spawns only when protection is active, a prefab is assigned and no effect already
            // exists, so repeated events never stack copies.
            if (pPlayerData.ProtectTimeStamp > Time.GetCurrentTimeStampSec() && ProtectionAnimPrefab != null && ProtectionAnimInstance == null)
            {
                ProtectionAnimInstance = (GameObject)Instantiate(ProtectionAnimPrefab);
                ProtectionAnimInstance.transform.parent = this.transform;
            }

            // Removes the effect once the timestamp is no longer ahead of the current time; this
            // runs only when a change event arrives.
            if (pPlayerData.ProtectTimeStamp <= Time.GetCurrentTimeStampSec() && ProtectionAnimInstance != null)
            {
                Destroy(ProtectionAnimInstance);
                ProtectionAnimInstance = null;
            }
        }

        void OnDestroy()
        {
            // A new delegate for the same method and target compares equal to the one added in
            // Start, so this removes that subscription.
            playerResourceDataContainer.OnDataChanged -= new DataContainer<PlayerData>.DataChangedDelegate(PlayerDataChangedHandler);
        }
    }
}
