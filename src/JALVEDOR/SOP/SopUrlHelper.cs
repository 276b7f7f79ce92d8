/*
 * Builds the web addresses the game client uses for configuration, login, account binding,
 * support, payment and news, and compares the local build version with a version string from the
 * server. One shared instance comes from getInstance. Its constructor copies the game id and
 * device type from SopGameProperty, and most URL methods splice those copies into fixed host
 * paths. Other methods read SopGameProperty.Instance each time they run, so the signed key, player
 * id, name and game info reflect that object's state at call time. Callers set deviceName and the
 * public version fields from outside.
 */
using System;

namespace JALVEDOR.SOP
{
	public class SopUrlHelper
	{
		/*上线版本使用的环境*/
		private string m_gameId;
		private string deviceOS;
		/// <summary>
		/// Not assigned in this class. Until a caller sets it, dev_ver and the deviceOS part of
		/// game_info format as empty text, because string.Format writes a null argument as empty.
		/// </summary>
		public string deviceName;

		/// <summary>
		/// Sent as the l query value by the service-center and online-submit addresses.
		/// </summary>
		public const string strCurLanuage = "en";
		/// <summary>
		/// bCompareVersion splits this on dots and converts each part to an int, so it must stay in
		/// a numeric dotted form like 1.0.5.
		/// </summary>
		public string strGameVerion = "1.0.5";

		//***********************Value***********************************************
		//version	
		public int curVersion = 0;
		public bool maintain = false;
		public int versionCode = 0;				
		public int minVersion;
		public string maintainMessage;
		public string versionStr;
		public string updateUrl;
		public string content;

