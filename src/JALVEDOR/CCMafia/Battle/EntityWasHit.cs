/*
 * Callback shape for hit notifications, taking one Damage; IAttackableEntity exposes an event of
 * this type.
 */
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Battle
{
    public delegate void EntityWasHit(Damage pDamage);
}
