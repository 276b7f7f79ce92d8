/*
 * Attacker contract exposing timing, range and power stats, the UnitType it may target, its
 * AttackType, and HitTarget acting on an IAttackableEntity.
 */
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Battle
{
    public interface IAttackerEntity
    {
        float AttackInterval { get; }

        float Range { get; }

        float AttackPower { get; }

        float DamagePerSecond { get; }

        UnitType AttackTargetType { get; }

        AttackType AttackType { get; }

        void HitTarget(IAttackableEntity pEntity);
    }
}
