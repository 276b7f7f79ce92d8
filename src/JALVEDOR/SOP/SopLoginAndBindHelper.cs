/*
 * Manages the player's account session with the Sop server. On startup it either logs in
 * anonymously with a device identifier or revalidates a saved access key. It also offers guest
 * login, Google Play login and binding of a guest account to a third-party account. Requests go
 * out either through a SopJsonObject with a direct callback, or through SopLoadJsonHelper, where a
 * NotificationCenter listener is added before the load and removed by the response handler.
 * Handlers decode the same JSON shape (errCode, then result["0"]) and persist iggid, access key
 * and login type through SaveLocalString, ending in either the startup-ready or the reload
 * notification.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.GameConnect;
using JALVEDOR.NC;

namespace JALVEDOR.SOP
{
	/// <summary>
	/// Single component on the "_SopManager" GameObject; its fields hold both the current session
	/// and the last third-party account reported by the platform helpers.
	/// </summary>
	public class SopLoginAndBindHelper : MonoBehaviour
	{
		/// <summary>
		/// Becomes true only in NotifyJalvedorIdIsReadyNow or NotifyJalvedorIdForReloadingGame;
		/// InitData resets it to false, so SopLoginIsReady stays false while a startup request is
		/// pending or after it fell into the reconnect popup.
		/// </summary>
		bool sopLoginIsReady;

		// Singleton
		static SopLoginAndBindHelper instance;

		/// <summary>
		/// Device identifier from GetCellphoneIdentifierID, written by InitLocalData and also
		/// persisted as "OSIdentifier"; requests read the persisted copy into m_guest instead of
		/// this field.
		/// </summary>
		string m_OSIdentifier; 
		/// <summary>
		/// Set in InitData; it is sent in the login and bind URLs and is also part of each hashed
		/// string.
		/// </summary>
		string m_key;
		string m_device_type;
		string m_game_id;
		/// <summary>
		/// Set in InitData and passed as a string to every login URL builder.
		/// </summary>
		int m_keep_time;
		/// <summary>
		/// PlayerPrefs key whose value "1" records a successful ADX collect request; any other
		/// value, or no value, makes the next ready notification request again.
		/// </summary>
		private const string AdxSavingId="AdxCollectId";

		/// <summary>
		/// MD5Key is the plain concatenation built for a request and m_data its MD5Encode hex
		/// digest; the next request overwrites both, so they only describe the most recent one.
		/// </summary>
		string MD5Key;
		/// <summary>
		/// Guest value of the last login request; it is also the third argument of the
		/// MSG_IGGID_READY and MSG_IGGID_RELOAD_GAME notifications.
		/// </summary>
		string m_guest;
		string m_data;
		//bind
		string signed_key;
		/// <summary>
		/// Bind request parts: signed_key is the saved ACCESSKEY, b_key the third-party id and
		/// s_type the platform type; they only carry values into the URL builders.
		/// </summary>
		string b_key;
		string s_type;
		
		/// <summary>
		/// Concatenated into the hashed strings: the login constant for guest and platform login,
		/// the bind constant for OnBindThirdPartAccountRequest.
		/// </summary>
		private const string public_key_login = "YOUR_LOGIN_PUBLIC_KEY";
		private const string public_key_bind = "YOUR_BIND_PUBLIC_KEY";

		/// <summary>
		/// Third-party state filled by ResponseGameCenterHelper and ResponseGooglePlayHelper;
		/// pThirdPartDataIsReady tells whether either has reported yet.
		/// </summary>
		bool pThirdPartDataIsReady = false;
		string pThirdPartAccountId = string.Empty;
		/// <summary>
		/// pThirdPartAccountJalvedorId and pThirdPartAccountAccessKey receive the iggid and access
		/// key returned by a successful bind; they are kept apart from the session pair below.
		/// </summary>
		string pThirdPartAccountJalvedorId = string.Empty;
		string pThirdPartAccountAccessKey = string.Empty;
		
		string pThirdPartAccountName = string.Empty;
		bool pThirdPartAccountIsSignedIn = false;
		bool pThirdPartAccountBinded = false;
		/// <summary>
		/// Set when a login had to wait for the platform report; ResponseGameCenterHelper consumes
		/// it and finishes that login.
		/// </summary>
		bool pNeedToLoginFromThirdPartNow = false;
		/// <summary>
		/// Server "hasbind" flag kept as a string; IsBinded treats only "1" as bound. It is
		/// persisted under "Bind" and reloaded on normal entry.
		/// </summary>
		string pBinded;

		
		/// <summary>
		/// Session iggid and access key; written by the login handlers, or by
		/// OnHandleNomalEnterGame from PlayerPrefs, and pushed into SopGameProperty by both notify
		/// methods.
		/// </summary>
		string pJalvedorIdLogined;
		string pAccessKeyLogined;

		/// <summary>
		/// Login type saved as "LoginType"; the code writes "0" on reset and "1", "2" or "4" after
		/// logins, but only the anonymous startup path stores it through this field.
		/// </summary>
		string pTypeLogined;
		
		/// <summary>
		/// Public and true by default; ThirdPartAccountLogin sets it to true and the bind check
		/// with login clears it before starting a platform login.
		/// </summary>
		public bool pOnlyLoginByThirdpartAccount = true;
		/// <summary>
		/// Carries the pNeedLogingIn argument across the asynchronous bind check; the response
		/// clears it once it has acted on it.
		/// </summary>
		bool pCheckThirdPartAccountNeedLogingIn = false;

		/// <summary>
		/// Holds the SopJsonObject of the latest direct request; each request replaces it, and the
		/// ADX callback sets it to null.
		/// </summary>
		public SopJsonObject pSopJsonObject;

		public void InitEmpty()
		{
		}
		
		/// <summary>
		/// Copies the account list from SopMessageNotification into a new List, so callers can
		/// change the list without touching the source array.
		/// </summary>
		public List<string> GetGoogleAcountEmailNameList()
		{
			List<string> list = new List<string>();
			string[] addressesList = SopMessageNotification.Instance.GetGoogleEmailList();
			for(int i = 0; i <addressesList.Length; i++)
			{
				list.Add( addressesList[i] );
			}
			return list;
		}
		
		/// <summary>
		/// True only when pBinded is exactly "1"; an empty, null or "0" value, as right after
		/// InitData, counts as not bound.
		/// </summary>
		public bool IsBinded
		{
			get
			{
                return pBinded == "1" ? true : false;
			}
		}
		
		public bool SopLoginIsReady
		{
			get
			{
				return sopLoginIsReady;
			}
		}

		/// <summary>
		/// Starts a platform account login for the chosen name; the result comes back through the
		/// GoogleAcountLoginSucceeded or GoogleAcountLoginFailed events subscribed in InitData.
		/// </summary>
		public void LoginWithName( string pName )
		{
			SopMessageNotification.Instance.GoogleAcountLogin(pName);
		}

		/// <summary>
		/// Binding-login success event: the returned id becomes b_key of the name-based bind
		/// request.
		/// </summary>
		void GoogleAccountBindingLoginSuccessful(string pId)
		{
			DebugLog("you will bind googleaccount:!" + pId);
			OnBindThirdPartAccountRequestWithName(pId);
		}

		
		/// <summary>
		/// Shows the text passed by the event as an on-screen message with the failure state.
		/// </summary>
		void GoogleAccountBindingLoginFailed(string pId)
		{
			OverScreenText.Push(pId, false, false);
			DebugLog("googleaccount binding login failed!!!!");
		}
		
		/// <summary>
		/// Login success event: continues with the server login for that account, which ends in a
		/// game reload.
		/// </summary>
		void GoogleAcountLoginSuccessful(string pAcount)
		{
			DebugLog("GoogleAcountLoginSuccessful");
			OnlyGooglePlayAccountLoginRequest(pAcount);
		}
		
		/// <summary>
		/// Shows a prompt built from texts 9, 1891 and 2 whose button runs UpdateGooglePlay; the
		/// login itself is not retried here.
		/// </summary>
		public void GoogleAcountLoginFailed(string pAcount)
		{
			DebugLog("GoogleAcountLoginFailed");

			PromptPopup.OpenWindow(TextHelper.GetText(9), 
			                       TextHelper.GetText(1891), 
			                       TextHelper.GetText(2), new PromptPopup.ClickCallback(UpdateGooglePlay));
        }

		/// <summary>
		/// Opens the store page of the Play services package in an external application.
		/// </summary>
		void UpdateGooglePlay()
		{
			var url = "https://play.google.com/store/apps/details?id=com.google.android.gms&hl=en"; // App的網址
			Application.OpenURL(url); // 呼叫外部程式開啟URL
		}

		#region init
		/**
		 * <summary>
		 * Instance is the only way to access to SopLoginAndBindHelper.
		 * </summary>
		 */
		public static SopLoginAndBindHelper Instance
		{
			// Lazily builds the component on a new "_SopManager" object. The helpers and InitData
			// run only if SopManager.IsEnable is true at the first access; otherwise the instance
			// keeps no event subscriptions and starts no login, and a later access does not retry,
			// because instance is no longer null.
			get
			{
				if (instance == null)
				{
					// Instantiate instance
					GameObject managerObject = new GameObject("_SopManager");
					instance = managerObject.AddComponent<SopLoginAndBindHelper>();

					if (SopManager.IsEnable)
					{
						SopLoadJsonHelper.InitObject (managerObject);
					    SopMessageNotification.InitObject(managerObject);
						instance.InitData();
					}
				}
				return instance;
			}
		}
       
        /// <summary>
        /// Removes the four handlers added in InitData, so SopMessageNotification no longer calls
        /// into a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            SopMessageNotification.Instance.GoogleAcountLoginSucceeded -= GoogleAcountLoginSuccessful;
            SopMessageNotification.Instance.GoogleAcountLoginFailed -= GoogleAcountLoginFailed;
            SopMessageNotification.Instance.GoogleAcountBindingLoginSucceeded -= GoogleAccountBindingLoginSuccessful;
            SopMessageNotification.Instance.GoogleAcountBindingLoginFailed -= GoogleAccountBindingLoginFailed;

        }

		/// <summary>
		/// Subscribes the platform account events, starts the carnival manager, resets all session
		/// and third-party state, then sets the request values and starts the login. SopLogin must
		/// come last, because its requests read m_key, m_device_type, m_game_id and m_keep_time.
		/// </summary>
		void InitData()
		{
			sopLoginIsReady = false;
            SopMessageNotification.Instance.GoogleAcountLoginSucceeded += GoogleAcountLoginSuccessful;
            SopMessageNotification.Instance.GoogleAcountLoginFailed += GoogleAcountLoginFailed;
            SopMessageNotification.Instance.GoogleAcountBindingLoginSucceeded += GoogleAccountBindingLoginSuccessful;
            SopMessageNotification.Instance.GoogleAcountBindingLoginFailed += GoogleAccountBindingLoginFailed;

            SopEventCarnivalManager carnivalManager = new SopEventCarnivalManager();
			carnivalManager.InitData (this);

			pBinded = string.Empty;
			
			pThirdPartDataIsReady = false;
			pThirdPartAccountId = string.Empty;
			pThirdPartAccountName= string.Empty;
			pThirdPartAccountIsSignedIn = false;
			pThirdPartAccountBinded = false;
			pNeedToLoginFromThirdPartNow = false;
			pJalvedorIdLogined= string.Empty;
			pAccessKeyLogined= string.Empty;

			pCheckThirdPartAccountNeedLogingIn = false;
			
			
			
			m_key = "1236667";
			// Device type and game id come from SopGameProperty and go into every login URL;
			// m_game_id is also part of the platform login hash.
			m_device_type = SopGameProperty.PlayerDeviceType;
			m_game_id = SopGameProperty.GameId;
			m_keep_time = 2592000;

			
			SopLogin();
		}

		void InitAppPromotion()
		{
			SopAppPromotionManager appPromotionManager = new SopAppPromotionManager();
			appPromotionManager.InitData ( this );
		}
		#endregion
		
		#region bindAccount

		/// <summary>
		/// Bind step one: asks the platform for an account by name; on success
		/// GoogleAccountBindingLoginSuccessful sends the bind request.
		/// </summary>
		public void BindThirdPartAccountWithName( string pName )
		{
			SopMessageNotification.Instance.GoogleAcountBindingLogin(pName);
		}

		/// <summary>
		/// Builds the name-based bind URL from the saved ACCESSKEY, the account id and the fixed
		/// type "googleplus". Unlike OnBindThirdPartAccountRequest it sends no hash, and the reply
		/// comes back by direct callback.
		/// </summary>
		void OnBindThirdPartAccountRequestWithName( string pName )
		{
			signed_key = GetLoaclSaveString("ACCESSKEY");
			b_key = pName;
			s_type = "googleplus";
			
			string fullurl = SopUrlHelper.getInstance().getGuestBindToJalvedorByThirdKey(signed_key, b_key , s_type );
			DebugLog(fullurl);
			pSopJsonObject = new SopJsonObject();
			pSopJsonObject.InitData(fullurl,OnBindThirdPartAccountResponseWithName,this);
		}

		/// <summary>
		/// Success needs errCode 0 and result["0"]["return"] equal to "1"; it then stores the
		/// returned iggid and access key and persists Bind = "1". Errors 10023 and 10024 choose
		/// text 34140, any other failure 34102. MSG_ACCOUNT_BIND_RESULT is sent with the outcome
		/// either way, and the chosen text is shown with that state. A null reply returns before
		/// any notification or message.
		/// </summary>
		void OnBindThirdPartAccountResponseWithName( string pResponseMessage )
		{
			string JSONString = pResponseMessage;
			DebugLog("binding user response: JSONString is:" + JSONString);
			if(JSONString == null)
			{
				DebugLog("get nothing from sop server about binding user:"  );
				return ;
			}
			
			Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode( JSONString ) ;
			double errorCode = (double)toplevel["errCode"];
			
			bool bIsBoundSuccessfully = false;
			string errorString = string.Empty;
			if (errorCode == 0)
			{
				Hashtable outerDict = (Hashtable)toplevel["result"];
				Hashtable innerDict=(Hashtable)outerDict["0"];
				string pString = (string)innerDict["return"];
				if (pString.Equals("1"))
				{
					bIsBoundSuccessfully=true;
					pThirdPartAccountJalvedorId = (string)innerDict["iggid"]; 
					pThirdPartAccountAccessKey = (string)innerDict["access_key"]; 


					// Marks the session as bound both in memory and in PlayerPrefs, so IsBinded is
					// true now and after the next normal entry.
					pBinded = "1";//true
					SaveLocalString("Bind", pBinded);

					errorString = TextHelper.GetText(34101);
									
				}
				else
				{
					DebugLog("bind user error :" + pString);
					errorString = TextHelper.GetText(34102);
				}
			}
			else
			{
				string errStr = (string)toplevel["errStr"];
				errorString = TextHelper.GetText(34102);
				// Example: errCode 10024 decodes as the double 10024.0, matches here and shows
				// text 34140 instead of the generic 34102.
				if(errorCode == 10023 ||errorCode == 10024)
				{
					errorString = TextHelper.GetText(34140);
				}
				else 
				{
                    errStr = (string)toplevel["errStr"];
					DebugLog("SOPLoginAndBindHelper.HandleBindJalvedorId(): errStr :" + errStr);
				}
			}
			
			if(!bIsBoundSuccessfully)
			{
				NotificationCenter.Instance.Notify<bool>("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", bIsBoundSuccessfully);
			}
			else
			{	
				errorString = TextHelper.GetText(34101);

				NotificationCenter.Instance.Notify<bool>("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", bIsBoundSuccessfully);
				
				
				pThirdPartAccountBinded = true;
			}

			bool pState = bIsBoundSuccessfully;
			OverScreenText.Push(errorString, false , pState);
		}
		public void BindThirdPartAccount()
		{
			OnBindThirdPartAccountRequest();
		}
		/// <summary>
		/// Key-based bind: hashes ACCESSKEY + third-party id + public_key_bind + m_key + platform
		/// type, in that order, and sends both the parts and the hash. The listener must be added
		/// before AddUrlAndLoad so that the load's message reaches OnBindThirdPartAccountResponse.
		/// </summary>
		void OnBindThirdPartAccountRequest()
		{
			signed_key = GetLoaclSaveString("ACCESSKEY");
			b_key = pThirdPartAccountId;	
			s_type = SopUrlHelper.getInstance().getPlatformType();
			MD5Key = signed_key + b_key + public_key_bind + m_key + s_type;
			m_data = MD5Encode(MD5Key);
          
			string fullurl = SopUrlHelper.getInstance().getBindToJalvedorByKey(signed_key, b_key , s_type , m_key, m_data );
			DebugLog("BindJalvedorId()>URL: " + fullurl);

            NotificationCenter.Instance.AddListener<string>("JALVEDOR.NC.Manager.Sop.MSG_BINDTO_IGGID_BYKEY", OnBindThirdPartAccountResponse);
			SopLoadJsonHelper.getInstance().AddUrlAndLoad(fullurl, "JALVEDOR.NC.Manager.Sop.MSG_BINDTO_IGGID_BYKEY");

		}

		/// <summary>
		/// Removes its listener first, so each request is answered once. Success needs errCode 0
		/// and return "1". Errors 100015 and 100016 mean the account already has a binding:
		/// pThirdPartAccountBinded becomes true, yet MSG_ACCOUNT_BIND_RESULT still carries false. A
		/// null reply returns without notifying.
		/// </summary>
		void OnBindThirdPartAccountResponse(string pResponseMessage)
		{
			string JSONString = pResponseMessage;

			DebugLog("binding user response: JSONString is:" + JSONString);
            NotificationCenter.Instance.RemoveListener<string>("JALVEDOR.NC.Manager.Sop.MSG_BINDTO_IGGID_BYKEY", OnBindThirdPartAccountResponse);

		
			
			if(JSONString == null)
			{
				DebugLog("get nothing from sop server about binding user:"  );
				return ;
			}

            Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode(JSONString);
			
			double errorCode = (double)toplevel["errCode"];
			
			bool bIsBoundSuccessfully = false;
			bool bisBindingForDupcalte = false;
			if (errorCode == 0)
			{
				Hashtable outerDict = (Hashtable)toplevel["result"];
				Hashtable innerDict=(Hashtable)outerDict["0"];
				string pString = (string)innerDict["return"];
				if (pString.Equals("1"))
				{
					bIsBoundSuccessfully=true;
					pThirdPartAccountJalvedorId = (string)innerDict["iggid"]; 
					pThirdPartAccountAccessKey = (string)innerDict["access_key"]; 
				}
				else
				{
					DebugLog("bind user error :" + pString);
				}
			}
			else
			{
				string errStr = (string)toplevel["errStr"];
				if(errorCode == 100016 || errorCode== 100015) 
				{

					bisBindingForDupcalte = true;
				}
				else 
				{
                    errStr = (string)toplevel["errStr"];
                    DebugLog("SOPLoginAndBindHelper.HandleBindJalvedorId(): errStr :" + errStr);
				}
			}
			
			if(!bIsBoundSuccessfully)
			{
				
				if(bisBindingForDupcalte)
				{
					DebugLog("this account was binded with iggid.so don't do that again :");
					pThirdPartAccountBinded = true;
				}
				
				NotificationCenter.Instance.Notify<bool>("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", bIsBoundSuccessfully);
			}
			else
			{	
				NotificationCenter.Instance.Notify<bool>("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", bIsBoundSuccessfully);
				
				pThirdPartAccountBinded = true;
			}
		}

		#endregion
		
		#region  manual operation
		
		/// <summary>
		/// Manual guest login; it resets the device identifier and login type before asking for a
		/// new anonymous session.
		/// </summary>
		public void GuestLogin()
		{
			OnlyGuestLogin();
		}
		
		/// <summary>
		/// Logs in with the last reported third-party id, or else the saved GooglePlayID, and only
		/// logs and returns when neither exists. Example: with pThirdPartAccountId still empty, as
		/// after InitData on a first entry, the saved GooglePlayID is used.
		/// </summary>
		public void ThirdPartAccountLogin()
		{
			pOnlyLoginByThirdpartAccount = true;
			string strAccount = pThirdPartAccountId;
			if(strAccount == string.Empty)
			{
				//first ,try last 
				strAccount = GetLoaclSaveString("GooglePlayID");
				if(strAccount == string.Empty)
				{
					DebugLog("you can't login by thirdpart account because it did't find any third part id");
					return;
				}
			}
			DebugLog("it will be going to login by thirdpartid" + pThirdPartAccountName);
			OnlyGooglePlayAccountLoginRequest(strAccount);
		}
        #endregion

		#region ios

		void OnlyIosAccountLoginRequest(string pAccountID)
		{
			
			m_guest = GetLoaclSaveString("OSIdentifier");
			MD5Key = pAccountID + m_guest + public_key_login + m_key  + m_game_id;
			m_data = MD5Encode(MD5Key);
			
			string fullurl = SopUrlHelper.getInstance().getGameCenterLoginUrl( pAccountID , m_guest, m_key, m_data, m_device_type, m_game_id,System.Convert.ToString(m_keep_time )  );
			DebugLog(fullurl);

            NotificationCenter.Instance.AddListener<string>("JALVEDOR.NC.Manager.Sop.MSG_GAMECENTER_LOGIN", OnlyIosAccountLoginResponse);
			SopLoadJsonHelper.getInstance().AddUrlAndLoad(fullurl, "JALVEDOR.NC.Manager.Sop.MSG_GAMECENTER_LOGIN");
		}
		
		
		void OnlyIosAccountLoginResponse(string pResponseMessage)
		{
            NotificationCenter.Instance.RemoveListener<string>("JALVEDOR.NC.Manager.Sop.MSG_GAMECENTER_LOGIN", OnlyIosAccountLoginResponse);
			
			string JSONString = pResponseMessage;
			DebugLog("get json:"+pResponseMessage);	
			bool success = false;
			if(JSONString == null)
			{
				DebugLog("googleplay user login fail in sop server!!!! maybe this account is not binded with any iggid:" + JSONString);
			}
			else
			{
				Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode( JSONString ) ;
				
				double errorCode = (double)toplevel["errCode"];
				if (errorCode == 0)
				{
					Hashtable outerDict = (Hashtable)toplevel["result"];
					Hashtable innerDict=(Hashtable)outerDict["0"];
					string pString = (string)innerDict["login"];
					if(pString.Equals("1"))
					{
						success = true;
						pJalvedorIdLogined = (string)innerDict["iggid"]; 
						pAccessKeyLogined = (string)innerDict["access_key"]; 
						
						SaveLocalString ("IGGID", pJalvedorIdLogined); 
						SaveLocalString ("ACCESSKEY", pAccessKeyLogined);
						
						
						SaveLocalString("LoginType", "1"); //platform
					}
					else
					{
						DebugLog("ios try to login sop server but failed :" + pString);
					}
					
				}
				else
				{
					string errStr = (string)toplevel["errStr"];
					DebugLog("ios try to login sop server but failed :" +string.Empty+ (int)errorCode + ": " +  errStr );				
				}
			}
			
			if(!success)
			{
				DebugLog("ios Login failed!!");
			}
			else
			{
				DebugLog("ios Login Success!! iggid[" + pThirdPartAccountJalvedorId + "]" );
				
				//if ios ,login success!
				if(pOnlyLoginByThirdpartAccount)
				{
					this.NotifyJalvedorIdForReloadingGame();
				}
				else
				{
					this.NotifyJalvedorIdIsReadyNow();
				}
			}
		}
		#endregion

		#region googleplay
		//this method will be not use any more
		void OnlyGoogleAccountLoginRequest(string pAccountID)
		{	
			m_guest = pAccountID;
			MD5Key = m_guest + public_key_login + m_key  + m_game_id;
			m_data = MD5Encode(MD5Key);
			
			string fullurl = SopUrlHelper.getInstance().getGooglePlayLoginUrl( pAccountID , m_guest, m_key, m_data, m_device_type, m_game_id,System.Convert.ToString(m_keep_time )  );
			DebugLog(fullurl);
			pSopJsonObject = new SopJsonObject();
			pSopJsonObject.InitData(fullurl,OnlyGoogleAccountLoginResponse,this);
		}
		
		
		void OnlyGoogleAccountLoginResponse(string pResponseMessage)
		{
			string JSONString = pResponseMessage;
			DebugLog("get json:"+pResponseMessage);	
			bool success = false;
			if(JSONString == null)
			{
				DebugLog("googleplay user login fail in sop server!!!! maybe this account is not binded with any iggid:" + JSONString);
			}
			else
			{
				Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode( JSONString ) ;
                if (toplevel != null && toplevel.Contains("errCode"))
                {
                    double errorCode = (double)toplevel["errCode"];
                    if (errorCode == 0)
                    {
                        Hashtable outerDict = (Hashtable)toplevel["result"];
                        Hashtable innerDict = (Hashtable)outerDict["0"];
                        string pString = (string)innerDict["login"];
                        if (pString.Equals("1"))
                        {
                            success = true;
                            pJalvedorIdLogined = (string)innerDict["iggid"];
                            pAccessKeyLogined = (string)innerDict["access_key"];

                            SaveLocalString("IGGID", pJalvedorIdLogined);
                            SaveLocalString("ACCESSKEY", pAccessKeyLogined);


                            SaveLocalString("LoginType", "2"); //platform
                        }
                        else
                        {
                            DebugLog("googlePlay try to login sop server but failed :" + pString);
                        }
                        
                    }
                    else
                    {
                        string errStr = (string)toplevel["errStr"];
                        DebugLog("googlePlay try to login sop server but failed :" + string.Empty + (int)errorCode + ": " + errStr);
                    }
                }
			}
			
			if(!success)
			{
				DebugLog("GooglePlay Login failed!!");
			}
			else
			{
				DebugLog("GooglePlay Login Success!! iggid[" + pThirdPartAccountJalvedorId + "]" );
				
				this.NotifyJalvedorIdForReloadingGame();
				
				
			}
		}

		
		/// <summary>
		/// Server login for a platform account. The hashed string is OSIdentifier +
		/// public_key_login + m_key + m_game_id; the account id goes only into the URL, not into
		/// the hash.
		/// </summary>
		void OnlyGooglePlayAccountLoginRequest(string pAccountID)
		{	
			
			m_guest = GetLoaclSaveString("OSIdentifier");
			MD5Key = m_guest + public_key_login + m_key  + m_game_id;
			m_data = MD5Encode(MD5Key);
			
			string fullurl = SopUrlHelper.getInstance().getGooglePlayLoginUrl( pAccountID , m_guest, m_key, m_data, m_device_type, m_game_id,System.Convert.ToString(m_keep_time )  );
			pSopJsonObject = new SopJsonObject();
			pSopJsonObject.InitData(fullurl,OnlyGooglePlayAccountLoginResponse,this);
		}

		
		/// <summary>
		/// On errCode 0 with login "1" it stores iggid, access key and hasbind, sets LoginType "2",
		/// shows text 34115 and takes the reload path. Any other outcome, including a null or
		/// undecodable reply, shows text 34109 with the failure state.
		/// </summary>
		void OnlyGooglePlayAccountLoginResponse(string pResponseMessage)
		{
		
			string JSONString = pResponseMessage;
			DebugLog("get json:"+pResponseMessage);	
			bool success = false;
			if(JSONString == null)
			{
			}
			else
			{
				Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode( JSONString ) ;
				if(toplevel != null && toplevel.Contains("errCode"))
				{
					double errorCode = (double)toplevel["errCode"];
					if (errorCode == 0)
					{
						Hashtable outerDict = (Hashtable)toplevel["result"];
						Hashtable innerDict=(Hashtable)outerDict["0"];
						string pString = (string)innerDict["login"];
						if(pString.Equals("1"))
						{
							success = true;
							pJalvedorIdLogined = (string)innerDict["iggid"]; 
							pAccessKeyLogined = (string)innerDict["access_key"]; 
							pBinded = (string)innerDict["hasbind"];
							SaveLocalString("Bind", pBinded);
							SaveLocalString ("IGGID", pJalvedorIdLogined); 
							SaveLocalString ("ACCESSKEY",pAccessKeyLogined );	
							
							
							SaveLocalString("LoginType", "2");//platform
						}
						else
						{
							DebugLog("googlePlay try to login sop server but failed :" + pString);
						}
						
					}
					else
					{
						string errStr = (string)toplevel["errStr"];
						DebugLog("googlePlay try to login sop server but failed :" +string.Empty+ (int)errorCode + ": " +  errStr );				
					}
				}
			}

			string message = string.Empty;
			if(!success)
			{
				message = TextHelper.GetText(34109);
			}
			else
			{
				message = TextHelper.GetText(34115);
				this.NotifyJalvedorIdForReloadingGame();
			}

			bool pState = success;
			OverScreenText.Push(message, false , pState);
		}
		#endregion
		/// <summary>
		/// All logging in this class goes through SopDebugLog.Log.
		/// </summary>
		static void DebugLog(string strContent)
		{
			SopDebugLog.Log(strContent);
		}
		#region  main logic

		/// <summary>
		/// Entry point of the startup login, called from InitData.
		/// </summary>
		public void SopLogin()
		{
			OnSopLogin();
		}
		/// <summary>
		/// Returns true when a LoginType key exists in PlayerPrefs, that is when an earlier run
		/// saved one; true sends OnSopLogin to the normal-entry path and false to the first-entry
		/// path.
		/// </summary>
		bool OnCheckFirstLogin()
		{
			bool isFisrtLogin = false;
			bool bResult = CheckLocalSavedData("LoginType");
			if(bResult)
			{
				isFisrtLogin = true;
			}
			else
			{
				isFisrtLogin = false;
			}
			return isFisrtLogin;
		}
		
		/// <summary>
		/// Requests ADX collect unless the saved flag is "1"; a missing key reads as an empty
		/// string and also leads to a request.
		/// </summary>
		void OnCheckAdxCollect()
		{
			string adxId=GetLoaclSaveString(AdxSavingId);
			if(string.IsNullOrEmpty(adxId))
			{
				RequestAdxCollect();
			}
			else if(adxId!="1")
			{
				RequestAdxCollect();
			}
		}

		/// <summary>
		/// Without a referral from AdXTracking it only arms bNeedRequestAdxCollect so that Update
		/// retries after the delay; with one it sends the collect request.
		/// </summary>
		private void RequestAdxCollect()
		{
			string strReferral =AdXTracking.GetReferral();
			if (string.IsNullOrEmpty(strReferral))
			{
				bNeedRequestAdxCollect = true;
				return;
			}
			bNeedRequestAdxCollect = false;

			pSopJsonObject = new SopJsonObject();
			
			// Escaped because the referral is placed inside the collect URL.
			strReferral = WWW.EscapeURL(strReferral);
			DebugLog("RequestAdxCollect pstrReferral:"+ strReferral.ToString());
			string strUrl = SopUrlHelper.getInstance().getAdxCollectUrl(strReferral);
			DebugLog("RequestAdxCollect pUrl:" + strUrl.ToString());
			pSopJsonObject.InitData(strUrl,OnRequestAdxCollectCallback,this);
		}

		/// <summary>
		/// Marks collection as done only when error_no is present and equals 0. error_no may decode
		/// as double or Int16; any other type leaves the code at -1, so nothing is saved and the
		/// next ready notification tries again.
		/// </summary>
		private void OnRequestAdxCollectCallback(string pString)
		{
			pSopJsonObject = null;
			Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode(pString);
			if (toplevel.Contains("error_no"))
			{
				int nErrorCode = -1;
				if (toplevel["error_no"].GetType() == typeof(double))
				{
					nErrorCode = (int)((double)(toplevel["error_no"]));
				}
				if (toplevel["error_no"].GetType() == typeof(Int16))
				{
					nErrorCode = (int)(toplevel["error_no"]);
				}

				if (nErrorCode == 0)
				{
					SaveLocalString(AdxSavingId,"1");//platform
					DebugLog("adx collect sucessful !!!!!!!!!!!!"+pString.ToString());
				}
			}
		}

		/// <summary>
		/// Retry state for ADX collect: the flag arms the timer, and pFloatTimeCount sums frame
		/// times while it is armed.
		/// </summary>
		bool bNeedRequestAdxCollect = false;
		float pFloatTimeCount = 0;
		/// <summary>
		/// Once the sum passes 5 seconds it resets and retries. Example: at 60 frames per second
		/// each frame adds about 0.0167, so the retry fires on roughly the 300th frame. A retry
		/// that still finds no referral arms the timer again, so polling repeats every 5 seconds.
		/// </summary>
		private void CheckAdxCollectUpdate()
		{
			if (bNeedRequestAdxCollect)
			{
				pFloatTimeCount = pFloatTimeCount + Time.deltaTime;
				if (pFloatTimeCount > 5.0f)
				{
					pFloatTimeCount = 0;
					bNeedRequestAdxCollect = false;
					RequestAdxCollect();
				}
			}
		}

		/// <summary>
		/// Only drives the ADX retry timer.
		/// </summary>
		void Update()
		{
			CheckAdxCollectUpdate();
		}

		/// <summary>
		/// Chooses between anonymous login for a first entry and access-key validation for a
		/// returning player.
		/// </summary>
		void OnSopLogin()
		{
			bool isFisrtLogin = OnCheckFirstLogin();
  
			if(!isFisrtLogin)
			{
				DebugLog("[sopLoginAndBind] First Time enter game!  !");
				OnHandleFirstTimeEnterGame();
			}
			else
			{
				DebugLog("[sopLoginAndBind] Normal enter game!  !");
				OnHandleNomalEnterGame();
			}
		}

		/// <summary>
		/// Startup success path: pushes the session into SopGameProperty, marks login ready and
		/// broadcasts MSG_IGGID_READY with iggid, access key and m_guest. It then opens platform
		/// notifications and adds the shortcut; exceptions from these platform calls are only
		/// logged, so the ADX check still runs.
		/// </summary>
		void NotifyJalvedorIdIsReadyNow()
		{
			SopGameProperty.Instance.SetJalvedorId(pJalvedorIdLogined);
			SopGameProperty.Instance.SetSignedKey(pAccessKeyLogined);
			sopLoginIsReady = true;
			DebugLog("Now you will use iggid:"+pJalvedorIdLogined.ToString()+" login game");
            NotificationCenter.Instance.Notify<string, string, string>("JALVEDOR.NC.Manager.Sop.MSG_IGGID_READY", pJalvedorIdLogined, pAccessKeyLogined, m_guest);
			
			try 
			{
				SopMessageNotification.Instance.OpenNotification ( pJalvedorIdLogined , m_game_id, SopGameProperty.Instance.GameName, pAccessKeyLogined);
				
				// The shortcut is added at most once, since "ShortCut" stays saved until ClearData
				// deletes all keys.
				bool pCheck = CheckLocalSavedData("ShortCut");
				if(!pCheck)
				{
					SopMessageNotification.Instance.addShortcut ( SopGameProperty.Instance.GameName , true  );
					SaveLocalString("ShortCut","1");
				}
			}
			catch (Exception ex)
			{
				DebugLog ("Error:" + ex.Message);
			}
			
			OnCheckAdxCollect();
		}
		
		/// <summary>
		/// Manual-login success path: the same SopGameProperty update and ready flag, but it
		/// broadcasts MSG_IGGID_RELOAD_GAME and asks for a game reload instead of opening
		/// notifications or checking ADX collect.
		/// </summary>
		void NotifyJalvedorIdForReloadingGame()
		{
			SopGameProperty.Instance.SetJalvedorId(pJalvedorIdLogined);
			SopGameProperty.Instance.SetSignedKey(pAccessKeyLogined);
			sopLoginIsReady = true;
            NotificationCenter.Instance.Notify<string, string, string>("JALVEDOR.NC.Manager.Sop.MSG_IGGID_RELOAD_GAME", pJalvedorIdLogined, pAccessKeyLogined, m_guest);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME");
		}

        void CheckGoogleAccountBinded()
		{
			string[] addressesList = SopMessageNotification.Instance.GetGoogleEmailList();
			for(int i = 0; i < addressesList.Length; i ++ )
			{
				string fullUrlStr = SopUrlHelper.getInstance().checkHasBindByThirdPartIdAndGameId(addressesList [i] , m_game_id);
				DebugLog(fullUrlStr);
            
                SopJsonObject link = new SopJsonObject();
                link.InitData(fullUrlStr, addressesList[i], delegate(string result, string pString) {
					DebugLog(result);
					if(result == null)
					{
						DebugLog("OnCheckHandleThirdPartIdIsBinded fail in sop server!!!! maybe this account is not binded with any iggid:" + result);
					}
					else
					{
						Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode( result ) ;
						
						if(toplevel.Contains("errCode"))
						{
							double errorCode = (double)toplevel["errCode"];
							if (errorCode == 0)
							{
								if(toplevel.Contains("result"))
								{
									Hashtable outerDict = (Hashtable)toplevel["result"];
									if(outerDict.Contains("0"))
									{
										Hashtable innerDict=(Hashtable)outerDict["0"];
									}
								}
							}
							else
							{
								string errStr = (string)toplevel["errStr"];
								DebugLog("googlePlay try to login sop server but failed :" +string.Empty+ (int)errorCode + ": " +  errStr );				
							}
						}
						
					}
				} , this);
				
				
				
			}
		}
		
		#region login
		/// <summary>
		/// Manual anonymous login: InitLocalData replaces OSIdentifier and sets LoginType "0"
		/// before the request; the hash is OSIdentifier + public_key_login + m_key, without the
		/// game id.
		/// </summary>
		void OnlyGuestLogin()
		{
			this.InitLocalData();
			m_guest = GetLoaclSaveString("OSIdentifier");
			MD5Key = m_guest + public_key_login + m_key ;
			m_data = MD5Encode(MD5Key);
			
			string pFullUrStr = SopUrlHelper.getInstance().getAnonymousLoginUrl( m_guest, m_key, m_data, m_device_type , m_game_id,System.Convert.ToString(m_keep_time )  );
			pSopJsonObject = new SopJsonObject();
			pSopJsonObject.InitData(pFullUrStr,OnlyHandleAnonymousLogin,this);
		}

		/// <summary>
		/// On success it saves hasbind, iggid, access key and LoginType "4", shows text 34115 and
		/// takes the reload path; failure shows 34109. An empty reply counts as failure without
		/// being decoded.
		/// </summary>
		void OnlyHandleAnonymousLogin(string pResponseMessage)
		{
			string JSONString = pResponseMessage;
			bool success = false;
			
			if(String.IsNullOrEmpty(JSONString))
			{

			}
			else
			{
				Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode( JSONString ) ;
                double errorCode = (double)toplevel["errCode"];
                if (errorCode == 0)
                {
                    Hashtable outerDict = (Hashtable)toplevel["result"];
                    Hashtable innerDict = (Hashtable)outerDict["0"];
                    string pString = (string)innerDict["login"];
                    if (pString.Equals("1"))
                    {
                        pJalvedorIdLogined = (string)innerDict["iggid"];
                        pAccessKeyLogined = (string)innerDict["access_key"];

                        DebugLog("[onlyguestlogin] player Login  Successfully!! iggid["
                            + pJalvedorIdLogined + "]");

                        pBinded = (string)innerDict["hasbind"];
                        SaveLocalString("Bind", pBinded);
                        SaveLocalString("IGGID", pJalvedorIdLogined);
                        SaveLocalString("ACCESSKEY", pAccessKeyLogined);
                        SaveLocalString("LoginType", "4");


                        success = true;
                    }
                    else
                    {
                        DebugLog("[onlyguestlogin] failed :  +  login :" + pString);
                    }

                }
                else
                {
                    string errStr = (string)toplevel["errStr"];
                    DebugLog("onlyguestlogin Got errcode " + errStr);
                }
			}
			
			string message = string.Empty;
			if(!success)
			{
				message = TextHelper.GetText(34109);
			}
			else
			{
				message = TextHelper.GetText(34115);
				NotifyJalvedorIdForReloadingGame();
			}

			bool pState = success;
			OverScreenText.Push(message, false, pState);
		}
		
		/// <summary>
		/// Resets the login type to "0" and stores a fresh identifier. OnCheckFirstLogin only tests
		/// whether the key exists, so after this a restart takes the normal-entry path.
		/// </summary>
		public void InitLocalData()
		{
			SaveLocalString("LoginType", "0"); //platform

			m_OSIdentifier = GetCellphoneIdentifierID();
			SaveLocalString("OSIdentifier", m_OSIdentifier);
		}
		
		/// <summary>
		/// First-entry anonymous login; it sends the same request as OnlyGuestLogin, but its reply
		/// goes to OnHandleAnonymousLogin, which starts the game rather than reloading it.
		/// </summary>
		void OnHandleFirstTimeEnterGame()
		{
			this.InitLocalData();
			
			{

				m_guest = GetLoaclSaveString("OSIdentifier");
				MD5Key = m_guest + public_key_login  + m_key ;
				m_data = MD5Encode(MD5Key);
				
				string pFullUrStr = SopUrlHelper.getInstance().getAnonymousLoginUrl( m_guest, m_key, m_data, m_device_type , m_game_id,System.Convert.ToString(m_keep_time )  );

				pSopJsonObject = new SopJsonObject();
				pSopJsonObject.InitData(pFullUrStr,OnHandleAnonymousLogin,this);
			}
		}
	
		/// <summary>
		/// Retry button of the disconnection popup: repeats the whole first-entry login, including
		/// a new identifier.
		/// </summary>
		void ReconnectAgain()
		{
			DebugLog ( "ReconnectAgain" );
			OnHandleFirstTimeEnterGame();
		}
		
		/// <summary>
		/// Cancel button: opens the forum link and then shows the same popup again, so the player
		/// stays on it until a retry succeeds.
		/// </summary>
		void ReconnectCancelOnHandleAnonymousLogin()
		{
			var url = SopUrlHelper.getInstance().getForumLinkUrl(); // App的網址
			Application.OpenURL( url ); // 呼叫外部程式開啟URL
			
			GameConnectManager.Instance.DisconnectionNotice( ReconnectAgain , ReconnectCancelOnHandleAnonymousLogin);
			GameConnectManager.Instance.gameConnectPopup.SetUIToReconnect();
			DebugLog ( "ReconnectCancel" );
		}
		
		/// <summary>
		/// Startup anonymous login result. An empty reply shows the reconnect popup and returns
		/// before GameConnectManager.InitData; otherwise InitData runs before parsing. Success
		/// needs errCode 0 and login "1": the session and Bind are saved with LoginType "4" and the
		/// ready path follows. A login value other than "1" or a nonzero errCode shows the same
		/// reconnect popup.
		/// </summary>
		public void OnHandleAnonymousLogin(string pResponseMessage)
		{
			
			string JSONString = pResponseMessage;
			
			DebugLog("OnHandleAnonymousLogin: JSONString is:" + JSONString);
			
			if(String.IsNullOrEmpty(JSONString))
			{
				DebugLog("player get nothing from sop server." );


				GameConnectManager.Instance.DisconnectionNotice( ReconnectAgain , ReconnectCancelOnHandleAnonymousLogin);
				GameConnectManager.Instance.gameConnectPopup.SetUIToReconnect();

				return ;
			}
			else
			{
				GameConnectManager.Instance.InitData();
			}
			
			Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode( JSONString ) ;
			
			double errorCode = (double)toplevel["errCode"];
			
			if (errorCode == 0)
			{
				Hashtable outerDict = (Hashtable)toplevel["result"];
				Hashtable innerDict=(Hashtable)outerDict["0"];
				
				string pString = (string)innerDict["login"];
				if (pString.Equals("1"))
				{
					pJalvedorIdLogined = (string)innerDict["iggid"]; 
					pAccessKeyLogined = (string)innerDict["access_key"]; 
					pBinded = (string)innerDict["hasbind"];
					SaveLocalString("Bind", pBinded);
					
					pTypeLogined = "4";
					
					DebugLog("player Login  Successfully!! pGuestLoginJalvedorId["
					         + pJalvedorIdLogined + "]" );
					
					
					
					SaveLocalString ("IGGID", pJalvedorIdLogined); 
					SaveLocalString ("ACCESSKEY", pAccessKeyLogined);
					
					SaveLocalString("LoginType",pTypeLogined);
					
					this.NotifyJalvedorIdIsReadyNow();
				}
				else
				{
					DebugLog("SOPLoginAndBindHelper.HandleAnonymousLogin(): failed~~~~~~~~ sop server is dead:" + pString);
					GameConnectManager.Instance.DisconnectionNotice( ReconnectAgain , ReconnectCancelOnHandleAnonymousLogin);
					GameConnectManager.Instance.gameConnectPopup.SetUIToReconnect();
				}
				
			}
			else
			{
				string errStr = (string)toplevel["errStr"];
				DebugLog("sop server is dead guest login Got errcode :" +string.Empty+ (int)errorCode + ": " +  errStr );				
				GameConnectManager.Instance.DisconnectionNotice( ReconnectAgain , ReconnectCancelOnHandleAnonymousLogin);
				GameConnectManager.Instance.gameConnectPopup.SetUIToReconnect();
			}
		}

		#endregion
		/**
		 * @pNeedLogingIn
		 *  true : login ,if it's not binded ,it will use another account login
		 *      if it's binded , it will use iggid login feature.
		 *  false: just check the account is binded 
		 * */
		void  CheckThirdPartAccountIsBinded(bool pNeedLogingIn)
		{	
			// Stores the flag for the response, because the check answers asynchronously through
			// OnCheckHandleThirdPartIdIsBinded; the listener is added before the load so that the
			// reply reaches it.
			pCheckThirdPartAccountNeedLogingIn = pNeedLogingIn;
			DebugLog("check third part account binded:"+pThirdPartAccountId.ToString());
			//this url need the third part account id ( google play )
			string fullUrlStr = SopUrlHelper.getInstance().checkHasBindByThirdPartIdAndGameId( pThirdPartAccountId ,m_game_id );
			DebugLog(fullUrlStr);

            NotificationCenter.Instance.AddListener<string>("JALVEDOR.NC.Manager.Sop.MSG_THIRDPARTID_CHECK_IS_BINDED", OnCheckHandleThirdPartIdIsBinded);
			SopLoadJsonHelper.getInstance().AddUrlAndLoad(fullUrlStr, "JALVEDOR.NC.Manager.Sop.MSG_THIRDPARTID_CHECK_IS_BINDED");

		}
		
		
		/// <summary>
		/// Bound means errCode 0 with result["0"]["return"] present and not "0"; a null reply, a
		/// missing key or a nonzero errCode all leave it unbound. When the check was asked to log
		/// in, a bound account goes on to the platform login, ending in a reload, and an unbound
		/// one continues with the current session through the ready path.
		/// </summary>
		void OnCheckHandleThirdPartIdIsBinded(string pResponseMessage)
		{
			string JSONString = pResponseMessage;
			DebugLog("check OnCheckHandleThirdPartIdIsBinded get message is:"+JSONString);
            NotificationCenter.Instance.RemoveListener<string>("JALVEDOR.NC.Manager.Sop.MSG_THIRDPARTID_CHECK_IS_BINDED", OnCheckHandleThirdPartIdIsBinded);
			bool success = false;
			if(JSONString == null)
			{
				DebugLog("OnCheckHandleThirdPartIdIsBinded fail in sop server!!!! maybe this account is not binded with any iggid:" + JSONString);
			}
			else
			{
				Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode( JSONString ) ;
				
				if(toplevel.Contains("errCode"))
				{
					double errorCode = (double)toplevel["errCode"];
					if (errorCode == 0)
					{
						if(toplevel.Contains("result"))
						{
							Hashtable outerDict = (Hashtable)toplevel["result"];
							if(outerDict.Contains("0"))
							{
								Hashtable innerDict=(Hashtable)outerDict["0"];
								if(innerDict.Contains("return"))
								{
									string pIsBinded = (string)innerDict["return"];
									// Any value other than "0", such as "1", counts as bound.
									if( pIsBinded != "0")
									{
										success = true;
									}
								}
							}
						}
					}
					else
					{
						string errStr = (string)toplevel["errStr"];
						DebugLog("googlePlay try to login sop server but failed :" +string.Empty+ (int)errorCode + ": " +  errStr );				
					}
				}
				
			}
			
			if(!success)
			{
				pThirdPartAccountBinded = false;
			}
			else
			{
				pThirdPartAccountBinded = true;
			}
			
			DebugLog("third part account is binded?" + pThirdPartAccountBinded.ToString() + " need to login?" + pCheckThirdPartAccountNeedLogingIn.ToString());
			if(pCheckThirdPartAccountNeedLogingIn)
			{
				// Cleared before acting, so a later check without login does not repeat this
				// login.
				pCheckThirdPartAccountNeedLogingIn = false;
				
				pOnlyLoginByThirdpartAccount = false;


				if(pThirdPartAccountBinded)
				{
					OnlyGooglePlayAccountLoginRequest(pThirdPartAccountId);
				}
				else
				{
					NotifyJalvedorIdIsReadyNow();
				}

			}

			
			
		}
		
		
	
		
		void OnHandleGooglePlayLogin(string pResponseMessage)
		{
			string JSONString = pResponseMessage;
			DebugLog("googleplayerlogin get message is:"+JSONString);

            NotificationCenter.Instance.RemoveListener<string>("JALVEDOR.NC.Manager.Sop.MSG_GOOGLEPLAY_LOGIN", OnHandleGooglePlayLogin);
			
			if(JSONString == null)
			{
				DebugLog("googleplay user login fail in sop server!!!! maybe this account is not binded with any iggid:" + JSONString);
			}
			else
			{
				Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode( JSONString ) ;
				
				double errorCode = (double)toplevel["errCode"];
				if (errorCode == 0)
				{
					Hashtable outerDict = (Hashtable)toplevel["result"];
					Hashtable innerDict=(Hashtable)outerDict["0"];
					string pString = (string)innerDict["login"];
					if(pString.Equals("1"))
					{
						pThirdPartAccountJalvedorId = (string)innerDict["iggid"]; 
						pThirdPartAccountAccessKey = (string)innerDict["access_key"];
						pThirdPartAccountBinded = true;
						
						SaveLocalString ("IGGID", pThirdPartAccountJalvedorId); 
						SaveLocalString ("ACCESSKEY", pThirdPartAccountAccessKey);
						
						
						SaveLocalString("LoginType", "4");
						SaveLocalString("GooglePlayID", pThirdPartAccountId); 
						
						DebugLog("SOPLoginAndBindHelper.HandleGooglePlayLogin(): Send out message _CLIENT_MSG_IGGID_READY!");
					}
					else
					{
						DebugLog("googlePlay try to login sop server but failed :" + pString);
					}
					
				}
				else
				{
					string errStr = (string)toplevel["errStr"];
					DebugLog("googlePlay try to login sop server but failed :" +string.Empty+ (int)errorCode + ": " +  errStr );				
				}
			}
			
			//skip some steps
			//if error.Then use a guest username and it's access_key to continue
			
			//I will still get a iggid to continue game.
			this.NotifyJalvedorIdIsReadyNow();
			
		}		
	
		/// <summary>
		/// Returning player: reloads type, session, third-party id and Bind from PlayerPrefs and
		/// sets SopGameProperty before validation, so the saved iggid is already in place while the
		/// check runs.
		/// </summary>
		void OnHandleNomalEnterGame()
		{
			pTypeLogined = GetLoaclSaveString("LoginType");
			
			pJalvedorIdLogined = GetLoaclSaveString("IGGID");
			
			pAccessKeyLogined = GetLoaclSaveString("ACCESSKEY");
			
			pThirdPartAccountId = GetLoaclSaveString("ThridPartAccountId");
			pBinded = GetLoaclSaveString("Bind");
			SopGameProperty.Instance.SetJalvedorId(pJalvedorIdLogined);
			SopGameProperty.Instance.SetSignedKey(pAccessKeyLogined);
			//then check accesskey is expired?
			OnNomalCheckAccessKeyIsExpired(pAccessKeyLogined);
		}
		
		/// <summary>
		/// Asks the server whether the access key is still valid; the answer goes to
		/// OnCheckAccessKeyIsExpired.
		/// </summary>
		void OnNomalCheckAccessKeyIsExpired( string pAccessKey )
		{
			string pFullUrlStr = SopUrlHelper.getInstance().getCheckingAccessKeyIsExpired(pAccessKey);
			pSopJsonObject = new SopJsonObject();
			pSopJsonObject.InitData(pFullUrlStr,OnCheckAccessKeyIsExpired,this);
		}
		
		/// <summary>
		/// Retry button for the validation popup; it resends the current pAccessKeyLogined.
		/// </summary>
		void CheckAccessKeyIsExpiredAgain()
		{
			OnNomalCheckAccessKeyIsExpired ( pAccessKeyLogined );
		}
		
		/// <summary>
		/// Cancel button: opens the forum link and shows the validation popup again.
		/// </summary>
		void ReconnectCancelOnCheckAccessKeyIsExpired()
		{
			var url = SopUrlHelper.getInstance().getForumLinkUrl(); // App的網址
			Application.OpenURL( url ); // 呼叫外部程式開啟URL
			
			GameConnectManager.Instance.DisconnectionNotice( CheckAccessKeyIsExpiredAgain , ReconnectCancelOnCheckAccessKeyIsExpired);
			GameConnectManager.Instance.gameConnectPopup.SetUIToReconnect();
			DebugLog ( "ReconnectCancel" );
			
		}
		
		/// <summary>
		/// An empty reply shows the reconnect popup and returns. Otherwise
		/// GameConnectManager.InitData runs, and the key counts as valid only when errCode is 0 and
		/// result["iggid"] is neither "0" nor empty. A valid key takes the ready path; anything
		/// else, including an undecodable reply, falls back to the first-entry login, which
		/// replaces the device identifier.
		/// </summary>
		void OnCheckAccessKeyIsExpired(string pResponseMessage)
		{
			string JSONString = pResponseMessage;

			bool success = false;
			if (String.IsNullOrEmpty(JSONString))
			{

				GameConnectManager.Instance.DisconnectionNotice( CheckAccessKeyIsExpiredAgain , ReconnectCancelOnCheckAccessKeyIsExpired);
				GameConnectManager.Instance.gameConnectPopup.SetUIToReconnect();
				return;
			}
			else
			{
				GameConnectManager.Instance.InitData();
				
				Hashtable toplevel = (Hashtable)MiniJSON.jsonDecode(JSONString);
				
				if(toplevel != null && toplevel.Contains("errCode"))
				{
					double errorCode = (double)toplevel["errCode"];
					if (errorCode == 0 && toplevel.Contains("result"))
					{
						Hashtable outerDict = (Hashtable)toplevel["result"];
						if( outerDict.Contains("iggid") )
						{
							string pIsLogined = (string)outerDict["iggid"];
							if( (pIsLogined != "0") && (pIsLogined != string.Empty ))
							{
								success = true;
							}
						}
					}
				}
				
			}
			if(!success)
			{
				this.OnHandleFirstTimeEnterGame();
			}
			else
			{
				NotifyJalvedorIdIsReadyNow();
				DebugLog("accesskey is not expired2");
			}
		}

		void CheckThirdPartData()
		{
			if(pThirdPartDataIsReady )
			{
				if(pThirdPartAccountIsSignedIn)
				{
					DebugLog("CheckThirdPartAccountIsBinded pThirdPartAccountId" + pThirdPartAccountId);
					//check iggid(third partid) is binded
					CheckThirdPartAccountIsBinded(true);
				}
				else
				{
					DebugLog("pThirdPartAccountIsSignedIn = fasle");
					NotifyJalvedorIdIsReadyNow();
				}
				
			
			}
			else
			{
				DebugLog("ThirdPartData Is not Ready .but it will login in ");
				pNeedToLoginFromThirdPartNow = true;
			}
		}

		/// <summary>
		/// Records the Game Center result and persists the id as "ThridPartAccountId". It continues
		/// a login only when pNeedToLoginFromThirdPartNow was set: signed in leads to a bind check
		/// that logs in, otherwise to the ready path.
		/// </summary>
		public void ResponseGameCenterHelper(bool bIsSignedIn , string pResponseId , string pResponseName)
		{
			pThirdPartAccountIsSignedIn = bIsSignedIn;
			pThirdPartDataIsReady = true;
			pThirdPartAccountName = pResponseName;
			pThirdPartAccountId = pResponseId;
			SaveLocalString("ThridPartAccountId", pThirdPartAccountId);
			
			DebugLog("get user from gamecenter : pThirdPartAccountId is:" +pThirdPartAccountId + "name"+pResponseName+"signedin" + bIsSignedIn.ToString());
			if(pNeedToLoginFromThirdPartNow)
			{
				pNeedToLoginFromThirdPartNow = false;
				DebugLog("we will login from ResponseGooglePlayHelper because guest login is ready ");
				if(bIsSignedIn)
				{
					//check iggid(third partid) is binded
					CheckThirdPartAccountIsBinded(true);
				}
				else
				{
					// just login as before 
					NotifyJalvedorIdIsReadyNow();
				}
			}

		}


		/// <summary>
		/// Records the Google Play result the same way but never finishes a login; when signed in
		/// it only refreshes pThirdPartAccountBinded through a check without login.
		/// </summary>
		public void ResponseGooglePlayHelper(bool bIsSignedIn , string pResponseId , string pResponseName)
		{
			pThirdPartAccountIsSignedIn = bIsSignedIn;
			pThirdPartDataIsReady = true;
			pThirdPartAccountName = pResponseName;
			pThirdPartAccountId = pResponseId;
			SaveLocalString("ThridPartAccountId", pThirdPartAccountId);
			
			DebugLog("get user from googleplay : pThirdPartAccountId is:" +pThirdPartAccountId + "name"+pResponseName+"signedin" + bIsSignedIn.ToString());

			if(bIsSignedIn)
			{
				//check iggid(third partid) is binded
				CheckThirdPartAccountIsBinded(false);
			}
		}

		/// <summary>
		/// Removes the login keys and then every PlayerPrefs key, including ShortCut, the ADX flag
		/// and ThridPartAccountId, which ClearLocalData leaves.
		/// </summary>
		public void ClearData()
		{
			ClearLocalData();
			PlayerPrefs.DeleteAll();
		}

		/// <summary>
		/// Returns the MD5 digest of the UTF-8 bytes as lowercase hex, two characters per byte, so
		/// the result is always 32 characters long; for example a byte 0x0A becomes "0a".
		/// </summary>
		public static string MD5Encode( string p_strKey )
		{	
			string strReturn ;
			System.Security.Cryptography.MD5CryptoServiceProvider md5Obj
				= new System.Security.Cryptography.MD5CryptoServiceProvider();
			
			byte[] bytes_md5_in = System.Text.Encoding.UTF8.GetBytes(p_strKey);
			byte[] bytes_md5_out = md5Obj.ComputeHash(bytes_md5_in);
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			
			for (int i = 0; i < bytes_md5_out.Length; i++)
			{
				builder.Append(bytes_md5_out[i].ToString("x2"));
			}
			
			strReturn = builder.ToString();
			
			return strReturn;
		}

		
		/// <summary>
		/// Deletes only the login keys; HasKey guards each delete.
		/// </summary>
		public void ClearLocalData()
		{
			if(PlayerPrefs.HasKey("OSIdentifier"))
			{
				PlayerPrefs.DeleteKey("OSIdentifier");
			}
			
			if(PlayerPrefs.HasKey("LoginType"))
			{
				PlayerPrefs.DeleteKey("LoginType");
			}
			
			if(PlayerPrefs.HasKey("Bind"))
			{
				PlayerPrefs.DeleteKey("Bind");
			}
			
			if(PlayerPrefs.HasKey("IGGID"))
			{
				PlayerPrefs.DeleteKey("IGGID");
			}

			if(PlayerPrefs.HasKey("ACCESSKEY"))
			{
				PlayerPrefs.DeleteKey("ACCESSKEY");
			}
			
			if(PlayerPrefs.HasKey("GameCenterID"))
			{
				PlayerPrefs.DeleteKey("GameCenterID");
			}

			if(PlayerPrefs.HasKey("GooglePlayID"))
			{
				PlayerPrefs.DeleteKey("GooglePlayID");
			}
		}
		/// <summary>
		/// True when the key exists; a PlayerPrefsException is logged and reported as false.
		/// </summary>
		public static bool CheckLocalSavedData( string p_strKey )
		{
			bool bIsDone = false;
			try
			{
				
				if(PlayerPrefs.HasKey(p_strKey))
				{
					bIsDone = true;
				}
			}
			catch (PlayerPrefsException p_exPlayerPrefs)
			{
				DebugLog( "CheckLocalSavedData get Exception ["+(p_exPlayerPrefs) +"]" );
			}

			return bIsDone;
		}


		/// <summary>
		/// Returns what PlayerPrefs.GetString gives, which is an empty string for a missing key;
		/// callers compare with the empty string to detect an absent value.
		/// </summary>
		public static string GetLoaclSaveString(string p_strKey)
		{
			string pString = String.Empty;

			try
			{
                pString = PlayerPrefs.GetString(p_strKey);
			}
			catch (PlayerPrefsException p_exPlayerPrefs)
			{
				DebugLog( "SOPLoginAndBindHelper.GetLoaclSaveString()>>>PlayerPrefs get Exception ["+(p_exPlayerPrefs) +"]" );
			}
			
			return pString;
		}

		/// <summary>
		/// An existing key is deleted before it is set, and PlayerPrefs.Save always runs, so every
		/// call writes to storage. Returns false only when a PlayerPrefsException was caught.
		/// </summary>
		public static bool SaveLocalString(string p_strKey, string p_strValue)
		{
			bool bIsDone = true;
			
			
			if(!CheckLocalSavedData(p_strKey))
			{
				try
				{
					PlayerPrefs.SetString(p_strKey, p_strValue);
				}
				catch (PlayerPrefsException)
				{
					bIsDone = false;
				}
			}
			else
			{
				try
				{
					PlayerPrefs.DeleteKey(p_strKey);
					PlayerPrefs.SetString(p_strKey, p_strValue);
				}
				catch (PlayerPrefsException)
				{
					bIsDone = false;
				}
			}
			PlayerPrefs.Save();

			return bIsDone;
		}

		/// <summary>
		/// Device identifier supplied by SopMessageNotification; InitLocalData stores it as the
		/// guest id used by the anonymous and platform logins.
		/// </summary>
		public static string GetCellphoneIdentifierID()
		{
			string strCellphoneIdentifierID	= string.Empty;

            strCellphoneIdentifierID = SopMessageNotification.Instance.GetID();

	
			return strCellphoneIdentifierID;
		}

		public static string GetIOSIDFV()
		{
			string strIOSIDFV = string.Empty;
			return strIOSIDFV;
		}
		#endregion
	
		
	}

}
