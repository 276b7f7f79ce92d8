/*
 * Fires hero skills of three kinds: enhancement, buffer and timed damage. Each method takes that
 * skill's data, the IAttackableEntity targets to apply it to, and an Action callback supplied by
 * the caller.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Skill;

namespace JALVEDOR.CCMafia.Skill {
    public interface IHeroSkillFirer {
        void FireEnhancementSkill(HeroSkillEnhancementData pEnhancementData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback);
        void FireBufferSkill(HeroSkillBufferData pBufferData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback);
        void FireTimeDamageSkill(HeroSkillTimedDamageData pTimedDamageData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback);
    }
}
