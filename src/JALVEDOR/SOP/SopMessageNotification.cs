/*
 * Bridges game code to the static PushNotification calls and relays their string results back
 * through C# delegates. The Instance getter lazily builds a GameObject named PushNotification,
 * attaches this component and calls InitEmpty; InitObject instead builds it under a given parent
 * and skips InitEmpty. Outgoing requests such as account login, rating or shortcuts go straight to
 * PushNotification. The public string handlers invoke the matching Action field when one is
 * assigned, then log. A rating result other than the string false posts the five-star reward
 * message to the NotificationCenter.
 */
using System;
using UnityEngine;
using JALVEDOR.NC;

namespace JALVEDOR.SOP
{
    public class SopMessageNotification : MonoBehaviour
    {
        #region Instance
        private static SopMessageNotification instance;
        /// <summary>
        /// Checks only the static field, so a component created earlier through InitObject is
        /// reused here and InitEmpty is not called for it.
        /// </summary>
        public static SopMessageNotification Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("PushNotification");
                    instance = go.AddComponent<SopMessageNotification>();
                    instance.InitEmpty();
                }
                return instance;
            }

        }
        #endregion

        #region BeginGooglePlayEvent

        //重绑定
       public void GoogleAcountBindingLogin(string pAcount)
       {
            PushNotification.GoogleAcountBindingLogin(pAcount);
       }

        //无码通行
        public void GoogleAcountLogin(string pAcount)
        {
            PushNotification.GoogleAcountLogin(pAcount);
        }

        /// <summary>
        /// Each handler below invokes its Action only when a subscriber is set, so an unassigned
        /// callback just logs; the string is passed through unchanged.
        /// </summary>
        public void GooglePlayLoginSucceeded(string pString)
        {
            if(GoogleAcountLoginSucceeded != null)
            {
                GoogleAcountLoginSucceeded(pString);
            }
            SopDebugLog.Log("GooglePlayLoginSucceeded" + pString);
        }
        /// <summary>
        /// Public delegate fields: subscribers add with +=, and any code can also overwrite or
        /// invoke them directly.
        /// </summary>
        public Action<string> GoogleAcountLoginSucceeded;

        public void GooglePlayBindingLoginSucceeded(string pString)
        {
            if (GoogleAcountBindingLoginSucceeded != null)
            {
                GoogleAcountBindingLoginSucceeded(pString);
            }
            SopDebugLog.Log("GoogleAcountBindingLoginSucceeded" + pString);
        }
        public Action<string> GoogleAcountBindingLoginSucceeded;

        public void GooglePlayBindingLoginFailed(string pString)
        {
            if (GoogleAcountBindingLoginFailed != null)
            {
                GoogleAcountBindingLoginFailed(pString);
            }
            SopDebugLog.Log("GoogleAcountBindingLoginFailed" + pString);
        }
        public Action<string> GoogleAcountBindingLoginFailed;
        public void GooglePlayLoginFailed(string pString)
        {
            if (GoogleAcountLoginFailed != null)
            {
                GoogleAcountLoginFailed(pString);
            }
            SopDebugLog.Log("GooglePlayLoginFailed" + pString);
        }
        public Action<string> GoogleAcountLoginFailed;
        public void RateGooglePlayApplicationSucceeded(string pString)
        {
            SopDebugLog.Log("RateGooglePlayApplicationSucceeded" + pString);
            // Only the exact lowercase string false stops the reward; any other value sends the
            // notification.
            if (pString == "false")
            {
                return;
            }
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_RESPONSE_REWARD_FIVE_STAR");
        }

#endregion
#region EndGooglePlayEvent
        public void ShowGoogleAcount()
        {
            PushNotification.ShowGoogleAcount();
        }
        #endregion

        #region UnityFuction
        /// <summary>
        /// Does nothing if an instance already exists. The new object is parented to pGameObject,
        /// so it is destroyed along with that object, and InitEmpty must be called separately.
        /// </summary>
        public static void InitObject(GameObject pGameObject)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("PushNotification");
                go.transform.parent = pGameObject.transform;
                instance = go.AddComponent<SopMessageNotification>();
            }
        }

        public void InitEmpty()
        {
            PushNotification.InitEmpty();
        }
        void Update()
        {

        }

        void OnDestroy()
        {
           
        }
        #endregion
        #region PublicFuction

        public string[] GetGoogleEmailList()
        {
            return PushNotification.GetGoogleEmailAcount();
        }

        public string GetID()
        {
            // The first read is overwritten at once; the SystemInfo identifier is used only when
            // PushNotification.GetID returns null or empty.
            string deviceId = SystemInfo.deviceUniqueIdentifier;
            deviceId = PushNotification.GetID();
            if(string.IsNullOrEmpty(deviceId))
            {
                deviceId = SystemInfo.deviceUniqueIdentifier;
            }
            SopDebugLog.Log("output deviceid:" + deviceId);
            return deviceId;
        }
        public void RateApplication()
        {
            PushNotification.RateGooglePlayApplication();
        }
        public void OpenGooglePlayStoreApp(string pString)
        {
            PushNotification.OpenGooglePlayStoreApp(pString);
        }

        public void addShortcut(string pName, bool pForceUpdate)
        {
            PushNotification.addShortcut(pName, pForceUpdate);
        }
        public void OpenNotification(string pJalvedorId, string pGameId, string pGameName, string pAccessKey)
        {
            // The SDK is initialized with the given ids and key before notifications are opened,
            // and this happens on every call.
            PushNotification.InitJalvedorSDK(pJalvedorId, pGameId, pGameName, pAccessKey, false);
            PushNotification.OpenNotification();
        }
        public void CloseNotification()
        {
            PushNotification.CloseNotification();
        }
        #endregion EndPublicFunction
    }
}
