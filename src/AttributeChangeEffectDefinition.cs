/*
 * Asset that holds the configured attribute effects and, once enabled, a lookup by attribute type.
 * The two getters use that lookup to return the rising or the falling particle system, or null
 * when the type has no entry.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Skill;

public class AttributeChangeEffectDefinition : ScriptableObject {
		public List<AttributeChangeEffect> attributeChangeEffectList;
		private Dictionary<AttributeType, AttributeChangeEffect> effectMap;

		void OnEnable() {
				// The map is built only once per load of the asset, so later edits to the list are
				// not picked up.
				if (effectMap == null) {
						effectMap = new Dictionary<AttributeType, AttributeChangeEffect>();
            
						foreach (AttributeChangeEffect effect in attributeChangeEffectList) {
								// Each attribute type may appear only once in the list, because a
								// repeated type makes Dictionary.Add throw.
								effectMap.Add (effect.attributeType, effect);
						}
				}
		}

		public ParticleSystem GetPositiveEffect(AttributeType pEffectType) {
				ParticleSystem effect = null;
        
				if (effectMap.ContainsKey(pEffectType)) {
						effect = effectMap [pEffectType].positiveEffect;
				}
        
				return effect;
		}

		public ParticleSystem GetNegativeEffect(AttributeType pEffectType) {
				ParticleSystem effect = null;

				if (effectMap.ContainsKey(pEffectType)) {
						effect = effectMap [pEffectType].negativeEffect;
				}

				return effect;
		}
}
