/*
 * Coroutine Start waits until game data reports it has loaded, then requests a randomly numbered
 * unit from an asset manager. Once the unit arrives, the callback moves it to characterLocation's
 * position and rotation and starts its looping Walk animation.
 */
using UnityEngine;
using System.Collections;

using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Data;

public class CharacterWalk : MonoBehaviour {
	public Transform characterLocation;

	// Use this for initialization
	IEnumerator Start () {

		GameData.Instance.LoadAsynchronous(null);
		while (!GameData.Instance.IsLoaded)
		{
			yield return null;
		}


		// The int overload of Random.Range excludes the upper bound, so unitId is 1 to 12.
		int unitId = Random.Range(1, 13);

		System.Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> unitLoadedCallback = delegate(GameObject pResult, MobileUnitAssetManager.LoadedUnitInfo pInfo) 
		{
			pResult.transform.position = characterLocation.position;
			pResult.transform.rotation = characterLocation.rotation;

			MeshAnimator animator = pResult.GetComponentInChildren<MeshAnimator>();
			animator.Play("Walk", true);
		};

		if (unitId >= 200)
		{
			HeroAssetManager.Instance.GetHero(unitId, 1, GameAssetContext.Loading, unitLoadedCallback);
		}
		else
		{
			SoldierAssetManager.Instance.GetSoldier(unitId, 1, GameAssetContext.Loading, unitLoadedCallback);
		}

	}
}
