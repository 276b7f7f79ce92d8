/*
 * Serializable entry linking an effect id string to its particle system.
 */
using UnityEngine;

[System.Serializable]
public class TalentSpecialEffect {
		public string effectId;
		public ParticleSystem specialEffect;
}
