/*
 * Serializable pair of floats, Yaw and WedgeSize, stored together as one value.
 */
using JALVEDOR.CCMafia.Buildings;

namespace JALVEDOR.CCMafia.Buildings
{
    [System.Serializable]
    public struct InvalidFiringAngle
    {
        public float Yaw, WedgeSize;
    }
}
