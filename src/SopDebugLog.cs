/*
 * Unity-side debug logging: a lazily created singleton, a per-day log file path under
 * persistentDataPath, and an NGUI overlay that can show log text. Init sets the static FileName
 * that AppendLog writes to. CreateNewUI builds a separate UI root with its own camera on the
 * "Ignore Raycast" layer, a clipped scroll view holding one large label, and a button. The button
 * and Close show or hide the label and turn the FingerGesturesController off while the label is
 * shown.
 */
using System;
using System.IO;
using UnityEngine;

public class SopDebugLog : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance and AppendLog share one path. It stays empty until Init runs.
    /// </summary>
    public static string FileName = string.Empty;

    private UILabel labelText = null;
    private GameObject gameObjectText = null;
    private static SopDebugLog instance = null;

    public static SopDebugLog Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gameObject = new GameObject("_gameObjectSopDebugLog");
                instance = gameObject.AddComponent<SopDebugLog>();
                // Init sets the file name before the instance is returned to any caller.
                instance.Init();
            }
            return instance;
        }
    }
    //Init member for empty function for cache manager
    public void InitEmpty()
    {
    }    
    private void Init()
    {
        // The short date with slashes replaced by underscores makes the name a valid file name and
        // gives one coglog file per day.
        FileName = DateTime.Now.ToShortDateString();
        FileName = FileName.Replace("/", "_");
        FileName = Application.persistentDataPath + "/coglog_"+FileName+".txt";
        Debug.Log("filename:"+FileName);
    }

    public static void Log(string strContent)
    {
    }

    /// <summary>
    /// Creates the file with the message when it does not exist, and appends otherwise. No newline
    /// is added, so callers must include their own.
    /// </summary>
    private static void AppendLog(string p_strLogMsg)
    {
        string p_strFileName = FileName;
        FileInfo fileInfor = new FileInfo(p_strFileName);
        if (fileInfor == null || !fileInfor.Exists)
        {
            File.WriteAllText(p_strFileName, p_strLogMsg);
        }
        else
        {
            File.AppendAllText(p_strFileName, p_strLogMsg);
        }
    }

    /// <summary>
    /// Only Exception-type messages are kept, formatted as the type, the condition and then the
    /// stack trace on a new line.
    /// </summary>
    private void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            Log(string.Format("error:{0}: {1}\n{2}", type, condition, stackTrace));
        }
    }

    /// <summary>
    /// Builds the overlay only when the new root has no UIPanel. It makes a camera above all active
    /// cameras and sets instance to a component on that camera, replacing any earlier singleton.
    /// </summary>
    private static UIPanel CreateNewUI()
    {
        int mLayer = LayerMask.NameToLayer("Ignore Raycast");

        GameObject root = NGUITools.AddChild(null, false);
        UIRoot rootCom = root.AddComponent<UIRoot>();
        root.AddComponent<MessageFromAndroidLog>();
        
        root.layer = mLayer;
        root.name = "SopDebugLog";
        
        rootCom.scalingStyle = UIRoot.Scaling.PixelPerfect;
        
        UIPanel panel = rootCom.GetComponentInChildren<UIPanel>();
        if (panel == null)
        {
            Camera[] cams = NGUITools.FindActive<Camera>();
            float depth = -1f;
            bool noAlpha = false;
            // Mask for this root's layer. It is removed from every other camera's culling mask, so
            // only the new camera draws the overlay.
            int layerMask = 1 << rootCom.gameObject.layer;
            
            for (int i = 0; i < cams.Length; ++i)
            {
                Camera cam = cams[i];
                if (cam.clearFlags == CameraClearFlags.Color || cam.clearFlags == CameraClearFlags.Skybox)
                {
                    // If any camera clears with a colour or skybox, the new camera clears depth
                    // only and draws over that image. Otherwise it clears to grey itself.
                    noAlpha = true;
                }
                depth = Mathf.Max(depth, cam.depth);
                
                cam.cullingMask = cam.cullingMask & ~layerMask;
            }
            
            Camera c = NGUITools.AddChild<Camera>(rootCom.gameObject, false);
            UICamera u = c.gameObject.AddComponent<UICamera>();

            c.clearFlags = noAlpha ? CameraClearFlags.Depth : CameraClearFlags.Color;
            c.backgroundColor = Color.grey;
            c.cullingMask = layerMask;
            // One above the highest existing camera depth, so the overlay renders last. With
            // cameras at depths 0 and 2, it gets 3.
            c.depth = depth + 1f;
            c.eventMask = mLayer;
            u.eventReceiverMask.value = 4;

            instance = c.gameObject.AddComponent<SopDebugLog>();
            
            c.orthographic = true;
            c.orthographicSize = 1f;
            c.nearClipPlane = -10f;
            c.farClipPlane = 10f;
            instance.Init();

            panel = rootCom.gameObject.AddComponent<UIPanel>();
            instance.AddScrollView(c.gameObject);
           
        }
        
        return panel;
    }

    private void AddScrollView(GameObject pRoot)
    {
        UIScrollView itemScrollView = null;

        itemScrollView = this.AddContiner(pRoot);
        itemScrollView.gameObject.name = "Continer";

        UIPanel panel = itemScrollView.gameObject.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipping = UIDrawCall.Clipping.SoftClip;
            // Soft-clips the scroll view to an 800 by 520 area centred 30 units up, with hard
            // edges because the softness is zero.
            panel.baseClipRegion = new Vector4(0, 30, 800, 520);
            panel.clipSoftness = new Vector2(0, 0);
        }

        UILabel labelItemText = this.AddUILabelToContiner(itemScrollView.gameObject);
        labelText = labelItemText;
        // The high depth keeps the log text above other widgets in the panel.
        labelText.depth = 5000;
        labelText.fontSize = 44;

        gameObjectText = labelItemText.gameObject;

        GameObject button = NGUITools.AddChild(pRoot, false);
        // The button is anchored to the bottom of the screen, and clicking it toggles the log
        // label.
        UIAnchor timerPopupAnchor = button.gameObject.AddComponent<UIAnchor>();
        timerPopupAnchor.side = UIAnchor.Side.Bottom;
        this.AddUIButtonToObject(button, new UIEventListener.VoidDelegate(ButtonGetClick));
    }

    private UIScrollView AddContiner(GameObject pRoot)
    {
        UIScrollView itemPanel = NGUITools.AddChild<UIScrollView>(pRoot, false);
        itemPanel.movement = UIScrollView.Movement.Vertical;
        return itemPanel;
    }


    /// <summary>
    /// Showing the label turns the FingerGesturesController off, and hiding it turns the controller
    /// back on; the two are always set opposite each other.
    /// </summary>
    private void ButtonGetClick(GameObject go)
    {
        if (gameObjectText.activeSelf)
        {
            gameObjectText.SetActive(false);
            FingerGesturesController.Instance.enabled = true;
        }
        else
        {
            gameObjectText.SetActive(true);
            FingerGesturesController.Instance.enabled = false;
        }
    }

    private UIButton AddUIButtonToObject(GameObject pRoot, UIEventListener.VoidDelegate pVoidDelegate)
    {
        UIButton pButton = NGUITools.AddChild<UIButton> (pRoot, false);
        pButton.gameObject.AddComponent<UIButtonScale>();

        BoxCollider pBoxCollider = pButton.gameObject.AddComponent<BoxCollider>();
        // The collider is the clickable area, sized 250 by 50 to match the label set below.
        pBoxCollider.size = new Vector3(250, 50, 1);
        
        pButton.transform.localPosition = new Vector3(0, 30, 0);
        UILabel pLabel = this.AddUILabelToObject(pButton.gameObject);
        pLabel.text = "DebugLogClose";
        pLabel.width = 250;
        pLabel.height = 40;

        UIEventListener.Get(pButton.gameObject).onClick += pVoidDelegate;

        return pButton;
    }

    private UILabel AddUILabelToObject(GameObject pRoot)
    {
        UILabel pText = NGUITools.AddChild<UILabel>(pRoot, false);
        
        pText.bitmapFont = NGUIText.bitmapFont;
        pText.trueTypeFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
        pText.fontSize = 24;
        pText.overflowMethod = UILabel.Overflow.ShrinkContent;

        return pText;
    }

    private UILabel AddUILabelToContiner(GameObject pRoot)
    {
        UILabel pText = NGUITools.AddChild<UILabel>(pRoot, false);
        // A drag-scroll component and an auto-resizing collider let dragging on the text scroll
        // the clipped view as the label grows.
        pText.gameObject.AddComponent<UIDragScrollView>();
        pText.gameObject.AddComponent<BoxCollider>();

        pText.bitmapFont = NGUIText.bitmapFont;
        pText.trueTypeFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
        pText.fontSize = 34;
        pText.autoResizeBoxCollider = true;
        // At 0.4 scale, the 1832-unit width spans about 733 units (1832 × 0.4 = 732.8), which fits
        // inside the 800-wide clip region.
        pText.transform.localScale = new Vector3(0.4f, 0.4f, 1);
        pText.width = 1832;
        pText.pivot = UIWidget.Pivot.BottomLeft;
        // With a bottom-left pivot and ResizeHeight, longer text grows the label upward while its
        // width stays fixed.
        pText.overflowMethod = UILabel.Overflow.ResizeHeight;

        return pText;
    }

    public void Clear()
    {

    }

    /// <summary>
    /// Does nothing until the overlay label exists. Otherwise it toggles the label and sets the
    /// gesture controller to the opposite state, as the button does.
    /// </summary>
    public void Close()
    {
        if (gameObjectText == null)
        {
            return;
        }
        gameObjectText.SetActive(!gameObjectText.gameObject.activeSelf);
        FingerGesturesController.Instance.enabled = !gameObjectText.activeSelf;
    }
}
