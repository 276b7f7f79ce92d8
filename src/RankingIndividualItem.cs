using UnityEngine;

/// <summary>
/// Component whose empty Start and Update do nothing when attached.
/// </summary>
public class RankingIndividualItem : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
