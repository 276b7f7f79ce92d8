/*
 * Runs one popup that holds two panels: a connect or quit-confirm panel, and a maintenance, update
 * or bulletin panel. pPopType decides which panel shows. On Awake it hides itself, resets to None
 * and announces itself through NotificationCenter, so GameConnectManager can keep it and attach
 * callbacks. InitGameConnect, InitGameExit and InitMaintenanceData each set pPopType, call
 * UpdateUI to pick the panel, buttons and labels, then activate the object. OnButtonOK and
 * OnButtonClose switch on the same pPopType, so the mode set before showing decides what each
 * button does.
 */
using UnityEngine;
using System.Collections;
using JALVEDOR.CCMafia.GameConnect;
using JALVEDOR.SOP;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.Util;
using System.Diagnostics;

public class GameConnectPop : MonoBehaviour
{
    /// <summary>
    /// Invoked only in None mode, after the popup hides. GameConnectManager assigns its own
    /// handlers when the popup registers, and DisconnectionNotice can replace them.
    /// </summary>
    public System.Action pCallbackOK;
    public System.Action pCallbackCancel;

    public GameObject pGameConnect;
    public GameObject pGameMaintenance;

    public UILabel labelMaintenanceButtonName;
    public UILabel labelMaintenanceExitButton;
    public UILabel labelMaintenanceOKButton;
    public UILabel labelMaintenanceContext;

    public GameObject objectDoubleButton;
    public GameObject objectSingleButton;

    /// <summary>
    /// Current mode, read by UpdateUI and both button handlers; it must be assigned before UpdateUI
    /// runs.
    /// </summary>
    public GameMaintenanceType pPopType;
    /// <summary>
    /// Stored by InitMaintenanceData and handed to OpenGooglePlayStoreApp by OK in Update and
    /// UpdatePop modes.
    /// </summary>
    private string pUpdateUrl;

    public UILabel labelContext;
    public UILabel labelButtonConfirm;
    public UILabel labelButtonExit;
    public GameObject objectGirlNpc;
    public GameObject objectExit;
    /// <summary>
    /// Set by SetTrue and consumed by the next Update, which activates the popup a frame later.
    /// </summary>
    private bool bNeedToTrue = false;

    void Awake()
    {
        NGUITools.SetActive(gameObject, false);
        pPopType = GameMaintenanceType.None;

        // GameConnectManager listens for this message, stores this popup and attaches its own OK
        // and cancel callbacks.
        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAMECONNECT_POP", this);
    }

    void OnEnable()
    {
        // Gesture input stays off while the popup is enabled, and OnDisable switches it back on.
        FingerGesturesController.Instance.enabled = false;
    }

    void OnDisable()
    {
        FingerGesturesController.Instance.enabled = true;
    }
    public void InitGameConnect()
    {
        pPopType = GameMaintenanceType.None;
        UpdateUI(string.Empty, string.Empty);
        this.gameObject.SetActive(true);
    }

    public void InitGameExit()
    {
        // Escape during Update or Maintenance leaves the popup as it is, so those screens can't be
        // replaced by the quit prompt.
        if (pPopType == GameMaintenanceType.Update || pPopType == GameMaintenanceType.Maintenance)
        {
            return;
        }
        pPopType = GameMaintenanceType.AskingQuit;
        UpdateUI(string.Empty, string.Empty);
        this.gameObject.SetActive(true);
    }

    public void SetUIToNoInternet()
    {
        InitNoticeContext(1884, 1890, 1885);
    }

    public void SetUIToReconnect()
    {
        InitNoticeContext(551, 66, 1886);
    }

    /// <summary>
    /// Looks up each ID through TextHelper and writes only the connect panel's labels; the
    /// maintenance panel's labels are untouched.
    /// </summary>
    public void InitNoticeContext(int pContextID, int pConfirmButtonID, int pExitButtonID)
    {
        labelContext.text = TextHelper.GetText(pContextID);
        labelButtonConfirm.text = TextHelper.GetText(pConfirmButtonID);
        labelButtonExit.text = TextHelper.GetText(pExitButtonID);
    }
    public void InitMaintenanceData(GameMaintenanceType pType, string strContext, string strUrl)
    {
        pPopType = pType;
        pUpdateUrl = strUrl;
        UpdateUI(strContext, strUrl);
        this.gameObject.SetActive(true);
    }

