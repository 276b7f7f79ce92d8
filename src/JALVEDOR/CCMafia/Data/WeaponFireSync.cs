/*
 * Two firing modes; NonSynchronized is zero and therefore the default.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Data
{
    public enum WeaponFireSync
    {
        NonSynchronized = 0,
        Synchronized = 1,
    }
}
