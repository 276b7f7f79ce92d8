/*
 * Lazily created pool for building particle effects that survives scene loads. Instance builds its
 * object on first access. SpawnAndPlayEmitter places and plays a pooled emitter, then returns it
 * to the pool after pDuration seconds, or once it stops playing when pDuration is zero or less.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using JALVEDOR.Pool;


namespace JALVEDOR.CCMafia
{
	namespace Buildings
	{

		public class BuildingEffectPool : PoolManager
		{
			private static BuildingEffectPool instance = null;
			public static BuildingEffectPool Instance {
				get {
					if(instance == null)
					{
						GameObject obj = new GameObject("_BuildingEffectPool");
						// The pool object persists across scene changes, so the static reference
						// stays valid.
						GameObject.DontDestroyOnLoad(obj);
						instance = obj.AddComponent<BuildingEffectPool>();
					}
					return instance;
				}
			}

			public void SpawnAndPlayEmitter(ParticleSystem pEmitter, Vector3 pPosition, float pDuration = 0f)
			{
				GameObject go = Spawn(pEmitter.gameObject);
				go.transform.position = pPosition;
				go.SetActive(true);
				go.particleSystem.Play();

				if (pDuration > 0f)
				{
					StartCoroutine(DespawnAfterTimeIsOut(go.particleSystem, pDuration));
				}
				else
				{
					StartCoroutine(DespawnEmitterWhenFinished(go.particleSystem));
				}
			}

			IEnumerator DespawnAfterTimeIsOut(ParticleSystem pEmitter, float pDuration)
			{
				yield return new WaitForSeconds(pDuration);
				Despawn(pEmitter.gameObject);
			}

			IEnumerator DespawnEmitterWhenFinished(ParticleSystem pEmitter)
			{
				// No extra delay follows the end of playback before despawning.
				while (pEmitter.isPlaying)
				{
					yield return null;
				}
				Despawn(pEmitter.gameObject);
			}
		}
	}
}
