/*
 * Holds a wall model's south and east connecting pieces and its post. Both pieces start hidden on
 * Awake and are switched on or off by the wall manager. SetRenderersStatic marks every renderer
 * under the three parts as static, inactive ones included.
 */
using UnityEngine;

public class WallEntityHelper : MonoBehaviour {

    public GameObject southWall;
    public GameObject eastWall;
    public GameObject post;

    public void SetRenderersStatic() {
        SetRenderersStatic(southWall);
        SetRenderersStatic(eastWall);
        SetRenderersStatic(post);
    }

    private void SetRenderersStatic(GameObject pGameObject) {
        Renderer[] children;
        children = pGameObject.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer child in children) {
            child.gameObject.isStatic = true;
        }
    }

    void Awake() {
        ShowSouth(false);
        ShowEast(false);
    }

    public void ShowSouth(bool pShow) {
        southWall.SetActive(pShow);
    }

    public void ShowEast(bool pShow) {
        eastWall.SetActive(pShow);
    }
}
