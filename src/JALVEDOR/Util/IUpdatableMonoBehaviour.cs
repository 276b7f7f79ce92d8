/*
 * Lets an object expose one update method, UpdateMonoBehaviour, for an outside caller to drive.
 */
namespace JALVEDOR.Util
{
    using UnityEngine;

    public interface IUpdatableMonoBehaviour
    {
        void UpdateMonoBehaviour();
    }
}
