/*
 * Freezes the current frame and darkens it. Every camera is rendered once into a shared
 * RenderTexture, and that texture is shown on an NGUI UITexture under the overlay camera's root
 * object. ShowOverlay and HideOverlay set the start and target tints, reset lerpTime and enable
 * the component. Update then eases the tint and, after FADE_TIME, disables itself and runs the
 * stored callback.
 */
using UnityEngine;

/**
 * 
 * Capture a screenshot of the entire game as is
 * and show it as an overlay that fades between two tints.
 * 
 * **/

public class GameplayOverlayHandler : MonoBehaviour, JALVEDOR.UI.IScreenOverlay {

	public UnityEngine.Camera overlayCamera;
	public UnityEngine.GameObject layerSprite;
	public UITexture screenTextureWidget;
	
	private RenderTexture screenTexture;
	private GameObject root;
	
	private static readonly float FADE_TIME = 0.5f;
	private static readonly Color DEFAULT_START_COLOR = Color.white;
	private static readonly Color DEFAULT_TARGET_COLOR = new Color(0.35f,0.35f,0.35f);
	
	private Color targetColor;
	private Color currentColor;
	
	private float lerpTime = 0;
	
	private System.Action callback;
	
	#region Unity methods
	
	/// <summary>
	/// The component starts disabled, so Update, which drives the fade, runs only after a Show or
	/// Hide call enables it.
	/// </summary>
	private void Awake(){
		if(root == null){
			root = JALVEDOR.UI.UIUtil.FindRootObject(overlayCamera.gameObject);
			root.SetActive(false);
		}
		this.enabled = false;
	}
	
	public void Update(){
		lerpTime += Time.deltaTime;
		// Each frame blends from the already blended color with a factor that keeps growing, so
		// the tint moves fastest at the start; the fade ends when lerpTime reaches FADE_TIME.
		currentColor = Color.Lerp(currentColor, targetColor, lerpTime);
		
		screenTextureWidget.color = currentColor;
		if(lerpTime >= FADE_TIME){
			this.enabled = false;
			screenTextureWidget.panel.Refresh();
			
			if(this.callback != null){
				callback();
			}
		}
	}
	
	#endregion
	
	public void SetCameraDepth(int pDepth){
		camera.depth = pDepth;
	}
	
	public void CaptureScreenTexture(){
		
		screenTextureWidget.mainTexture = GetScreenTexture();
		
	}
	
	public Texture GetScreenTexture(){
		if(screenTexture == null)
			{
				// Created once, at the screen size of the first capture with a 16-bit depth
				// buffer, and reused by every later capture.
				screenTexture = new RenderTexture(Screen.width, Screen.height, 16);
				screenTexture.filterMode = FilterMode.Point;
				screenTexture.useMipMap = false;
				screenTexture.Create();
			}	
  
    		// Each camera draws into the same texture in turn, then has its target cleared so it
    		// renders to the screen again.
    		foreach(Camera c in Camera.allCameras){
				c.targetTexture = screenTexture;
				c.Render();
				c.targetTexture = null;
			}
			
			if(Camera.main != null){
				Camera.main.targetTexture = null;
			}
			
			RenderTexture.active = null;
			
			return screenTexture;
	}
	
	/// <summary>
	/// Only red, green and blue are compared, each within 0.05; alpha is ignored.
	/// </summary>
	public bool AreColorsEqual(Color c1, Color c2){
		float epsilon = 0.05f;
		if(Mathf.Abs(c1.r-c2.r) < epsilon && Mathf.Abs(c1.g-c2.g) < epsilon && Mathf.Abs(c1.b-c2.b) < epsilon){
			return true;
		}
		return false;
	}
	
	#region IScreenOverlay methods
	
	public void ShowOverlay(System.Action callbackWhenDone){ 
		QualitySettings.antiAliasing = 0;
		callback = callbackWhenDone;
		// Invoke looks the method up by name, so renaming ShowOverlayAuxiliar breaks this call;
		// the capture runs 0.01 seconds later.
		Invoke("ShowOverlayAuxiliar", 0.01f);
	} 
	
	private void ShowOverlayAuxiliar(){
		if(root == null){
			root = JALVEDOR.UI.UIUtil.FindRootObject(overlayCamera.gameObject);
		}
		
		CaptureScreenTexture();
		
		root.SetActive(true);
		targetColor = DEFAULT_TARGET_COLOR;
		currentColor = DEFAULT_START_COLOR;
		screenTextureWidget.color = currentColor;
		screenTextureWidget.panel.Refresh();
		this.enabled = true;
		lerpTime = 0;
	}
	 
	public void HideOverlay(System.Action callbackWhenDone){ 
		if(root == null){
			root = JALVEDOR.UI.UIUtil.FindRootObject(overlayCamera.gameObject);
		}
		root.SetActive(true);
		targetColor = DEFAULT_START_COLOR;
		currentColor = DEFAULT_TARGET_COLOR;
		screenTextureWidget.color = currentColor;
		
		// When the fade back to white ends, the root is hidden 0.01 seconds later and the caller
		// is told at once; callbackWhenDone must not be null here.
		callback = () => 
		{
			Invoke("HideOverlayImmediately", 0.01f);
			callbackWhenDone();
		};
		
		this.enabled = true;
		lerpTime = 0;
	}
	public void HideOverlayImmediately(){
		if(root == null){
					root = JALVEDOR.UI.UIUtil.FindRootObject(overlayCamera.gameObject);
		}
		root.SetActive(false);
		this.enabled = false;
	}
	
	public void ShowOverlayImmediately(){
		if(root == null){
			root = JALVEDOR.UI.UIUtil.FindRootObject(overlayCamera.gameObject);
		}
		root.SetActive(true);
		this.enabled = false;
	}
	
	#endregion
}
