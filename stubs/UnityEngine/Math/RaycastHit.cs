// Stand-in for UnityEngine.RaycastHit: what a physics raycast reports (point, collider); the
// physics stand-in hits nothing, so both stay empty.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct RaycastHit
    {
        public Vector3 point { get; }

        public Collider collider { get; }
    }
}