    public void UpdateUI(string strContext, string strUrl)
    {
        // The exit object is shown by default and hidden again only in Update mode.
        NGUITools.SetActive(objectExit, true);
        if (pPopType == GameMaintenanceType.None)
        {
            SetUIToReconnect();
            NGUITools.SetActive(objectGirlNpc, true);
            pGameConnect.SetActive(true);
            pGameMaintenance.SetActive(false);
        }
        else if(pPopType == GameMaintenanceType.AskingQuit)
        {
            NGUITools.SetActive(objectGirlNpc, false);
            labelContext.text = TextHelper.GetText(7);
            labelButtonConfirm.text = TextHelper.GetText(1);
            labelButtonExit.text = TextHelper.GetText(2);
            pGameConnect.SetActive(true);
            pGameMaintenance.SetActive(false);
        }
        else
        {
            pGameConnect.SetActive(false);
            pGameMaintenance.SetActive(true);
            // The maintenance context comes straight from the caller. Button labels come from
            // TextHelper, with literal English fallbacks if the lookup throws.
            labelMaintenanceContext.text = strContext;
            if (pPopType == GameMaintenanceType.Maintenance)
            {
                try
                {
                    labelMaintenanceOKButton.text = TextHelper.GetText(1707);
                    labelMaintenanceExitButton.text = TextHelper.GetText(1886);
                }
                catch (System.Exception)
                {
                    labelMaintenanceOKButton.text = "Close";
                    labelMaintenanceExitButton.text = "Visit Fourm";
                }
                
                // Two-button layout uses the OK and exit labels. Update and Bulletin use the
                // single button with labelMaintenanceButtonName instead.
                NGUITools.SetActive(objectDoubleButton, true);
                NGUITools.SetActive(objectSingleButton, false);
            }
            else if (pPopType == GameMaintenanceType.Update)
            {
                NGUITools.SetActive(objectDoubleButton, false);
                NGUITools.SetActive(objectSingleButton, true);
                if(pPopType == GameMaintenanceType.Update)
                {
                    NGUITools.SetActive(objectExit, false);
                }
                try
                {
                    labelMaintenanceButtonName.text = TextHelper.GetText(9);
                }
                catch (System.Exception)
                {
                    labelMaintenanceButtonName.text = "Update";
                }
            }
            else if (pPopType == GameMaintenanceType.UpdatePop)
            {
                NGUITools.SetActive(objectDoubleButton, true);
                NGUITools.SetActive(objectSingleButton, false);
                try
                {
                    labelMaintenanceOKButton.text = TextHelper.GetText(9);
                    labelMaintenanceExitButton.text = TextHelper.GetText(2);
                }
                catch (System.Exception)
                {
                    labelMaintenanceOKButton.text = "Update";
                    labelMaintenanceExitButton.text = "Cancel";
                }
            }
            else if (pPopType == GameMaintenanceType.Bulletin)
            {
                NGUITools.SetActive(objectDoubleButton, false);
                NGUITools.SetActive(objectSingleButton, true);
                try
                {
                    labelMaintenanceButtonName.text = TextHelper.GetText(1);
                }
                catch (System.Exception)
                {
                    labelMaintenanceButtonName.text = "OK";
                }
            }
        }
    }

    void Update()
    {
        if(bNeedToTrue)
        {
            bNeedToTrue = false;
            NGUITools.SetActive(gameObject, true);
        }
    }

    public void SetTrue()
    {
        bNeedToTrue = true;
    }

    /// <summary>
    /// Yields one frame at a time until the summed Time.deltaTime is strictly greater than pTime
    /// seconds, then activates pObject.
    /// </summary>
    IEnumerator SetGameObjectEnableDelay(GameObject pObject, int pTime) 
    {
        float fTimeCalculate = 0;
        
        while (true)
        {
            fTimeCalculate += Time.deltaTime;

            if(fTimeCalculate > pTime)
            {
                break;
            }

            yield return 0;
        }
        
        NGUITools.SetActive(pObject, true);
        yield break;
    }

    public void OnButtonClose()
    {
        switch (pPopType)
        {
            // None: hides the popup, then runs the cancel callback if one is set.
            case GameMaintenanceType.None:
                NGUITools.SetActive(gameObject, false);
                if (pCallbackCancel != null)
                {
                    pCallbackCancel();
                }
            	break;
            // Maintenance and Update open the forum link and keep the popup on screen.
            case GameMaintenanceType.Maintenance:
                Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
                break;
            case GameMaintenanceType.AskingQuit:
                // Cancelling the quit prompt falls back to the reconnect view, and the popup stays
                // visible.
                pPopType = GameMaintenanceType.None;
                UpdateUI(string.Empty, string.Empty);
                return;
            case GameMaintenanceType.Update:
                Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());
                break;
            case GameMaintenanceType.Bulletin:
                // Bulletin and UpdatePop hide the popup and broadcast MSG_SOP_GAMEDATA_ISREADY.
                NGUITools.SetActive(gameObject, false);
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_SOP_GAMEDATA_ISREADY");
                break;
            case GameMaintenanceType.UpdatePop:
                NGUITools.SetActive(gameObject, false);
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_SOP_GAMEDATA_ISREADY");
                break;
            default:
                break;
        }
    }

    public void OnButtonOK()
    {
        switch (pPopType)
        {
            case GameMaintenanceType.None:
                NGUITools.SetActive(gameObject, false);
                if (pCallbackOK != null)
                {
                    pCallbackOK();
                }
            	break;
            case GameMaintenanceType.Maintenance:
                NGUITools.SetActive(gameObject, false);
                // Deactivating this GameObject stops coroutines started on it. The delayed re-show
                // therefore runs on MonoBehaviourUtility and brings the popup back after about one
                // second.
                MonoBehaviourUtility.Instance.StartCoroutine(SetGameObjectEnableDelay(gameObject, 1));
                break;
            case GameMaintenanceType.AskingQuit:
                UnityEngine.Application.Quit();
                // Quit is followed by killing the current process.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                break;
            case GameMaintenanceType.Update:
                // Update and UpdatePop both pass the URL stored by InitMaintenanceData.
                SopMessageNotification.Instance.OpenGooglePlayStoreApp(pUpdateUrl);
                break;
            case GameMaintenanceType.Bulletin:
                NGUITools.SetActive(gameObject, false);
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_SOP_GAMEDATA_ISREADY");
                break;
            case GameMaintenanceType.UpdatePop:
                SopMessageNotification.Instance.OpenGooglePlayStoreApp(pUpdateUrl);
                break;
            default:
                break;
        }
    }
}
