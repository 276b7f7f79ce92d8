/*
 * Plays pooled particle effects on a unit when its attributes change. Init subscribes to an
 * attribute modifier's change event, and each timed change is sorted into rising or falling. The
 * matching effect is looked up in the definition asset and spawned through BattlePool under
 * effectsParent for the change's duration. Awake registers every configured effect prefab with the
 * pool and is guarded, so Init can run it early without repeating the work.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.CCMafia.Battle;

public class AttributeChangeEffectPlayer : MonoBehaviour {
		public AttributeChangeEffectDefinition attributeChangeEffectDefinition;
		public Transform effectsParent;

		IAttributeModifier attributeModifier;

		bool wasObjectAwakened = false;
    
		/// <summary>
		/// Init also calls this, so the flag keeps the pool registration and the parent default
		/// from running twice.
		/// </summary>
		void Awake() {
				if (!wasObjectAwakened) {
						// If the battle pool has not been created yet, prefab registration is
						// skipped, and effects still depend on the pool when played.
						if (BattlePool.Instance != null) {
								foreach (AttributeChangeEffect effect in attributeChangeEffectDefinition.attributeChangeEffectList) {
										if (effect.negativeEffect != null) {
												BattlePool.Instance.RegisterPrefab (effect.negativeEffect.gameObject, 5);
										}
										if (effect.positiveEffect != null) {
												BattlePool.Instance.RegisterPrefab (effect.positiveEffect.gameObject, 5);
										}
								}
						}

						if (effectsParent == null) {
								effectsParent = this.transform;
						}
            
						wasObjectAwakened = true;
				}
		}

		void OnDestroy() {
				if (attributeModifier != null) {
						attributeModifier.AttributeModified -= OnAttributeModifiedEventHandler;
				}
		}

		public void Init(IAttributeModifier pAttributeMofdifier) {
				// Runs Awake first so effectsParent and the pool registration are ready even if
				// Unity has not awakened the component yet.
				Awake ();

				// Detaching from the earlier modifier keeps a second Init from leaving the handler
				// on both modifiers.
				if (attributeModifier != null) {
						attributeModifier.AttributeModified -= OnAttributeModifiedEventHandler;
						attributeModifier = null;
				}

				attributeModifier = pAttributeMofdifier;
				attributeModifier.AttributeModified += OnAttributeModifiedEventHandler;
		}

		void OnAttributeModifiedEventHandler(float pPreviousValue, float pNewValue, AttributeType pAttributeType, float pDuration) {
				// Changes with zero or negative duration show nothing, and an unchanged value
				// falls into the negative branch. For example, 10 to 12 over 3 seconds plays the
				// positive effect for 3 seconds.
				if (pDuration > 0f) {
						if (pPreviousValue < pNewValue) {
								PlayPositiveEffect (pAttributeType, pDuration);
						} else {
								PlayNegativeEffect (pAttributeType, pDuration);
						}
				}
		}

		public void PlayPositiveEffect(AttributeType pAttributeType, float pTime) {
				PlayPositiveEffect (pAttributeType, pTime, Vector3.zero);
		}

		public void PlayPositiveEffect(AttributeType pAttributeType, float pTime, Vector3 pOffset) {

				ParticleSystem effect = attributeChangeEffectDefinition.GetPositiveEffect(pAttributeType);

				if (effect != null) {
						// The timed pool overload returns the emitter after pTime seconds, whether
						// or not it is still playing.
						BattlePool.Instance.SpawnAndPlayEmitter (effect, pTime, effectsParent, pOffset);
				}
		}

		public void PlayNegativeEffect(AttributeType pAttributeType, float pTime) {
				PlayNegativeEffect (pAttributeType, pTime, Vector3.zero);
		}

		public void PlayNegativeEffect(AttributeType pAttributeType, float pTime, Vector3 pOffset) {
				ParticleSystem effect = attributeChangeEffectDefinition.GetNegativeEffect(pAttributeType);

				if (effect != null) {
						BattlePool.Instance.SpawnAndPlayEmitter (effect, pTime, effectsParent, pOffset);
				}
		}
}
