/*
 * Talent that deals area damage around the hero each time it attacks, receives damage or dies.
 * FireTalent collects opposing units within Range of the hero's current position: attackers when
 * the hero defends, defenders otherwise. It builds one Damage from AttackPower scaled by
 * Multiplier percent and applies it to each collected unit. Every hook returns true, even when no
 * unit is in range.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.AI;

namespace JALVEDOR.CCMafia.Battle
{
    public class CauseDamageTalentProcessor : AbstractBattleTalentProcessor
    {
        private CauseDamageTalentData talentData;
        private BattleMobileUnitManager unitManager;
        /// <summary>
        /// Reused on every firing and emptied in GetTargets before it is filled again.
        /// </summary>
        private AStarList<AbstractBattleMobileUnit> targetList;

        public CauseDamageTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData)
            : base(pHeroUnit)
        {
            talentData = pTalentData as CauseDamageTalentData;
            unitManager = pHeroUnit.BattleController.MobileUnitManager;
            targetList = new AStarList<AbstractBattleMobileUnit>();
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }

        protected override bool ProcessOnAttacking(IAttackableEntity pAttackedEntity, ref Damage pInflictedDamage)
        {
            FireTalent();
            return true;
        }

        protected override bool ProcessOnReceivingDamage(ref Damage pReceivedDamage)
        {
            FireTalent();
            return true;
        }

        protected override bool ProcessOnDying()
        {
            FireTalent();
            return true;
        }

        private void FireTalent()
        {
            GetTargets();
            // Example: AttackPower 200 with Multiplier 150 gives 200 * 1.5 = 300 damage for each
            // target.
            float damageMultiplier = this.talentData.Multiplier * 0.01f;
            // A single Damage instance is passed to every target in the loop.
            Damage damage = new Damage(this.HeroUnit.AttackPower * damageMultiplier, UnitCategory.Hero, AttackType.Hero, DamageType.None, this.HeroUnit);
            foreach (AbstractBattleMobileUnit target in this.targetList)
            {
                target.ReceiveDamage(damage);
            }

            if (BattleSettings.ShouldLogTalentRealTime)
            {
                UnityEngine.Debug.Log(
                    this.HeroUnit.DebugName
                    + " is firing talent " + this.talentData.Name
                    + ", causing damage of " + damage.BasicAttackDamage
                    + " on targets " + GetTargetListDebugString(this.targetList)
                    + ". Moment is " + this.talentData.TriggerMoment);
            }
        }

        /// <summary>
        /// Joins the target names, each followed by ", "; returns an empty string when there are no
        /// targets.
        /// </summary>
        private string GetTargetListDebugString(ICollection<AbstractBattleMobileUnit> pTargetList)
        {
            string result = string.Empty;
            foreach (AbstractBattleMobileUnit unit in this.targetList)
            {
                result += unit.DebugName + ", ";
            }
            return result;
        }

        private void GetTargets()
        {
            // Emptied first so the list holds nothing from an earlier firing before the range
            // query fills it.
            this.targetList.Clear();
            if (this.HeroUnit.IsDefender)
            {
                this.unitManager.GetAttackersOnRange(this.HeroUnit.CurrentPosition, this.talentData.Range, this.targetList);
            }
            else
            {
                this.unitManager.GetDefendersOnRange(this.HeroUnit.CurrentPosition, this.talentData.Range, this.targetList);
            }
        }
    }
}
