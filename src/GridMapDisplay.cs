/*
 * Turns a 42 by 42 bool map into a black-and-white texture on this object's material, with true
 * drawn black.
 */
using UnityEngine;

public class GridMapDisplay : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}

    public void Set(bool[][] map) {
        Material mat = renderer.material;
        Color32[] cols = new Color32[42*42];
        for (int i=0;i<42*42;++i) {
            // Pixel i reads map[i / 42][i % 42]; for example, i = 43 reads map[1][1].
            bool bloc = map[i/42][i%42];
            cols[i] = bloc?Color.black:Color.white;

        }
        Texture2D texture = new Texture2D(42,42);
        texture.SetPixels32(cols);
        texture.Apply();
        mat.SetTexture("_MapTex", texture);
    }
}
