/*
 * Stress-tests blob shadows by creating 512 objects in Start, each with a soldier-type BlobShadow,
 * then moving every object along a circle on the ground plane each frame.
 */
using JALVEDOR.CCMafia.Asset;
using UnityEngine;

public class BlobShadowPerformanceTest : MonoBehaviour {

    GameObject[] parents;

    private static int testCount = 512;

	void Start () {
        parents = new GameObject[testCount];
        for (int i = 0; i < testCount; i++) {
            parents[i] = new GameObject("ShadowTestParent" + i);

            BlobShadow blobShake = parents[i].AddComponent<BlobShadow>();
            blobShake.Init(parents[i], BlobShadow.ShadowType.SoldierShadow, (_) => { });
        }
	}

    void Update() {
        for (int i = 0; i < testCount; i++) {
            float fi = i;
            // Radii repeat every 30 indices, from 0.5 up to 9.2 (i=31 gives 0.8).
            float radius = (i%30) * 0.3f + 0.5f;
            // Even and odd indices turn in opposite directions, and the phase offset spreads the
            // objects' starting angles evenly around the circle.
            parents[i].transform.position = new Vector3(Mathf.Sin(Time.realtimeSinceStartup * 0.7f * (i % 2 == 0 ? -1 : 1) + fi / testCount * 2 * Mathf.PI) * radius,
                0,                                      Mathf.Cos(Time.realtimeSinceStartup * 0.7f * (i % 2 == 0 ? -1 : 1) + fi / testCount * 2 * Mathf.PI) * radius);
        }
    }
}
