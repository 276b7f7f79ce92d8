/*
 * Shows a defend-area texture on this object's material and fades it out. A show notification sets
 * _MapTex with full _MapAlpha, a hide notification starts a fade that Update advances each frame,
 * and a battle-finished notification clears the texture. Listeners are added in Start and removed
 * in OnDestroy, which also clears the texture.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

public class GridGraphic : MonoBehaviour {
    private bool isStartFadeOut = false;
    private float currentAlpha = 1.0f;
	void Start () {
        NotificationCenter.Instance.AddListener<Texture2D, bool>("JALVEDOR.NC.Manager.Building.SHOW_DEFEND_AREA", ShowDefendAreaHandler);
        NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", FinishBattleHandler);
        NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", FinishBattleHandler);
        isStartFadeOut = false;		
	}

    void OnDestroy()
    {
        renderer.material.SetTexture("_MapTex", null);
        NotificationCenter.Instance.RemoveListener<Texture2D, bool>("JALVEDOR.NC.Manager.Building.SHOW_DEFEND_AREA", ShowDefendAreaHandler);
        NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", FinishBattleHandler);
        NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", FinishBattleHandler);
    }
    public void ShowDefendAreaHandler(Texture2D pTexture, bool pIsShow)
    {
        if (pIsShow)
        {
            // Showing again resets alpha to full and clears the fade flag, so the overlay stays
            // until it is hidden again.
            renderer.material.SetTexture("_MapTex", pTexture);
            currentAlpha = 1.0f;
            isStartFadeOut = false;
            renderer.material.SetFloat("_MapAlpha", currentAlpha);
        }
        else
        {
            isStartFadeOut = true;
        }
    }

    public void FinishBattleHandler(BattleResultData pResult)
    {
        // Only the texture is cleared; the alpha and the fade flag keep their values until the
        // next show.
        renderer.material.SetTexture("_MapTex", null);
    }

	// Update is called once per frame
	void Update () {
        if (isStartFadeOut )
        {
            if(currentAlpha > 0.0f){
                // At 0.4 per second, a fade from 1 reaches 0 after 2.5 seconds; the last step can
                // take alpha slightly below zero, after which it stops changing.
                currentAlpha -= 0.4f * Time.deltaTime;
                renderer.material.SetFloat("_MapAlpha", currentAlpha);
            }
        }
	}
}
