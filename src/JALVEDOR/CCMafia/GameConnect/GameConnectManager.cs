/*
 * Runs a lazily created singleton that owns the reconnect and maintenance popup and the screen
 * sleep policy. Instance creates a GameObject, adds this component and registers four
 * NotificationCenter listeners, which OnDestroy removes. The popup registers itself through
 * MSG_GAMECONNECT_POP. A disconnect only sets a flag, and Update shows the reconnect popup when
 * one is available and hidden. OK raises MSG_REQUEST_RELOAD_GAME, whose handler clears the stored
 * GameSceneContext and restarts the network connection.
 */
using JALVEDOR.CCMafia.Context;
using UnityEngine;
using System;
using System.Net;
using System.Collections.Generic;
using JALVEDOR.SOP;
using System.Collections;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.Network;

namespace JALVEDOR.CCMafia.GameConnect
{
    public class GameConnectManager : MonoBehaviour
    {
        /// <summary>
        /// Scene loaded additively by LoadGameConnectPop.
        /// </summary>
        private static string gameConnectPopupName = "GameConnectPop";

        public GameConnectPop gameConnectPopup
        {
            get;
            private set;
        }

        private static GameConnectManager instance;
        /// <summary>
        /// Listeners are registered only by Init, which runs here on the first access.
        /// </summary>
        public static GameConnectManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject gameObject = new GameObject("_GameConnectManager");
                    instance = gameObject.AddComponent<GameConnectManager>();
                    instance.Init();
                }

