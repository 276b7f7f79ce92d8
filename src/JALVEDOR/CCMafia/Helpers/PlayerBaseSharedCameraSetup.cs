/*
 * Stores this object's camera in the shared DataCenter under the player-base camera key when the
 * object awakes.
 */
using JALVEDOR.DC;
using UnityEngine;

namespace JALVEDOR.CCMafia.Helpers
{
    public class PlayerBaseSharedCameraSetup : MonoBehaviour
    {

        private void Awake()
        {
            DataCenter.Instance.CreateData("JALVEDOR.CCMafia.SharedData.PlayerBaseContextData.PLAYER_BASE_CAMERA", camera);
        }
    }
}
