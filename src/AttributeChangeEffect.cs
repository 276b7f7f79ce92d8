/*
 * Pairs an attribute type with particle effects for its rise and fall.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Skill;

[System.Serializable]
public class AttributeChangeEffect {
		public AttributeType attributeType;
		public ParticleSystem positiveEffect;
		public ParticleSystem negativeEffect;
}