                return instance;
            }
        }

        /// <summary>
        /// The DNS lookup blocks the caller until it resolves or fails, and any exception counts as
        /// no connection.
        /// </summary>
        public static bool IsInternetConnected()
        {
            try
            {
                // This line gets the host entry of a website (google.com)
                Dns.GetHostEntry("www.google.com");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Seconds without touches before the system sleep setting is restored.
        /// </summary>
        private int ScreenTimeOut;
        private int ScreenTimeOutLength = 180;
        private float ScreenTimerCaculate = 0f;
        private float ScreenTimeOutCaculate = 0f;

        void Awake()
        {
            // SleepTimeout.SystemSetting is -2 in Unity, so ScreenTimeOut is 180 - (-2) = 182 and
            // this branch does not run.
            ScreenTimeOut = ScreenTimeOutLength - (int)SleepTimeout.SystemSetting;
            if (ScreenTimeOut <= 0)
            {
                Screen.sleepTimeout = (int)SleepTimeout.SystemSetting;
            }
        }

        public void InitEmpty()
        {
        }

        private void Init()
        {
            NotificationCenter.Instance.AddListener<GameConnectPop>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAMECONNECT_POP", OnGameConnectPop);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnReloadGame);
            NotificationCenter.Instance.AddListener<GameMaintenanceType, string, string>("JALVEDOR.NC.Manager.Sop.MSG_SOP_GAMEDATA_ISMAINTENANCE", OnGameIsMaintenanceNow);
        }

        /// <summary>
        /// Frame time builds up in ScreenTimerCaculate and is folded into the idle total about once
        /// a second. A touch at that check resets idle time and forces NeverSleep. With no touches,
        /// once idle time passes 182 s, the system setting comes back.
        /// </summary>
        void OnCheckScreenTimeOut()
        {
            if (ScreenTimeOut <= 0)
            {
                return;
            }
            if (ScreenTimerCaculate >= 1f)
            {
                ScreenTimeOutCaculate += ScreenTimerCaculate;
                ScreenTimerCaculate = 0f;
                if (Input.touchCount > 0)
                {
                    ScreenTimeOutCaculate = 0;
                    if (Screen.sleepTimeout != (int)SleepTimeout.NeverSleep)
                    {
                        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
                    }
                }
                if (ScreenTimeOutCaculate > ScreenTimeOut)
                {
                    ScreenTimeOutCaculate = 0f;
                    if (Screen.sleepTimeout != (int)SleepTimeout.SystemSetting)
                    {
                        Screen.sleepTimeout = (int)SleepTimeout.SystemSetting;
                    }
                }  
            }
            ScreenTimerCaculate += Time.deltaTime;
        }

        void OnGameIsMaintenanceNow(GameMaintenanceType pType, string strContext, string strUrl)
        {
            // With a popup, the maintenance data is shown. Without one, data-ready is broadcast at
            // once.
            if (gameConnectPopup != null)
            {
                gameConnectPopup.InitMaintenanceData(pType, strContext, strUrl);
                // This rewrites only the connect panel's labels; the maintenance panel's text
                // stays as set above.
                gameConnectPopup.SetUIToReconnect();
            }
            else
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_SOP_GAMEDATA_ISREADY");
            }
        }

        /// <summary>
        /// Loads the popup scene additively, waits until it is done, then calls pCallback. The
        /// popup's Awake in that scene registers it here.
        /// </summary>
        public static IEnumerator LoadGameConnectPop(Action pCallback)
        {
            AsyncOperation progress = Application.LoadLevelAdditiveAsync(gameConnectPopupName);
            while (!progress.isDone)
            {
                yield return null;
            }
            pCallback();
        }

        void Update()
        {
            OnCheckScreenTimeOut();
            if (Input.GetKeyDown(KeyCode.Escape) && gameConnectPopup != null)
            {
                // Escape on a visible popup switches it to the quit prompt, which is ignored in
                // Update or Maintenance mode. Otherwise the key is broadcast.
                if (gameConnectPopup.gameObject.activeSelf == true)
                {
                    gameConnectPopup.InitGameExit();
                    return;
                }
                else
                {
                    SopDebugLog.Log("notify:escape button");
                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE");
                }
            }
            // A disconnect flagged before the popup exists is kept until it registers. If the
            // popup is already visible, the flag is cleared and nothing changes.
            if (bUpdate && gameConnectPopup != null)
            {
                bUpdate = false;
                if (gameConnectPopup.gameObject.activeSelf == false)
                {
                    gameConnectPopup.InitGameConnect();
                    gameConnectPopup.SetUIToReconnect();
                }
            }
        }

        void OnDestroy()
        {
            NotificationCenter.Instance.RemoveListener<GameConnectPop>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAMECONNECT_POP", OnGameConnectPop);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnReloadGame);
            NotificationCenter.Instance.RemoveListener<GameMaintenanceType, string, string>("JALVEDOR.NC.Manager.Sop.MSG_SOP_GAMEDATA_ISMAINTENANCE", OnGameIsMaintenanceNow);
        }

        private GameSceneContext pGameSceneContext = null;
        public void Create(GameSceneContext gameSceneContext)
        {
            pGameSceneContext = gameSceneContext;
        }

        /// <summary>
        /// SetTrue schedules activation for the next frame, and InitGameConnect also activates now.
        /// The given callbacks replace the manager's own until InitData or a new registration
        /// restores them.
        /// </summary>
        public void DisconnectionNotice(System.Action pOK, System.Action pCancel)
        {
            gameConnectPopup.SetTrue();
            gameConnectPopup.pCallbackOK = pOK;
            gameConnectPopup.pCallbackCancel = pCancel;
            gameConnectPopup.InitGameConnect();
        }

        private void OnGameConnectPop(GameConnectPop gameConnectPop)
        {
            gameConnectPopup = gameConnectPop;
            gameConnectPopup.pCallbackOK = new System.Action(OnButtonOKGetClick);
            gameConnectPopup.pCallbackCancel = new System.Action(OnButtonCancelGetClick);
        }

        void OnButtonOKGetClick()
        {
            OnCallbackForGameReConnect();
        }
        /// <summary>
        /// The None-mode close hid the popup before calling this, so it is shown again after the
        /// forum link opens.
        /// </summary>
        void OnButtonCancelGetClick()
        {
            Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());

            NGUITools.SetActive(gameConnectPopup.gameObject, true);
        }

        void OnReloadGame()
        {
            // Reload does nothing until Create has supplied a context. It then hides the popup,
            // clears the context and restarts the connection.
            if(pGameSceneContext == null)
            {
                return;
            }
            if (gameConnectPopup.gameObject.activeSelf)
            {
                NGUITools.SetActive(gameConnectPopup.gameObject, false); 
            }
            pGameSceneContext.ClearContext();
            NetworkManager.Instance.InitConnection();
        }

        /// <summary>
        /// Written by OnGameDisconnect, read and cleared in Update.
        /// </summary>
        private bool bUpdate = false;
        void OnGameDisconnect()
        {
            bUpdate = true;
        }

        /// <summary>
        /// Restores the manager's default callbacks, for instance after DisconnectionNotice swapped
        /// them.
        /// </summary>
        public void InitData()
        {
            gameConnectPopup.pCallbackOK = new System.Action(OnButtonOKGetClick);
            gameConnectPopup.pCallbackCancel = new System.Action(OnButtonCancelGetClick);
        }

        private void OnCallbackForGameReConnect()
        {
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME");
        }
    }
}
