// Stand-in for UnityEngine.Vector4: 4D vector (x, y, z, w).
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }
}
