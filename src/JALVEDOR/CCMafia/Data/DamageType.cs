/*
 * Damage kinds from Impact (0) to Skill (10); None is -1, so a default-initialized value is
 * Impact, not None.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum DamageType
    {
        None = -1,
        Impact = 0,
        Knife = 1,
        Gun = 2,
        MachineGun = 3,
        Shotgun = 4,
        Fire = 5,
        Explosion = 6,
        Chemical = 7,
        Coma = 8,
        Reflected = 9,
        Skill = 10
    }
}