		/// <summary>
		/// Reads both values once, so later changes to SopGameProperty.GameId or PlayerDeviceType
		/// do not reach an instance that already exists.
		/// </summary>
		public SopUrlHelper()
		{
			m_gameId = SopGameProperty.GameId;
			deviceOS = SopGameProperty.PlayerDeviceType;
		}
		/// <summary>
		/// Filled on the first getInstance call. The constructor is public, so separate instances
		/// can still be created.
		/// </summary>
		static SopUrlHelper m_Instance = null;
		/// <summary>
		/// Returns true only when the server version is strictly newer than strGameVerion. It
		/// compares up to three dot-separated numeric parts from the left.
		/// </summary>
		public bool bCompareVersion(string strVersion)
		{
			// An empty server string counts as not newer.
			if(strVersion == string.Empty)
				return false;

			string strLocalVersion = strGameVerion;
			// Both arrays start at zero, so a short string such as "2" compares as 2.0.0. Parts
			// beyond the third are dropped by the break below.
			int[] iLocalVersion = new int[3];
			int[] iServerVersion = new int[3];

			string[] strVersions = strLocalVersion.Split('.');
			int ii = 0;
			foreach (string strTemp in strVersions)
			{
				if (ii >= 3 || ii < 0)
				{
					break;
				}
				// Convert.ToInt32 throws FormatException on a part that is not an integer, such as
				// "5b", so malformed input ends the call with an exception rather than false.
				iLocalVersion[ii] = Convert.ToInt32(strTemp);
				++ii;
			}

			string[] strServerVersion = strVersion.Split('.');
			int jj = 0;
			foreach (string strTemp in strServerVersion)
			{
				if (jj >= 3 || jj < 0)
				{
					break;
				}
				iServerVersion[jj] = Convert.ToInt32(strTemp);
				++jj;
			}

			bool bRet = false;
			// The first unequal part decides the result. With local 1.0.5 and server 1.1.0, part 0
			// ties and part 1 has 0 < 1, so the result is true. With server 1.0.4, part 2 has 5 >
			// 4, so the loop stops and returns false. Equal versions return false.
			for (int i = 0; i < 3; ++i)
			{
				if (iLocalVersion[i] < iServerVersion[i])
				{
					bRet = true;
					break;
				}
				if (iLocalVersion[i] > iServerVersion[i])
				{
					break;
				}
			}
			return bRet;
		}
		//singleton class
		public static SopUrlHelper getInstance()
		{
			// The first call constructs the instance, which also fixes the game id and device type
			// it will use from then on.
			if (m_Instance == null) {
				m_Instance = new SopUrlHelper();
			}
			return m_Instance;
		}
		public string getVersionStr()
		{
			return strGameVerion;
		}
		//FunctionsHosts***************************************************
		/// <summary>
		/// Maintanceurl
		/// </summary>
		/// <returns>The maintance URL.</returns>
		/// <param name="pIdIndex">P identifier index.</param>
		public string getMaintanceUrl(int pIdIndex)
		{
			string result =string.Empty;
			// Indexes 0, 1 and 2 pick one of three hosts for server_config. Any other value, such
			// as -1 or 3, falls back to the same host as case 0.
			switch(pIdIndex)
			{
			case 0:
				result = string.Format("http://config-sg.gamehost.example/appconf/{0}/server_config", m_gameId);
				break;
			case 1:
				result = string.Format("http://cdn.gamehost.example/appconf/{0}/server_config", m_gameId);
				break;
			case 2:
				result = string.Format("http://config.gamehost.example/appconf/{0}/server_config", m_gameId);
				break;
			default:
				result = string.Format("http://config-sg.gamehost.example/appconf/{0}/server_config", m_gameId);
				break;
			}
			return result;
		}
		/// <summary>
		///	ApppromotionHost
		/// </summary>
		public string getAppPromotionUrl()
		{
			// The mac value comes from SopMessageNotification.Instance.GetID(), and the platform
			// is always android in this address.
			string result = string.Format("http://app-promotion.gamehost.example/app-install/client-api.php?gid={0}&uid={1}&platform=android&mac={2}&action=fetch-promotion", m_gameId, SopGameProperty.Instance.JalvedorId, SopMessageNotification.Instance.GetID());
			return result;
		}
		/// <summary>
		/// EventCarinamalHost
		/// </summary>
		public string getEventCarnivalUrl(int pIdIndex)
		{
			string result =string.Empty;
			// Uses the same index-to-host mapping as getMaintanceUrl, but requests event_config.
			switch(pIdIndex)
			{
			case 0:
				result = string.Format("http://config-sg.gamehost.example/appconf/{0}/event_config", m_gameId);
				break;
			case 1:
				result = string.Format("http://cdn.gamehost.example/appconf/{0}/event_config", m_gameId);
				break;
			case 2:
				result = string.Format("http://config.gamehost.example/appconf/{0}/event_config", m_gameId);
				break;
			default:
				result = string.Format("http://config-sg.gamehost.example/appconf/{0}/event_config", m_gameId);
				break;
			}
			return result;
		}	

