/*
 * Projectile guidance kinds, with None as zero, so a default value means None.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum ProjectileType
    {
        None = 0,
        Unguided = 1,
        Guided = 2
    }
}
