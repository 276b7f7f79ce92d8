/*
 * Battle object pool for particle emitters and status bars, built on PoolManager. Create makes one
 * instance as a child of a given object, and Dispose cleans it and clears Instance, so Instance is
 * null before Create and after Dispose. Each SpawnAndPlayEmitter overload takes a pooled copy of
 * an emitter prefab, places it, activates it and plays it. It then starts a coroutine on this
 * component that returns the copy to the pool, either once it stops playing or after a given time.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using JALVEDOR.Pool;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.CCMafia.UI;

namespace JALVEDOR.CCMafia.Battle
{
		public class BattlePool : PoolManager {
				public static BattlePool Instance { get; private set; }

				/// <summary>
				/// A second call while an instance exists does nothing, including reparenting.
				/// </summary>
				public static void Create(GameObject pParent) {
						if (Instance == null) {
								GameObject go = new GameObject ("_BattlePool");
								Instance = go.AddComponent<BattlePool> ();
								go.transform.parent = pParent.transform;
								Instance.CachedTransform = go.transform;
						}
				}

				/// <summary>
				/// Once Instance is cleared, a later Create can build a fresh pool.
				/// </summary>
				public static void Dispose() {
						if (Instance != null) {
								Instance.CleanAll ();
								Instance = null;
						}
				}

				public Transform CachedTransform { get; private set; }

				#region Emitter Management
				/// <summary>
				/// With pIsParent set, the emitter follows pTarget at a local offset and, unless
				/// locked, takes the target's rotation. Otherwise it only copies the target's world
				/// position once, ignoring pOffset.
				/// </summary>
				public void SpawnAndPlayEmitter(ParticleSystem pEmitter, Transform pTarget,
				                                Vector3 pOffset, bool pIsParent = true, bool pIsLockRotation = false) 
				{
            
						GameObject go = Spawn(pEmitter.gameObject);

						if (pIsParent) {
								go.transform.parent = pTarget;
								go.transform.localPosition = pOffset;
								if (!pIsLockRotation) {
										go.transform.localRotation = Quaternion.identity;
								}
						} else {
								go.transform.position = pTarget.position;
						}

						go.SetActive(true);
						go.particleSystem.Play();

						StartCoroutine (DespawnEmitterWhenFinished (go.particleSystem));
				}

				/// <summary>
				/// Same placement as the overload above, but the copy is returned after pTime
				/// seconds instead of when playback ends.
				/// </summary>
				public void SpawnAndPlayEmitter(ParticleSystem pEmitter, float pTime, Transform pTarget,
				                                Vector3 pOffset, bool pIsParent = true, bool pIsLockRotation = false) {

						GameObject go = Spawn(pEmitter.gameObject);

						if (pIsParent) {
								go.transform.parent = pTarget;
								go.transform.localPosition = pOffset;
								if (!pIsLockRotation) {
										go.transform.localRotation = Quaternion.identity;
								}
						} else {
								go.transform.position = pTarget.position;
						}

						go.SetActive(true);
						go.particleSystem.Play();

						StartCoroutine (DespawnEmitterWhenTimePass (go.particleSystem, pTime));
				}

				/// <summary>
				/// Places the emitter at a fixed world pose and returns it once playback ends.
				/// </summary>
				public void SpawnAndPlayEmitter(ParticleSystem pEmitter, 
				                                Vector3 pPosition, Quaternion pOrientation)
				{
						GameObject go = Spawn(pEmitter.gameObject);
						go.transform.position = pPosition;
						go.transform.rotation = pOrientation;
						go.SetActive(true);
						go.particleSystem.Play();

						StartCoroutine (DespawnEmitterWhenFinished (go.particleSystem));
				}

				public void SpawnAndPlayEmitter(ParticleSystem pEmitter, 
				                                Vector3 pPosition) 
				{
						GameObject go = Spawn(pEmitter.gameObject);
						go.transform.position = pPosition;
						go.SetActive(true);
						go.particleSystem.Play();

						StartCoroutine (DespawnEmitterWhenFinished (go.particleSystem));
				}

				/// <summary>
				/// Fixed world position, despawned after pTime seconds.
				/// </summary>
				public void SpawnAndPlayEmitter(ParticleSystem pEmitter, float pTime, 
				                                Vector3 pPosition) 
				{
						GameObject go = Spawn(pEmitter.gameObject);
						go.transform.position = pPosition;
						go.SetActive(true);
						go.particleSystem.Play();

						StartCoroutine (DespawnEmitterWhenTimePass (go.particleSystem, pTime));
				}

				/// <summary>
				/// Polls once per frame, so a looping emitter never leaves this loop.
				/// </summary>
				public IEnumerator DespawnEmitterWhenFinished(ParticleSystem pEmitter) {
						while (pEmitter.isPlaying) {
								yield return null;
						}
            
						// Add a small delay for particles to disappear from view.
						yield return new WaitForSeconds(0.02f);
						Despawn(pEmitter.gameObject);
				}

				/// <summary>
				/// Despawns even if particles are still emitting, which cuts long effects short.
				/// </summary>
				public IEnumerator DespawnEmitterWhenTimePass(ParticleSystem pEmitter, float pTime) {
						yield return new WaitForSeconds(pTime);
						Despawn(pEmitter.gameObject);
				}
				#endregion

				#region UI Management
				/// <summary>
				/// Reparents a pooled status bar under pRoot and resets its local transform, so it
				/// sits exactly at the root. It returns null if the prefab lacks
				/// TargetFollowingStatus.
				/// </summary>
				public TargetFollowingStatus SpawnFollowingStatusBar(GameObject pPrefab, GameObject pRoot) {
						GameObject unitStatusObject = Spawn (pPrefab);

						unitStatusObject.transform.parent = pRoot.transform;
						unitStatusObject.transform.localPosition = Vector3.zero;
						unitStatusObject.transform.localRotation = Quaternion.identity;
						unitStatusObject.transform.localScale = Vector3.one;
						NGUITools.SetActive (unitStatusObject, true);

						return unitStatusObject.GetComponent<TargetFollowingStatus> ();
				}
				#endregion
		}
}