		public string getAdxCollectUrl(string pAdxRefrera)
		{
			string result = string.Empty;
			result = string.Format("http://collect.gamehost.example/adlog.php?g_id={0}&userid={1}&channel={2}", m_gameId, SopGameProperty.Instance.JalvedorId, pAdxRefrera);
			return result;
		}
		public string getEmail()
		{
			return "Email: support@gamehost.example";
		}
		public string getLiveSupportInLoginUrl()
		{
			// All five values are read from SopGameProperty.Instance at call time and inserted
			// without escaping.
			string result = string.Format ("http://goto.gamehost.example/game/livechat/{0}?signed_key={1}&uid={2}&username={3}&game_info={4}", 
				m_gameId, SopGameProperty.Instance.SignedKey, SopGameProperty.Instance.JalvedorId, SopGameProperty.Instance.Name, SopGameProperty.Instance.GameInfo);
			return result;
		}	
		public string getLiveSupportInShopUrl()
		{
			string result = string.Format("http://goto.gamehost.example/game/livechat/{0}/payment?signed_key={1}&uid={2}&username={3}&game_info={4}", 
				m_gameId, SopGameProperty.Instance.SignedKey, SopGameProperty.Instance.JalvedorId, SopGameProperty.Instance.Name, SopGameProperty.Instance.GameInfo);
			return result;
		}
		public string getForumLinkUrl()
		{
			string result = string.Format("http://goto.gamehost.example/game/forum/{0}?signed_key={1}", m_gameId, SopGameProperty.Instance.SignedKey);
			return result;
		}
		public string getTicketSystemUrl()
		{
			// Here dev_ver, game_ver and l come from SopGameProperty.Instance. getServiceCenterUrl
			// builds the same path from deviceName, strGameVerion and strCurLanuage instead.
			string result = string.Format("http://goto.gamehost.example/game/service/{0}?signed_key={1}&mobile=1&dev_ver={2}&game_ver={3}&l={4}&login", m_gameId,
				SopGameProperty.Instance.SignedKey, SopGameProperty.Instance.DeviceModel, SopGameProperty.Instance.Version, SopGameProperty.Instance.Language);
			return result;
		}
		public string getTermsofServiceUrl()
		{
			string result = "http://www.gamehost.example/member/agreement.php";
			return result;
		}
		public string getPrivacyPolicyUrl()
		{
			string result = "http://www.gamehost.example/about/privacy_policy.php";
			return result;
		}
		public string getServerInfoUrl()
		{
			string result = string.Empty;
			result = "http://api.gamehost.example/handset-server.php?gid=" + m_gameId;
			return result;
		}
		public string getProductsInfoUrl()
		{
			string result = string.Empty;
			// p_name is the device type captured in the constructor. getPromotionInfoUrl asks the
			// same endpoint with p_name fixed to android.
			result = "http://pay.gamehost.example/api/get_game_card.php?g_id=" + m_gameId + "&p_name="+deviceOS;
			return result;
		}
		public string getWebSaleInfoUrl()
		{
			string result = string.Empty;
			result = "http://api-news.gamehost.example/api/get_game_ios_news.php?g_id=" + m_gameId;
			return result;
		}
		public string getPromotionInfoUrl()
		{
			string result = string.Empty;
			result = "http://pay.gamehost.example/api/get_game_card.php?g_id="+m_gameId+"&p_name=android";
			return result;
		}
		public string getNewsUrl()
		{
			string accessKey = string.Empty;
			return string.Format("http://api.gamehost.example/event/index.php?g_id={0}&signed_key={1}", m_gameId, accessKey);
		}
		public string getLoginLiveSupportUrl()
		{
			string accessKey = string.Empty;
			long jalvedorID = 0;
			string userName = string.Empty;
			// game_info is assembled inline. With deviceName set to "Pixel", it becomes
			// "GameVersion:1.0.5,deviceOS:Pixel".
			return string.Format("http://goto.gamehost.example/game/livechat/{0}?signed_key={1}&uid={2}&username={3}&game_info={4}", m_gameId, accessKey, jalvedorID, userName, "GameVersion:" + getVersionStr() + ",deviceOS:" + deviceName);

		}
		public string getShopLiveSupportUrl()
		{
			string accessKey = string.Empty;
			long jalvedorID = 0;
			string userName = string.Empty;
			return string.Format("http://goto.gamehost.example/game/livechat/{0}/payment?signed_key={1}&uid={2}&username={3}&game_info={4}", m_gameId, accessKey, jalvedorID,userName, "GameVersion:" + getVersionStr() + ",deviceOS:" + deviceName);
		}
		public string getServiceCenterUrl()
		{
			string accessKey = string.Empty;
			return string.Format("http://goto.gamehost.example/game/service/{0}?signed_key={1}&mobile=1&dev_ver={2}&game_ver={3}&l={4}&login",
				m_gameId, accessKey, deviceName, getVersionStr(), strCurLanuage);	
		}
		public string getPayLiveSupportUrl()
		{
			string accessKey = string.Empty;
			long jalvedorID = 0;
			// The same local id value fills both username and uid.
			return string.Format("http://livechat.gamehost.example/mobile/livesupport.php?id=141&username={0}&uid={1}&signed_key={2}", jalvedorID, jalvedorID, accessKey);
		}
		public string getBindGuestToGoogleUrl(long iggid,string googleToken)
		{
			string accessKey = SopGameProperty.Instance.SignedKey;
			// The signed key is read at call time, the Google token goes into 3rd_access_key, and
			// s_type is always GooglePlus.
			return string.Format("http://cgi.gamehost.example:9000/public/GuestBind3rdByKey?access_key={0}&3rd_access_key={1}&s_type=GooglePlus&m_game_id={2}", accessKey, googleToken, m_gameId);
		}
		public string getJalvedorRegisterUrl(String pUserName, String pPass, String pPass2,string pEmail)
		{
			// Each user-entered value passes through Uri.EscapeDataString, so characters such as
			// &, = or spaces in a name or password cannot split the query string.
			return string.Format("http://cgi.gamehost.example:9000/public/jalvedor_register?m_name={0}&m_pass={1}&m_pass2={2}&email={3}", Uri.EscapeDataString(pUserName), Uri.EscapeDataString(pPass), Uri.EscapeDataString(pPass2), Uri.EscapeDataString(pEmail));
		}
		/// <summary>
		/// IGG账户登录获取iggid
		/// </summary>
		public string getJalvedorLoginUrl(String pUserName, String pPass)
		{
			return string.Format("http://cgi.gamehost.example:9000/public/jalvedor_login?m_name={0}&m_pass={1}&m_game_id={2}", Uri.EscapeDataString(pUserName), Uri.EscapeDataString(pPass), m_gameId);
		}
		/// <summary>
		/// get jalvedor_guest attributes for login
		/// </summary>
		public string getAnonymousLoginUrl(String m_guest, String m_key, String m_data, String m_device_type,String m_game_id, String keep_time)
		{
			return string.Format("http://cgi.gamehost.example:9000/public/guest_user_login_jalvedor?m_guest={0}&m_key={1}&m_data={2}&m_device_type={3}&m_game_id={4}&keep_time={5}"
				, m_guest, m_key, m_data, m_device_type, m_gameId, keep_time);
		}
		/// <summary>
		/// gc_login
		/// </summary>
		public string getGameCenterLoginUrl(String m_apple, String m_guest, String m_key, String m_data, String m_device_type,String m_gameId, String keep_time)
		{
			// The parameter named m_gameId hides the field, so the caller's game id goes into the
			// URL here.
			return string.Format("http://cgi.gamehost.example:9000/public/apple_game_center_login_jalvedor?m_apple={0}&m_guest={1}&m_key={2}&m_data={3}&m_device_type={4}&m_game_id={5}&keep_time={6}"
				, m_apple, m_guest, m_key, m_data, m_device_type,m_gameId, keep_time);
		}
		public string getGooglePlayLoginUrl(string m_google_plus_token, string m_guest, string m_key, string m_data, string m_device_type,string m_game_id, string keep_time)
		{
			// The placeholders {5} and {4} are swapped in both the template and the argument list.
			// As a result, m_device_type still lands in the m_device_type slot and the field
			// m_gameId lands in m_game_id.
			return string.Format("http://cgi.gamehost.example:9000/public/google_plus_login_jalvedor?m_google_plus_token={0}&m_guest={1}&m_key={2}&m_data={3}&m_device_type={5}&m_game_id={4}&keep_time={6}",
				m_google_plus_token, m_guest, m_key, m_data,m_gameId, m_device_type, keep_time);
		}
		/// <summary>
		/// bind a guest user to jalvedor acount
		/// </summary>
		public string getBindToJalvedorByKey(String signed_key, String b_key, String s_type, String m_key, String m_data)
		{
			return string.Format("http://cgi.gamehost.example:9000/public/BindToJalvedorByKey?signed_key={0}&b_key={1}&s_type={2}&m_key={3}&m_data={4}", signed_key, b_key, s_type, m_key, m_data);
		}
		/// <summary>
		/// bind guest user to other platform acount
		/// </summary>
		public string getGuestBindToJalvedorByThirdKey(String signed_key, String third_access_key, String s_type)
		{
			// Same endpoint as getBindGuestToGoogleUrl, but here the caller supplies the signed
			// key and s_type.
			return string.Format("http://cgi.gamehost.example:9000/public/GuestBind3rdByKey?access_key={0}&3rd_access_key={1}&s_type={2}&m_game_id={3}", signed_key, third_access_key, s_type, m_gameId);
		}
		public string getJalvedorIdByThirdPartId(String pThirdPartId, String pPlatformType)
		{
			return string.Format("http://cgi.gamehost.example:9000/public/GetMIDBy3rdId?b_key={0}&s_type={1}",pThirdPartId, pPlatformType);
		}
		public string checkHasBindByThirdPartIdAndGameId(String pThirdPartId, String pGameId)
		{
			return string.Format("http://cgi.gamehost.example:9000/public/CheckHasBind?m_id={0}&m_game_id ={1}", pThirdPartId, pGameId);
		}
		public string getCheckingAccessKeyIsExpired(string pAccessKey)
		{
			return string.Format("http://cgi.gamehost.example:9000/iggaccount/get_iggid_by_key?signed_key={0}", pAccessKey);
		}

