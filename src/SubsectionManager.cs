/*
 * Initializes WindowManager in Awake with a sprite overlay and 20.
 */
using UnityEngine;
using JALVEDOR.UI;

public class SubsectionManager : MonoBehaviour
{
    public UISprite OverlaySprite;
	
    private void Awake()
    {
        WindowManager.Init(new SimpleSpriteOverlay(OverlaySprite), 20);
    }
}
