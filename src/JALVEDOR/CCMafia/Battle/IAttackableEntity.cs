/*
 * Contract for anything that can be hit: ReceiveDamage takes a Damage, entityWasHitEvent reports
 * hits, and current and maximum health change by deltas.
 */
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Battle
{
    public interface IAttackableEntity
    {
        event EntityWasHit entityWasHitEvent;

        void ReceiveDamage(Damage pDamage);

        float DamageAbsorption { get; }

        void UpdateHealth(float pHealthDelta);

        float CurrentHealth { get; }

        void UpdateMaxHealth(float pMaxHealthDelta);

        float MaxHealth { get; }

        float BaseMaxHealth { get; }
    }
}
