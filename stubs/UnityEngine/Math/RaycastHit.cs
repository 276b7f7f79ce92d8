// Stand-in for UnityEngine.RaycastHit: what a physics raycast reports (point, normal, distance, collider).
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        // Read-only in Unity; settable here so the physics stand-in (and tests) can fill it in.
        public Collider collider { get { return m_Collider; } set { m_Collider = value; } }
    }
}
