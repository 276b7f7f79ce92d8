/*
 * Runs the login-server step of authentication: connect, send the player's id and access key, and
 * pass the game server address back through a callback. AuthenticatePlayer stores the callback and
 * connects in login state, and OnServerConnected then sends the login request. The attempt ends in
 * one of three handlers: a validate message builds AuthData and reports ErrorCode.None, while a
 * connection failure or a login response reports LoginServerError. The SOP notifications update
 * the player id, key and server address between attempts, and UserID and AccessKey read the
 * AuthData built by the last successful validation.
 */
using UnityEngine;
using System.Text;
using System;
using System.IO;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.SOP;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.Authentication
{
	public class AuthManager
	{
		public const string PUBLIC_KEY = "YOUR_PUBLIC_KEY";

		/// <summary>
		/// Created lazily on the first read of Instance.
		/// </summary>
		private static AuthManager instance;

		#region Defines

		public delegate void PlayerAuthenticatedDelegate(AuthData pAuthData, ErrorCode pError);

		public enum ErrorCode
		{
			None,
			LoginServerError,
			SOPServerError,
		}

		public struct SOPPlayerAuthInfo	
		{
			public long IGGID { get; internal set; }
			public string AccessKey { get; internal set; }
			public string PlatformUid { get; internal set; }
		}

		public class AuthData
		{
			public string GameServerIp { get; internal set; }

			public int GameServerPort { get; internal set; }

			public long UserId { get; internal set; }

			public uint Version { get; internal set; }

			public string AccessKey { get; internal set; }

			public override string ToString()
			{
				StringBuilder msg = new StringBuilder("AuthData");
				msg.Append("\nServer: ");
				msg.Append(GameServerIp);
				msg.Append(":");
				msg.Append(GameServerPort);				
				msg.Append("\nAccessKey: ");
				msg.Append(AccessKey);
				msg.Append("\nUserId: ");
				msg.Append(UserId);
				msg.Append("\nVersion: ");
				msg.Append(Version);
				return msg.ToString();
			}
		}
		
		public struct LoginServerInfo
		{
			public string ServerIp { get; internal set; }	

			public int ServerPort { get; internal set; }

			public uint Version { get; internal set; }
		}
		#endregion

		private CCMafiaServerConnection serverConnection;
		private LoginServerInfo loginServerInfo;
		private AuthData authenticationData;
		private SOPPlayerAuthInfo sopPlayerInfo;

		/// <summary>
		/// Set by AuthenticatePlayer and called by all three completion handlers without a null
		/// check, so AuthenticatePlayer must run before any login-state connection event arrives.
		/// </summary>
		private PlayerAuthenticatedDelegate onPlayerAuthenticatedCallback;
		
		/// <summary>
		/// Read by JalvedorIdIsReady to decide whether to reconnect at once; the constructor sets
		/// it false.
		/// </summary>
		private bool pPlayerNeedToLoginNow;

		private AuthManager()
		{
			pPlayerNeedToLoginNow = false;
			// Both notifications deliver the id, access key and platform id as three strings.
			NotificationCenter.Instance.AddListener<string, string, string>("JALVEDOR.NC.Manager.Sop.MSG_IGGID_READY", JalvedorIdIsReady);
			NotificationCenter.Instance.AddListener<string, string, string>("JALVEDOR.NC.Manager.Sop.MSG_IGGID_RELOAD_GAME", JalvedorIdReloadGame);
			serverConnection = CCMafiaServerConnection.Instance;
			sopPlayerInfo = new SOPPlayerAuthInfo();

			loginServerInfo = new LoginServerInfo();
			
			// Seeds the login server address. JalvedorIdIsReady refreshes it, and
			// AuthenticatePlayer does too when SopManager.IsEnable is true.
			SopLoginServerData loginServerData = SopGameProperty.Instance.GetLoginServerData();
				
				loginServerInfo.ServerIp = loginServerData.IPAddress;
				loginServerInfo.ServerPort = loginServerData.Port;
			
			// Sent in the login request and copied into AuthData.Version.
			loginServerInfo.Version = 1001;
			
			// All four callbacks are registered against StateLogin, the state AuthenticatePlayer
			// connects in.
			serverConnection.RegisterOnConnectDelegate(OnServerConnected, CCMafiaServerConnection.StateLogin);
			serverConnection.RegisterOnConnectionFailedDelegate(OnConnectionFail, CCMafiaServerConnection.StateLogin);
			serverConnection.RegisterOnMessageReceivedDelegate<MSG_LOGINSERVER_VALIDATE>(OnMessageReceived_MSG_LOGINSERVER_VALIDATE, CCMafiaServerConnection.StateLogin);
			serverConnection.RegisterOnMessageReceivedDelegate<MSG_CLIENT_LOGINTOLRESP>(OnMessageReceived_MSG_CLIENT_LOGINTOLRESP, CCMafiaServerConnection.StateLogin);
		}

		public static AuthManager Instance
		{ 
			get
			{
				if (instance == null)
				{
					instance = new AuthManager();
				}
				return instance;
			}
		}

		public List<string> GetGoogleEmailAcountList
		{
			get
			{
				return SopLoginAndBindHelper.Instance.GetGoogleAcountEmailNameList();
			}
		}

		public bool IsBinded
		{
			get
			{
				return SopLoginAndBindHelper.Instance.IsBinded;
			}
		}

		public long UserID
		{
			get
			{
				// Valid only after a validate message has been handled, because authenticationData
				// is first assigned there.
				return authenticationData.UserId;
			}
		}

		public string GameId
		{
			get
			{
				return SopGameProperty.GameId;
			}
		}

		public string AccessKey
		{
			get
			{
				return authenticationData.AccessKey;
			}
		}
		
		public long JalvedorId
		{
			get
			{
				return sopPlayerInfo.IGGID;
			}
		}		

		/// <summary>
		/// When SopManager.IsEnable is true, AuthenticatePlayer replaces this address and
		/// OnServerConnected replaces this id, so these values only last while SOP is off.
		/// </summary>
		public void SetLoginDetails(long pIGGID, string ServerIp)
		{
			sopPlayerInfo.IGGID = pIGGID;
			loginServerInfo.ServerIp = ServerIp;
		}

		public void Init()
		{
		}
		private void JalvedorIdReloadGame(string pJalvedorId, string pAccessKey, string pPlatformId)
		{
			// With SOP off the notification is ignored and the previous id and key stay.
			if(!SopManager.IsEnable)
				return;
				
			sopPlayerInfo.AccessKey = pAccessKey;
			// Convert.ToInt64 throws on ids that are not numeric or that exceed the long range.
			sopPlayerInfo.IGGID = Convert.ToInt64 (pJalvedorId);
			sopPlayerInfo.PlatformUid = pPlatformId;
		}
		private void JalvedorIdIsReady(string pJalvedorId, string pAccessKey, string pPlatformId)
		{
			if(!SopManager.IsEnable)
				return;

			sopPlayerInfo.AccessKey = pAccessKey;
			sopPlayerInfo.IGGID = Convert.ToInt64 (pJalvedorId);
			sopPlayerInfo.PlatformUid = pPlatformId;

			SopLoginServerData loginServerData = SopGameProperty.Instance.GetLoginServerData();
			
			loginServerInfo.ServerPort = loginServerData.Port;
			loginServerInfo.ServerIp = loginServerData.IPAddress;
			// When a login is pending, drops the current connection and pinging, then reconnects
			// in login state to the refreshed address.
			if(pPlayerNeedToLoginNow)
			{
				
				serverConnection.Disconnect();
				serverConnection.StopPingingServer();
				serverConnection.Connect(loginServerInfo.ServerIp, 
			                         loginServerInfo.ServerPort, CCMafiaServerConnection.StateLogin);
			}
		}

		public void AuthenticatePlayer(PlayerAuthenticatedDelegate pOnPlayerAuthenticated)
		{
			// Closes any open connection so the connect below starts a fresh login-state session.
			if(serverConnection.IsConnected())
			{
				serverConnection.Disconnect();
			}

				// Defaults used when SOP is off. With SOP on, OnServerConnected overwrites the key
				// with the signed key.
				sopPlayerInfo.AccessKey = "YOUR_ACCESS_KEY";
				sopPlayerInfo.PlatformUid = "00:00:00:00:00:00";
			
			onPlayerAuthenticatedCallback = pOnPlayerAuthenticated;
			if(SopManager.IsEnable)
			{
				SopLoginServerData loginServerData = SopGameProperty.Instance.GetLoginServerData();
				
				loginServerInfo.ServerPort = loginServerData.Port;
				loginServerInfo.ServerIp = loginServerData.IPAddress;
			}
			SopDebugLog.Log("player will connect login server:" +loginServerInfo.ServerIp+" port::"+loginServerInfo.ServerPort);
			serverConnection.Connect(loginServerInfo.ServerIp, 
			                         loginServerInfo.ServerPort, CCMafiaServerConnection.StateLogin);
		}

		private void OnServerConnected()
		{
			SopDebugLog.Log("player  connect login server successful!!!");
			MSG_CLIENT_LOGINTOL msg = MsgFactory.Create<MSG_CLIENT_LOGINTOL>();
			msg.Version 			= loginServerInfo.Version;
			if(SopManager.IsEnable)
			{
				sopPlayerInfo.AccessKey = SopGameProperty.Instance.SignedKey;
				sopPlayerInfo.IGGID 	= Convert.ToInt64 (SopGameProperty.Instance.JalvedorId);
			}
			msg.UserId				= sopPlayerInfo.IGGID;
			// The key is copied into SessionKey as UTF-8 bytes starting at index 0; bytes past the
			// key's length keep their prior contents.
			byte[] keyAsByteArray 	= System.Text.Encoding.UTF8.GetBytes (sopPlayerInfo.AccessKey);
			Array.Copy(keyAsByteArray, msg.SessionKey, keyAsByteArray.Length);
			
			SopDebugLog.Log("player  iggid:"+msg.UserId +" will login server now");
			serverConnection.SendMessage(msg);
		}
		
		private void OnConnectionFail()
		{
			SopDebugLog.Log("AuthManager.OnConnectionFail");
			// Failure passes null AuthData, so the callback must accept a null first argument.
			onPlayerAuthenticatedCallback(null, ErrorCode.LoginServerError);
		}

		private void OnMessageReceived_MSG_LOGINSERVER_VALIDATE(JALVEDOR.Network.IMessage pMessage)
		{
			SopDebugLog.Log("AuthManager.OnMessageReceived_MSG_LOGINSERVER_VALIDATE");
			MSG_LOGINSERVER_VALIDATE msg = NetMsg.Cast<MSG_LOGINSERVER_VALIDATE>(pMessage);
			
			authenticationData = new AuthData();
			// Only the first Text.GetCStringSize(msg.Ip) bytes of the IP buffer are decoded as
			// UTF-8.
			authenticationData.GameServerIp = System.Text.Encoding.UTF8.GetString(msg.Ip, 0, Text.GetCStringSize(msg.Ip));
			authenticationData.GameServerPort = msg.Port;
			authenticationData.UserId = msg.UserId;
			authenticationData.Version = loginServerInfo.Version;
			authenticationData.AccessKey = sopPlayerInfo.AccessKey;

			// The login connection closes before the callback runs, so the callback sees no open
			// login-state connection.
			serverConnection.Disconnect();
			onPlayerAuthenticatedCallback(authenticationData, ErrorCode.None);
		}
		
		private void OnMessageReceived_MSG_CLIENT_LOGINTOLRESP(JALVEDOR.Network.IMessage pMessage)
		{
			Debug.Log("AuthManager.OnMessageReceived_MSG_CLIENT_LOGINTOLRESP");
			// Any login response reaching this handler counts as failure: the connection closes
			// and the callback gets null with LoginServerError.
			serverConnection.Disconnect();
			onPlayerAuthenticatedCallback(null, ErrorCode.LoginServerError);
		}
	}
}
