using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Plays a building's particle effects, through the building effect pool, when it is placed,
	/// upgraded, damaged or destroyed. An effect left unset plays nothing.
	/// </summary>
	public class BuildingEffectsPlayer : MonoBehaviour
	{
		[SerializeField]
		protected ParticleSystem placedEffect;

		[SerializeField]
		protected ParticleSystem upgradedEffect;

		[SerializeField]
		protected ParticleSystem damageEffect;

		[SerializeField]
		protected ParticleSystem destroyedEffect;

		private void Start()
		{
			OnStart();
		}

		/// <summary>
		/// Sets the effects' first state; runs in Start.
		/// </summary>
		protected virtual void OnStart()
		{
		}

		public virtual void OnBuildingPlaced()
		{
			PlayEffect(placedEffect);
		}

		public virtual void OnBuildingUpgraded()
		{
			PlayEffect(upgradedEffect);
		}

		public virtual void OnBuildingReceiveDamage()
		{
			PlayEffect(damageEffect);
		}

		public virtual void OnBuildingDestroyed()
		{
			PlayEffect(destroyedEffect);
		}

		/// <summary>
		/// Plays pEffect at the building for pDuration seconds, or until it stops when pDuration is
		/// zero.
		/// </summary>
		protected void PlayEffect(ParticleSystem pEffect, float pDuration = 0f)
		{
			if (pEffect != null)
			{
				BuildingEffectPool.Instance.SpawnAndPlayEmitter(pEffect, transform.position, pDuration);
			}
		}
	}
}
