using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Skill;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
	/// <summary>
	/// Shows a hero's skill: a cast effect on the hero when it fires and an effect on each target
	/// of each skill effect, then hands the skill back to the controller to apply. An effect left
	/// unset shows nothing.
	/// </summary>
	public class MobileUnitSkillEffectPlayer : MonoBehaviour, IHeroSkillFirer
	{
		public ParticleSystem castEffect;
		public ParticleSystem enhancementEffect;
		public ParticleSystem bufferEffect;
		public ParticleSystem timedDamageEffect;
		public Transform effectsParent;

		private HeroSkillBattleController skillController;

		/// <summary>
		/// Registers the effects with the battle pool and plays the cast effect each time
		/// pController fires.
		/// </summary>
		public void Init(HeroSkillBattleController pController)
		{
			if (BattlePool.Instance != null)
			{
				foreach (ParticleSystem effect in new ParticleSystem[] { castEffect, enhancementEffect, bufferEffect, timedDamageEffect })
				{
					if (effect != null)
					{
						BattlePool.Instance.RegisterPrefab(effect.gameObject, 5);
					}
				}
			}
			if (effectsParent == null)
			{
				effectsParent = transform;
			}
			skillController = pController;
			skillController.SkillFired += OnSkillFired;
		}

		private void OnDestroy()
		{
			if (skillController != null)
			{
				skillController.SkillFired -= OnSkillFired;
			}
		}

		public void OnSkillFired(HeroSkillData pSkillData)
		{
			if (castEffect != null)
			{
				BattlePool.Instance.SpawnAndPlayEmitter(castEffect, effectsParent, Vector3.zero);
			}
		}

		#region IHeroSkillFirer

		public void FireEnhancementSkill(HeroSkillEnhancementData pEnhancementData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback)
		{
			PlayOnTargets(enhancementEffect, pTargetList);
			Callback(pFireSkillCallback);
		}

		public void FireBufferSkill(HeroSkillBufferData pBufferData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback)
		{
			PlayOnTargets(bufferEffect, pTargetList);
			Callback(pFireSkillCallback);
		}

		/// <summary>
		/// The effect plays on the targets once per damage tick, Interval milliseconds apart.
		/// </summary>
		public void FireTimeDamageSkill(HeroSkillTimedDamageData pTimedDamageData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback)
		{
			if (timedDamageEffect != null)
			{
				StartCoroutine(PlayTimedDamage(pTimedDamageData, new List<IAttackableEntity>(pTargetList)));
			}
			Callback(pFireSkillCallback);
		}

		#endregion

		private IEnumerator PlayTimedDamage(HeroSkillTimedDamageData pTimedDamageData, List<IAttackableEntity> pTargetList)
		{
			for (int i = 0; i < pTimedDamageData.RepeatCount; ++i)
			{
				yield return new WaitForSeconds(pTimedDamageData.Interval * 0.001f);
				PlayOnTargets(timedDamageEffect, pTargetList);
			}
		}

		private void PlayOnTargets(ParticleSystem pEffect, List<IAttackableEntity> pTargetList)
		{
			if (pEffect == null)
			{
				return;
			}
			foreach (IAttackableEntity target in pTargetList)
			{
				Transform targetTransform = BattleUtils.GetTransform(target);
				if (targetTransform != null)
				{
					BattlePool.Instance.SpawnAndPlayEmitter(pEffect, targetTransform, Vector3.zero);
				}
			}
		}

		private static void Callback(Action pFireSkillCallback)
		{
			if (pFireSkillCallback != null)
			{
				pFireSkillCallback();
			}
		}
	}
}
