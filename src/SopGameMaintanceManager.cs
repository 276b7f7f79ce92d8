/*
 * Fetches maintenance and update information at startup, decides what the player must be shown,
 * and reports the outcome through NotificationCenter messages. The first access to Instance
 * creates a hidden GameObject whose Init sends the first request through SopJsonObject. Empty
 * replies are retried. A parsed reply fills SopGameData, pushes display flags and login servers
 * into the SopGameProperty singleton, and saves some values to PlayerPrefs. If parsing fails,
 * values saved by an earlier run are used instead. OnNotifyMessage then sends one of two things: a
 * ready message, which also destroys this GameObject, or a maintenance, update or bulletin
 * message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JALVEDOR.SOP;

public class SopGameMaintanceManager : MonoBehaviour { 

	/// <summary>
	/// Attempt counter passed to getMaintanceUrl. Because it is compared against 3 after each empty
	/// reply, one round makes at most four requests (ids 0 to 3) before the disconnection notice.
	/// </summary>
	int RequestMessageId = 0;

	static SopGameMaintanceManager instance = null;
	
	/// <summary>
	/// The first access also sends the first request through Init. Callers that only need the
	/// manager to exist can call the empty InitEmpty on the result.
	/// </summary>
	public static SopGameMaintanceManager Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject o = new GameObject("_GameMaintanceManager");
				instance = o.AddComponent<SopGameMaintanceManager>();
				instance.Init();
			}
			return instance;
		}
	}

	public SopJsonObject pSopJsonObject;
	public SopGameData pSopGameData;

	/// <summary>
	/// PlayerPrefs keys for values kept from a successful reply, read back by UseLocalGameData.
	/// </summary>
	public string KeyLoginServerIP ="LoginServerIpAddress";
	public string KeyLoginPort = "LoginServerPort";
	public string KeyDataIsSave = "GameDataIsSave";
	public string KeyClientVersion = "ClientVersion";

	
	public void InitEmpty()
	{
	}

	
	void Init ()
	{


		RequestMessageId = 0;

		pSopGameData = new SopGameData();
		OnStartRequestGameInformation(RequestMessageId);

	}


	/// <summary>
	/// Each attempt builds a fresh SopJsonObject hosted on this manager; the field keeps only the
	/// latest one.
	/// </summary>
	void OnStartRequestGameInformation(int pId)
	{
		pSopJsonObject = new SopJsonObject();
		string pUrlString = SopUrlHelper.getInstance().getMaintanceUrl(pId);

		pSopJsonObject.InitData( pUrlString,  
		                         new System.Action<string>(OnRequestCallback),
		                         this);

	}


	/// <summary>
	/// Starts a new round with a fresh counter and empty game data, so values from the failed round
	/// are not reused.
	/// </summary>
	void ReconnectAgain()
	{
		RequestMessageId = 0;
		
		pSopGameData = new SopGameData();
		OnStartRequestGameInformation(RequestMessageId);
	}

	/// <summary>
	/// Opens the forum page, then shows the disconnection notice again so the player is back at the
	/// same retry or cancel choice.
	/// </summary>
	void ReconnectCancel()
	{

		Application.OpenURL(SopUrlHelper.getInstance().getForumLinkUrl());

		JALVEDOR.CCMafia.GameConnect.GameConnectManager.Instance.DisconnectionNotice(new System.Action(this.ReconnectAgain),  
		                                                                        new System.Action(this.ReconnectCancel));
		JALVEDOR.CCMafia.GameConnect.GameConnectManager.Instance.gameConnectPopup.SetUIToReconnect();
	}



	/// <summary>
	/// Example of the retry path: the replies for ids 0, 1 and 2 are empty, so the counter rises to
	/// 3 and a fourth request goes out. If that reply is also empty, 3 &gt;= 3 and the
	/// disconnection notice is shown instead of another request.
	/// </summary>
	void OnRequestCallback( string pJsonString)
	{
		if( string.IsNullOrEmpty(pJsonString) == true)
		{


			if(RequestMessageId >= 3)
			{
				JALVEDOR.CCMafia.GameConnect.GameConnectManager.Instance.DisconnectionNotice(new System.Action(this.ReconnectAgain),  
				                                                  							new System.Action(this.ReconnectCancel));
				JALVEDOR.CCMafia.GameConnect.GameConnectManager.Instance.gameConnectPopup.SetUIToReconnect();
			}
			else
			{
				RequestMessageId++;

				OnStartRequestGameInformation(RequestMessageId);
			}

			return;
		}
		
		JALVEDOR.CCMafia.GameConnect.GameConnectManager.Instance.InitData();

		HandleDataFromSopServer(pJsonString);
		

	}



	/// <summary>
	/// Parses the reply into Hashtables. Each field of the "Update" section is copied only when its
	/// key is present, so absent keys keep SopGameData's defaults.
	/// </summary>
	void HandleDataFromSopServer(string pString)
	{
		DebugLog(pString);



		try
		{
			Hashtable hashMain = (Hashtable)JALVEDOR.SOP.MiniJSON.jsonDecode( pString);



			// A missing "Update" key gives null and the section is skipped. A value that is not a
			// table throws InvalidCastException and sends the reply to the fallback below.
			Hashtable hashUpdate = (Hashtable)hashMain["Update"];

			if( hashUpdate != null)
			{


				if(hashUpdate.Contains("isMaintain"))
				{
					pSopGameData.IsMaintain = (string)hashUpdate["isMaintain"];
				}

				if(hashUpdate.Contains("Message"))
				{
					pSopGameData.MessageMaintaining = (string)hashUpdate["Message"];
				}

				if(hashUpdate.Contains("isUpdate"))
				{
					pSopGameData.IsUpdate = (string)hashUpdate["isUpdate"];
				}

				if(hashUpdate.Contains("url"))
				{
					pSopGameData.UrlUpdate = (string)hashUpdate["url"];
				}
				
				if(hashUpdate.Contains("version"))
				{
					pSopGameData.Version = (string)hashUpdate["version"];
				}
						
				if(hashUpdate.Contains("version_prompt"))
				{
					pSopGameData.VersionPrompt = (string)hashUpdate["version_prompt"];
				}
				

				if(hashUpdate.Contains("size"))
				{
					pSopGameData.SizeClient = (string)hashUpdate["size"];
				}
				
				if(hashUpdate.Contains("content"))
				{
					pSopGameData.ContentUpdate = (string)hashUpdate["content"];
				}
				
				// The cash and rate flags are also pushed into SopGameProperty, where
				// IsCashShowFlag and IsRateShowFlag read them.
				if(hashUpdate.Contains("CashShowFlag"))
				{
					pSopGameData.CashShowFlag = (string)hashUpdate["CashShowFlag"];

					SopGameProperty.Instance.SetCashShowFlag(pSopGameData.CashShowFlag);
				}

				if(hashUpdate.Contains("RateShowFlag"))
				{
					pSopGameData.RateShowFlag = (string)hashUpdate["RateShowFlag"];

					SopGameProperty.Instance.SetRateShowFlag(pSopGameData.RateShowFlag);
				}

				if(hashUpdate.Contains("OfferShowFlag"))
				{
					pSopGameData.OfferShowFlag = (string)hashUpdate["OfferShowFlag"];
					
				}

				if(hashUpdate.Contains("VideoOfferShowFlag"))
				{
					pSopGameData.VideoOfferShowFlag = (string)hashUpdate["VideoOfferShowFlag"];
					
				}

				if(hashUpdate.Contains("LinkShowFlag"))
				{
					pSopGameData.LinkShowFlag = (string)hashUpdate["LinkShowFlag"];
				}


				if(hashUpdate.Contains("bulletin_content"))
				{
					pSopGameData.BulletinContent = (string)hashUpdate["bulletin_content"];
				}

				// Saved only when an "Update" section was present.
				OnSaveUpdateData();


			}



			if( hashMain.Contains ("LoginServer") )
			{
				DebugLog("include LoginServer");

				ArrayList serverList = (ArrayList)hashMain["LoginServer"];
				
				
				if( serverList != null )
				{
					for( int i = 0; i < serverList.Count; i++ )
					{
						// hashUpdate is reused here for each server entry.
						hashUpdate = (Hashtable)serverList[i];

						if( hashUpdate != null)
						{
							SopLoginServerData serverData = new SopLoginServerData();

							// A string PORT is parsed and an int PORT is used as is; any other
							// type leaves the port at 0. A missing PORT key makes GetType throw on
							// null, which abandons the whole reply.
							if(hashUpdate["PORT"].GetType() == typeof(string))
							{
								serverData.Port =  System.Convert.ToInt32((string)hashUpdate["PORT"]);
							}

							if(hashUpdate["PORT"].GetType() == typeof(int))
							{
								serverData.Port =  (int)hashUpdate["PORT"];
							}


							serverData.IPAddress = (string)hashUpdate["IP"];
							
							SopGameProperty.Instance.AddServerData(serverData);
						}
					}
					
					// Persists one server picked at random by GetLoginServerData, not the whole
					// list.
					OnSaveLoginData();
				}
				
			}

			
			// Marks that a reply has been parsed at least once; UseLocalGameData relies on this
			// mark before reading saved values.
			if( string.IsNullOrEmpty(GetLoaclSaveString(KeyDataIsSave)) )
			{
				SaveLocalString(KeyDataIsSave, "1");
			}

		}
		catch(System.Exception e)
		{
			// On any exception, work done so far is kept: fields already copied stay in
			// pSopGameData, and servers already added stay in SopGameProperty.
			DebugLog( " error:" + e.Message);
			UseLocalGameData();

			return;
		}
		

		OnNotifyMessage();

	}
	

	/// <summary>
	/// Fallback when the reply cannot be parsed. Without an earlier successful reply it reports
	/// immediately with the data it has. Otherwise it rebuilds a login server from saved values.
	/// </summary>
	void UseLocalGameData()
	{
		SopLoginServerData serverData = new SopLoginServerData();

		if( string.IsNullOrEmpty(GetLoaclSaveString(KeyDataIsSave)) )
		{
			OnNotifyMessage();
			return;
		}

		
		string localString = string.Empty;


		localString =  GetLoaclSaveString(KeyClientVersion);

		if(string.IsNullOrEmpty(localString) == false)
		{
			// Both version fields are set to the built-in client version, not the saved one. That
			// makes clientMin and clientMax equal clientCurrent, so neither update branch in
			// OnNotifyMessage fires.
			this.pSopGameData.Version = SopGameProperty.Instance.Version;
			this.pSopGameData.VersionPrompt = SopGameProperty.Instance.Version;
		}

		localString = GetLoaclSaveString(KeyLoginServerIP);
		
		if(string.IsNullOrEmpty(localString) == false)
		{
			serverData.IPAddress = localString;

		}
		

		localString = GetLoaclSaveString(KeyLoginPort);

		if(string.IsNullOrEmpty(localString) == false)
		{
			serverData.Port = System.Convert.ToInt32(localString);
		}


		// Added even if the IP or port was not saved, in which case the entry keeps an empty IP or
		// port 0.
		SopGameProperty.Instance.AddServerData(serverData);
		
		
		OnNotifyMessage();
	}
	

	/// <summary>
	/// Checks run in a fixed order and the first match wins: SOP disabled, maintenance, forced
	/// update, optional update, bulletin, then ready. Only the ready outcomes destroy this
	/// GameObject; the other messages leave the manager alive.
	/// </summary>
	void OnNotifyMessage()
	{
		if(SopManager.IsEnable == false)
		{
			JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_SOP_GAMEDATA_ISREADY");
			
			Destroy(this.gameObject);
			return;
		}


		if(pSopGameData.BulletinContent.Length != 0)
		{
			pSopGameData.BulletinContent = pSopGameData.BulletinContent.Trim();
		}

		// Only the exact string "1" means maintenance.
		if(this.pSopGameData.IsMaintain == "1")
		{
			SendMaintenanceMessage(GameMaintenanceType.Maintenance, this.pSopGameData.MessageMaintaining, string.Empty);
			
			return;
		}
		

		// Example: the built-in "1.0.28" gives 1000280, and a server Version of "1.0.30" gives
		// 1000300. Since 1000300 > 1000280, the forced Update message is sent.
		int clientMin =  SopGameProperty.Instance.VersionStrToInt(this.pSopGameData.Version);
		int clientMax = SopGameProperty.Instance.VersionStrToInt(this.pSopGameData.VersionPrompt);
		int clientCurrent = SopGameProperty.Instance.VersionInt;

		// Below the Version value the update is forced (Update); below the VersionPrompt value it
		// is offered (UpdatePop).
		if(clientMin > clientCurrent)
		{
			SendMaintenanceMessage(GameMaintenanceType.Update, this.pSopGameData.ContentUpdate, this.pSopGameData.UrlUpdate);
			
			return;
		}

		if(clientMax > clientCurrent)
		{
			SendMaintenanceMessage(GameMaintenanceType.UpdatePop, this.pSopGameData.ContentUpdate, this.pSopGameData.UrlUpdate);
			
			return;
		}

		if( string.IsNullOrEmpty(pSopGameData.BulletinContent) == false)
		{
			SendMaintenanceMessage(GameMaintenanceType.Bulletin, pSopGameData.BulletinContent, string.Empty);
			
			return;
		}



		
		SopDebugLog.Log("send message for sop gamedata is ready");
		JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_SOP_GAMEDATA_ISREADY");
		
		Destroy(this.gameObject);



	}

	bool OnCheckGameVersionNeedUpdate()
	{
		return false;
	}


	/// <summary>
	/// Listeners receive the outcome type, the text to show and, for updates, the download URL.
	/// </summary>
	void SendMaintenanceMessage(GameMaintenanceType pType, string pContext, string pUrl)
	{
		
		JALVEDOR.NC.NotificationCenter.Instance.Notify<GameMaintenanceType, string, string>("JALVEDOR.NC.Manager.Sop.MSG_SOP_GAMEDATA_ISMAINTENANCE", pType, pContext, pUrl);
		
	}


	void OnSaveUpdateData()
	{
		SaveLocalString(KeyClientVersion, pSopGameData.Version.ToString());
	}

	void OnSaveLoginData()
	{
		SopLoginServerData serverData = SopGameProperty.Instance.GetLoginServerData();
		
		SaveLocalString(KeyLoginServerIP, serverData.IPAddress);
		SaveLocalString(KeyLoginPort, serverData.Port.ToString());
	}



	/// <summary>
	/// PlayerPrefs.GetString returns an empty string for a key that was never saved, so callers
	/// test with IsNullOrEmpty.
	/// </summary>
	public static string GetLoaclSaveString(string p_strKey)
	{
		string  valueString = string.Empty;
		try
		{
			valueString = PlayerPrefs.GetString(p_strKey);
			
		}
		catch(PlayerPrefsException)
		{
			
			
		}
		
		return valueString;
	}
	
	
	/// <summary>
	/// PlayerPrefs.Save runs even after a failed SetString. The return value reports only whether
	/// SetString threw.
	/// </summary>
	public static bool SaveLocalString(string p_strKey, string p_strValue)
	{
		bool success = true;
		try
		{
			PlayerPrefs.SetString(p_strKey, p_strValue);
		}
		catch(PlayerPrefsException e)
		{
			success = false;
			SopDebugLog.Log(e.Message);
		}
		
		PlayerPrefs.Save();
		
		return success;
	}




	void DebugLog( string pString)
	{
		SopDebugLog.Log(pString);
	}



}


/// sop login server data
public class SopLoginServerData
{
	public string IPAddress;
	// 用来接收登录服务器IP地址的变量
	public int Port;
	// 用来接受登录服务器端口的变量
	public SopLoginServerData(string pIp, int pPort)
	{
		IPAddress = pIp;
		Port = pPort;
	}
	
	/// <summary>
	/// Empty defaults: an IP of string.Empty and port 0.
	/// </summary>
	public SopLoginServerData()
	{
		IPAddress = string.Empty;
		Port = 0;
	}
}




#region  Sop

/// sop game property
public class SopGameProperty
{

	#region constant


	const string gameIdAndroid = "YOUR_GAME_ID";

	const string deviceTypeAndroid = "Android";
	
	const string adxClientId = "YOUR_ADX_CLIENT_ID";
	
	const string itunesId = "YOUR_ITUNES_ID";

	const string gameName = "Clash of Gangs Beta";



	#endregion


	#region variable

	bool isEventCarnivalOpen = false;

	private string		version				= "1.0.28";
	
	public string cashShowFlag;
	
	public string rateShowFlag;
	
	private string		deviceModel			= string.Empty; // Desc: the device model
	private string		language			= string.Empty; // Desc: language code
	
	private string		jalvedorId				= string.Empty; // Desc: the user JALVEDOR ID
	
	private string		signedKey			= string.Empty; // Desc: the SIGNED_KEY, required for android token
	
	private	string		gameInfo			= string.Empty; // Desc: the game info string
	
	private string name						= string.Empty;
	
	
	/// <summary>
	/// Filled from the server reply or the saved fallback; GetLoginServerData picks from it at
	/// random.
	/// </summary>
	public List<SopLoginServerData> LoginServerList;
	
	/// <summary>
	/// Returned by GetLoginServerData whenever the list is empty.
	/// </summary>
	SopLoginServerData DefaultLoginServerData = new SopLoginServerData("203.0.113.10", 5999);

	
	private static SopGameProperty instance;

	private GameCurrency currency;



	#endregion









	public SopGameProperty()
	{
		LoginServerList = new List<SopLoginServerData>();
	}



	/// <summary>
	/// Created lazily on first access; it is a plain object, not a MonoBehaviour, so it survives
	/// the manager's GameObject being destroyed.
	/// </summary>
	public static SopGameProperty Instance
	{
		get
		{

			if(instance == null)
			{

				instance = new SopGameProperty();
			}
			
			return instance;
		}
	}
	
	
	public void InitEmpty()
	{

	}
	
	
	
	#region ingame
	
	/// <summary>
	/// Only the exact string "1" counts as true; null, "0" or any other value gives false.
	/// </summary>
	public bool IsCashShowFlag
	{
		get
		{
			return cashShowFlag == "1" ? true : false;
		}
	}
	
	public bool IsRateShowFlag
	{
		get
		{
			return rateShowFlag == "1" ? true : false;
		}
	}
	
	
	public void SetRateShowFlag(string pRateShowFlag)
	{
		rateShowFlag = pRateShowFlag;
	}
	
	public void SetCashShowFlag(string pCashShowFlag)
	{
		cashShowFlag = pCashShowFlag;
	}
	
	
	public bool IsEventCarnivalOpen
	{
		get
		{
			return isEventCarnivalOpen;
		}
	}


	public void AddServerData(SopLoginServerData pData)
	{
		LoginServerList.Add(pData);
	}
	
	/// <summary>
	/// Random.Range with int arguments excludes its upper bound, so the index falls in 0 to
	/// Count-1. For an empty list it returns 0, and the default server is used.
	/// </summary>
	public SopLoginServerData GetLoginServerData()
	{
		SopLoginServerData sopLoginServerData = DefaultLoginServerData;
		
		int index = Random.Range(0, LoginServerList.Count);
		
		if( index >= LoginServerList.Count)
		{
			index = 0;
		}
		
		if(LoginServerList.Count != 0)
		{
			sopLoginServerData = LoginServerList[index];
		}
		else
		{
			sopLoginServerData = DefaultLoginServerData;
		}
		
		
		
		return sopLoginServerData;
		
	}
	#endregion





	public GameCurrency Currency
	{
		get
		{
			return this.currency;
		}
	}

	public string CurrencyString
	{
		get
		{
			return 	GetCurrencyString(this.currency);
		}
	}

	/// <summary>
	/// Currencies without a case here fall back to "USD".
	/// </summary>
	string GetCurrencyString(GameCurrency pCurrency)
	{
		string result = string.Empty;
		
		switch(pCurrency)
		{
			
		case GameCurrency.CAD:
			result = "CAD";
			break;
			
		case GameCurrency.USD:
			result = "USD";
			break;

		case GameCurrency.TWD:
			result = "TWD";
			break;
			
			
		case GameCurrency.EUR:
			result = "EUR";
			break;
			
			
		case GameCurrency.RUB:
			result = "RUB";
			break;

		default:
			result = "USD";
			break;
		}
		
		
		return result;
	}

	
	
	public string DeviceModel
	{
		get
		{
			return deviceModel;
		}
	}
	
	public string Language
	{
		get
		{
			return language;
		}
	}


	public string Name
	{
		get
		{
			return name;
		}
	}


	public string JalvedorId
	{
		get
		{
			return jalvedorId;
		}
	}
	
	/// <summary>
	/// Loaded lazily from the "ACCESSKEY" preference. If that value is also empty, it is read again
	/// on every access.
	/// </summary>
	public string SignedKey
	{
		get
		{
			if(string.IsNullOrEmpty(signedKey) == true)
			{
				signedKey = GetLoaclSaveString("ACCESSKEY");
			}
			
			return signedKey;
		}
	}
	
	public string GameInfo
	{
		get
		{
			return gameInfo;
		}
	}

	
	
	public static string ItunesId
	{
		get
		{
			return itunesId;
		}
	}
	
	
	
	public static string AdxClientId
	{
		get
		{
			return adxClientId;
		}
	}
	
	
	
	public string Version
	{
		get
		{
			return version.ToString();
		}
	}
	
	public string VersionString
	{
		get
		{
			return "Version " + version.ToString();
		}
	}
	
	public int VersionInt
	{
		get
		{
			return VersionStrToInt(version);
		}
	}
	
	public static string PlayerDeviceType
	{
		get
		{
			return deviceTypeAndroid;
		}
	}
	
	public string GameName
	{
		get
		{
			return gameName;
		}
	}
	
	public static string GameId
	{
		get
		{
			return gameIdAndroid;
		}
	}
	
	
	
	
	public void SetEventIsOpen(bool pIsOpen)
	{
		isEventCarnivalOpen = pIsOpen;
	}
	
	public void SetJalvedorId(string pString)
	{
		jalvedorId = pString;
	}
	
	public void SetSignedKey(string pString)
	{
		this.signedKey = pString;
	}
	
	public void SetGameInfo(string pString)
	{
		this.gameInfo = pString;
	}

	
	
	
	
	
	/// <summary>
	/// True only when v1 is strictly newer. For example, "1.2.0" gives 1200000 and "1.1.9" gives
	/// 1100900, so the result is true; equal versions give false.
	/// </summary>
	public bool CompareVersion( string v1, string v2)
	{
		int n1 = VersionStrToInt(v1);
		
		int n2 = VersionStrToInt(v2);
		
		
		
		return n1 > n2 ? true : false ;
		
	}
	
	
	
	/// <summary>
	/// Packs up to three dot-separated parts into one integer: major times 1000000, plus minor and
	/// patch scaled by their digit count. "1.0.28" gives 1000000 + 0 + 280 = 1000280. An empty
	/// string gives 0.
	/// </summary>
	public int VersionStrToInt(string version)
	{
		int resultValue = 0;
		
		int vesionLevel = 3;
		
		string tempString = string.Empty;
		
		
		int versionLenght = version.Length;
		
		int levelStringToInt = 0;
		
		for( int i = 0 ; i < versionLenght ; i ++)
		{
			// A part ends at a dot or at the last character; the last character belongs to the
			// part unless it is itself a dot.
			if(version[i] == '.' || i == versionLenght - 1)
			{
				
				if( i == versionLenght - 1 && version[i] != '.')
				{
					tempString += version[i].ToString();
				}
				
				// An empty or non-numeric part makes ToInt16 throw FormatException, and a part
				// above 32767 throws OverflowException.
				levelStringToInt = System.Convert.ToInt16( tempString );
				
			
				
				if( vesionLevel == 3)
				{
					resultValue +=  (levelStringToInt * 1000000);
				}
				else if( vesionLevel == 2)
				{
					// Minor parts are scaled to six digits by length: 2 and 20 both give 200000,
					// and 123 gives 123000.
					if(levelStringToInt < 10)
					{
						levelStringToInt = levelStringToInt * 100000;
					}
					else if( levelStringToInt < 100)
					{
						levelStringToInt = levelStringToInt * 10000;
					}
					else
					{
						levelStringToInt = levelStringToInt * 1000;							
					}
					
					resultValue += levelStringToInt;
				}
				else if( vesionLevel == 1)
				{
					// Patch parts are scaled the same way to three digits: 5 gives 500, 28 gives
					// 280, and 3-digit values are added unchanged.
					if(levelStringToInt < 10)
					{
						levelStringToInt = levelStringToInt * 100;
					}
					else if( levelStringToInt < 100)
					{
						levelStringToInt = levelStringToInt * 10;
					}
					
					
					resultValue += levelStringToInt;									
				}
				
				
				
				
				
				
				vesionLevel--;
				if( vesionLevel == 0)
				{
					break;
				}
				
				tempString = string.Empty;
				
			}
			else
			{
				tempString += version[i].ToString();
			}
		}
		
		return resultValue;
	}	
	
	
	
	
	
	/// save data key value before sign in
	public static string GetLoaclSaveString(string p_strKey)
	{
		// A key that was never saved comes back as an empty string.
		string  valueString = string.Empty;
		try
		{
			valueString = PlayerPrefs.GetString(p_strKey);

			if(valueString == string.Empty)
			{


			}
		}
		catch(PlayerPrefsException)
		{
			
			
		}
		
		return valueString;
	}

}
#endregion