		public string getPlatformType() {
			string type = string.Empty;
			// Always returns "guest".
			type = "guest";
			return type;
		}

		public string getBuyNotifyUrl()
		{
			string url = string.Empty;
			url = "http://billing.gamehost.example/android/callback.php?gameid="+m_gameId;

			return url;
		}

		public string getTermsOfGameForumUrl()
		{
			string accessKey = string.Empty;
			return string.Format("http://goto.gamehost.example/game/forum/{0}?signed_key={1}", m_gameId, accessKey);
		}
		public string getTermsOfFacebookUrl()
		{
			return "https://www.facebook.com/ExampleGamePage";
		}
		public string getOnlineServiceUrl()
		{
			string accessKey = string.Empty;
			// Matches getServiceCenterUrl. It reads strGameVerion directly, which gives the same
			// value that getVersionStr returns.
			return string.Format("http://goto.gamehost.example/game/service/{0}?signed_key={1}&mobile=1&dev_ver={2}&game_ver={3}&l={4}&login",
				m_gameId, accessKey, deviceName, strGameVerion, strCurLanuage);
		}
		public string getOnlineSubmitUrl()
		{
			string accessKey=string.Empty;

			return string.Format("http://service.gamehost.example/?login&gid={0}&signed_key={1}&dev_ver={2}&game_ver={3}&l={4}", m_gameId, accessKey, deviceName, getVersionStr(), strCurLanuage);
		}
		public string getLuntanUrl()
		{
			string accessKey = string.Empty;
			return string.Format("http://goto.gamehost.example/game/forum/{0}?signed_key={1}", m_gameId, accessKey);
		}
		public string getHelpEmail()
		{
			return "help@gamehost.example";
		}

		public string getEventUrl()
		{
			return "http://events.gamehost.example/event/";
		}
		public string getAnnouncementUrl()
		{
			return "http://events.gamehost.example/event/?action=notice";
		}
		public string getMaintenanceUrl()
		{
			// Produces the same address as getMaintanceUrl(2).
			return string.Format("http://config.gamehost.example/appconf/{0}/server_config", m_gameId);
		}
		public string getShopPromotionUrl()
		{
			string device = deviceOS;
			// Matches getProductsInfoUrl: p_name is the device type captured in the constructor.
			return string.Format("http://pay.gamehost.example/api/get_game_card.php?g_id={0}&p_name={1}", m_gameId, device);
		}
	}
}
