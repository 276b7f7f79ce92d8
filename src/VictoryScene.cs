/*
 * Victory scene set-up that waits for game data, then loads soldiers one after another for the
 * standing and dead spots. Each load's callback fills an array slot, and the coroutine polls that
 * slot before the next request. Standing units are posed to play Idle in a loop, and dead units
 * are turned at random to play Die once.
 */
using UnityEngine;
using System.Collections;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Data;

public class VictoryScene : MonoBehaviour
{
		public Transform[] standingLocations;
		private GameObject[] standingUnits;
    
		public Transform[] deadLocations;
		private GameObject[] deadUnits;

    
		IEnumerator Start()
		{
				// Arrays are sized by the spots set in the scene.
				standingUnits = new GameObject[standingLocations.Length];
				deadUnits = new GameObject[deadLocations.Length];

				// Wait until the game data is ready.
				// Until that is loaded, game assets cannot be retrieved.
				GameData.Instance.LoadAsynchronous(null);
				while (!GameData.Instance.IsLoaded) {
						yield return null;
				}

				// Load the standing units.
				SoldierAssetManager.Instance.GetSoldier (10, 1, GameAssetContext.Loading,
						delegate(GameObject unitObj, MobileUnitAssetManager.LoadedUnitInfo info) {
								// Save the loaded units.
								standingUnits [0] = unitObj;
						});

				// Wait until the standing unit is loaded.
				while (standingUnits [0] == null) {
						yield return null;
				}

				// The second standing unit is loaded the same way, only after the first arrives.
				SoldierAssetManager.Instance.GetSoldier (10, 1, GameAssetContext.Loading,
						delegate(GameObject unitObj, MobileUnitAssetManager.LoadedUnitInfo info) {
								standingUnits [1] = unitObj;
						});

				while (standingUnits [1] == null) {
						yield return null;
				}

				// The callback captures the shared loop variable i. Because each iteration waits
				// for its slot before i increases, the write lands in the right slot.
				for (int i = 0; i < deadLocations.Length; i++) {
						SoldierAssetManager.Instance.GetSoldier (10, 1, GameAssetContext.Loading,
								delegate(GameObject unitObj, MobileUnitAssetManager.LoadedUnitInfo info) {
										deadUnits [i] = unitObj;
								});

						while (deadUnits [i] == null) {
								yield return null;
						}
				}

				for (int i = 0; i < standingUnits.Length; i++) {
						// Standing units copy both position and rotation from their spots.
						standingUnits [i].transform.position = standingLocations [i].position;
						standingUnits [i].transform.rotation = standingLocations [i].rotation;

						MeshAnimator animator = standingUnits [i].GetComponentInChildren<MeshAnimator> ();
						animator.Play ("Idle", true);
				}

				for (int i = 0; i < deadUnits.Length; i++) {
						deadUnits [i].transform.position = deadLocations [i].position;
						// Dead units get a random heading between 0 and 360 degrees around the up
						// axis.
						deadUnits [i].transform.rotation = Quaternion.AngleAxis (Random.value * 360f, Vector3.up);

						MeshAnimator animator = deadUnits [i].GetComponentInChildren<MeshAnimator> ();
						// Die plays once, leaving the unit in its last pose.
						animator.Play ("Die", false);
				}
		}
}
