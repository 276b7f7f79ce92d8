/*
 * Plays talent effects by id through the battle pool. Awake registers every listed effect prefab
 * with the pool once, and defaults the parent to this object. PlaySpecialEffect spawns the
 * looked-up emitter under that parent until its playback ends.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.CCMafia.Battle;

public class TalentSpecialEffectPlayer : MonoBehaviour {
		public TalentSpecialEffectDefinition specialEffectDefinition;
		public Transform effectsParent;
		
		bool wasObjectAwakened = false;

		void Awake() {
				if (!wasObjectAwakened) {
						if (BattlePool.Instance != null) {
								foreach (TalentSpecialEffect effect in specialEffectDefinition.specialEffectList) {
										if (effect.specialEffect != null) {
												// Registration is skipped when the battle pool does
												// not exist yet.
												BattlePool.Instance.RegisterPrefab (effect.specialEffect.gameObject, 5);
										}
								}
						}
            
						if (effectsParent == null) {
								effectsParent = this.transform;
						}

						wasObjectAwakened = true;
				}
		}

		public void PlaySpecialEffect(string pEffectId) {
				ParticleSystem effect = specialEffectDefinition.GetSpecialEffect(pEffectId);

				if (effect != null) {
						// Vector2.zero converts to a zero Vector3 offset; the emitter is parented
						// with identity local rotation and despawns when it finishes.
						BattlePool.Instance.SpawnAndPlayEmitter (effect, effectsParent, Vector2.zero, true);
				}
		}
}
