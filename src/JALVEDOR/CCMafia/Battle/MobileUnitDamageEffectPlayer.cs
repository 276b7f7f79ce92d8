using System;
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
	/// <summary>
	/// Plays the pooled effect set for a damage type on the unit when it is hit. A damage type
	/// without an effect plays nothing.
	/// </summary>
	public class MobileUnitDamageEffectPlayer : MonoBehaviour
	{
		[Serializable]
		public class DamageEffect
		{
			public DamageType damageType;
			public ParticleSystem effect;
		}

		public DamageEffect[] damageEffects = new DamageEffect[0];
		public Transform effectsParent;

		private bool isInitialized;

		/// <summary>
		/// Registers the effects with the battle pool once; the unit's own transform carries them
		/// unless another parent is set.
		/// </summary>
		public void Init()
		{
			if (isInitialized)
			{
				return;
			}
			if (BattlePool.Instance != null)
			{
				foreach (DamageEffect damageEffect in damageEffects)
				{
					if (damageEffect.effect != null)
					{
						BattlePool.Instance.RegisterPrefab(damageEffect.effect.gameObject, 5);
					}
				}
			}
			if (effectsParent == null)
			{
				effectsParent = transform;
			}
			isInitialized = true;
		}

		/// <summary>
		/// Plays the effect until it stops by itself.
		/// </summary>
		public void PlayDamageEffect(DamageType pDamageType)
		{
			ParticleSystem effect = GetEffect(pDamageType);
			if (effect != null)
			{
				BattlePool.Instance.SpawnAndPlayEmitter(effect, effectsParent, Vector3.zero);
			}
		}

		/// <summary>
		/// Plays the effect for pDuration seconds at pOffset from the unit, as for a coma.
		/// </summary>
		public void PlayDamageEffect(DamageType pDamageType, float pDuration, Vector3 pOffset)
		{
			ParticleSystem effect = GetEffect(pDamageType);
			if (effect != null)
			{
				BattlePool.Instance.SpawnAndPlayEmitter(effect, pDuration, effectsParent, pOffset);
			}
		}

		private ParticleSystem GetEffect(DamageType pDamageType)
		{
			foreach (DamageEffect damageEffect in damageEffects)
			{
				if (damageEffect.damageType == pDamageType)
				{
					return damageEffect.effect;
				}
			}
			return null;
		}
	}
}
