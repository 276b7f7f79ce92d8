/*
 * Asset mapping effect id strings to particle systems, built once on enable when the list exists.
 * Lookups return null for unknown ids.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Skill;

public class TalentSpecialEffectDefinition : ScriptableObject {
		public List<TalentSpecialEffect> specialEffectList;
		private Dictionary<string, ParticleSystem> effectMap;

		void OnEnable() {
				if (effectMap == null && specialEffectList != null) {
						effectMap = new Dictionary<string, ParticleSystem>();

						foreach (TalentSpecialEffect effect in specialEffectList) {
								// Ids must be unique and non-null, or Dictionary.Add throws.
								effectMap.Add (effect.effectId, effect.specialEffect);
						}
				}
		}

		public ParticleSystem GetSpecialEffect(string pEffectId) {
				ParticleSystem effect = null;

				if (effectMap.ContainsKey(pEffectId)) {
						effect = effectMap [pEffectId];
				}

				return effect;
		}
}
