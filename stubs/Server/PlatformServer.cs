// Stand-in for the publisher platform (SOP) over HTTP: a plain HTTP/1.1 listener on 127.0.0.1 that
// the client reaches through HTTP_PROXY, so requests come in proxy form ("GET http://host/path?query
// HTTP/1.1") for any host. One request per connection; each answer is the JSON the game's SOP
// code parses, computed from the request and the stand-in's state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;
using System.Xml.Serialization;
using JALVEDOR.SOP;

namespace Server
{
	/// <summary>
	/// The platform's answers, by the last segment of the request path.
	/// </summary>
	public class PlatformServer
	{
		#region Constants

		/// <summary>
		/// The client version the platform has published; an older client is asked to update.
		/// </summary>
		public const string PUBLISHED_VERSION = "1.0.28";

		/// <summary>
		/// errCode of a refused sign-in or key check.
		/// </summary>
		public const int ERROR_REFUSED = 1;

		/// <summary>
		/// errCode of a bind to a third-party account bound to another account (the client's
		/// SopLoginAndBindHelper.HandleBindJalvedorId).
		/// </summary>
		public const int ERROR_BOUND_ELSEWHERE = 10023;

		/// <summary>
		/// code of a pay notification for an order the platform does not know (the client's
		/// SopBillManager.OnPayNotifyToJALVEDORFromSopServer).
		/// </summary>
		public const int ORDER_UNKNOWN = 1000;

		/// <summary>
		/// s_type of a Google account's bind (SopLoginAndBindHelper.OnBindThirdPartAccountRequestWithName).
		/// </summary>
		public const string GOOGLE = "googleplus";

		#endregion

		#region Variables

		private readonly TcpListener listener;
		private readonly PlatformAccounts accounts;
		private readonly object sync;
		private readonly int loginPort;
		private readonly string tableFolder;
		private readonly Dictionary<string, Func<NameValueCollection, object>> routes;

		#endregion

		#region Properties

		/// <summary>
		/// The update block of the server configuration, every value a string: maintenance and its
		/// message, the published versions and the store url, the flags and the bulletin. Lock the
		/// state to change it while the server runs.
		/// </summary>
		public Dictionary<string, string> Update { get; } = new Dictionary<string, string>
		{
			{ "isMaintain", "0" },
			{ "Message", string.Empty },
			{ "url", string.Empty },
			{ "version", PUBLISHED_VERSION },
			{ "version_prompt", PUBLISHED_VERSION },
			{ "content", string.Empty },
			{ "CashShowFlag", "1" },
			{ "RateShowFlag", "0" },
			{ "bulletin_content", string.Empty },
		};

		/// <summary>
		/// The events on show, each the strings of one event carnival row (Name, Comment, Time,
		/// RewardComment, TaskID, ImageIcon, SmallIcon, Url, Remark); the carnival is open while
		/// there is one. Lock the state to change it while the server runs.
		/// </summary>
		public List<Dictionary<string, string>> Events { get; } = new List<Dictionary<string, string>>();

		/// <summary>
		/// Raised, under the state's lock, when a paid order gives a user (the id) gems (the count).
		/// </summary>
		public event Action<long, int> Paid;

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Starts listening at once on pPort (0 for a free port).
		/// </summary>
		public PlatformServer(int pPort, PlatformAccounts pAccounts, object pSync, int pLoginPort, string pTableFolder)
		{
			accounts = pAccounts;
			sync = pSync;
			loginPort = pLoginPort;
			tableFolder = pTableFolder;
			routes = new Dictionary<string, Func<NameValueCollection, object>>
			{
				{ "server_config", ServerConfig },
				{ "event_config", EventConfig },
				{ "guest_user_login_jalvedor", GuestLogin },
				{ "google_plus_login_jalvedor", GoogleLogin },
				{ "get_iggid_by_key", IdByKey },
				{ "BindToJalvedorByKey", BindByKey },
				{ "GuestBind3rdByKey", BindByThirdKey },
				{ "CheckHasBind", CheckHasBind },
				{ "get_game_card.php", GameCards },
				{ "callback.php", PayNotify },
			};
			listener = new TcpListener(IPAddress.Loopback, pPort);
			listener.Start();
			new Thread(AcceptLoop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Stop();
		}

		#endregion

		#region Routes

		/// <summary>
		/// The update and maintenance state and the login server list: the login server stand-in.
		/// </summary>
		private object ServerConfig(NameValueCollection pQuery)
		{
			return new
			{
				Update = Update,
				LoginServer = new[] { new { IP = GameServers.HOST, PORT = loginPort.ToString() } },
			};
		}

		/// <summary>
		/// The event carnival: open with its events while there are any.
		/// </summary>
		private object EventConfig(NameValueCollection pQuery)
		{
			return new { isOpen = Events.Count > 0 ? "1" : "0", ActivityReport = Events };
		}

		/// <summary>
		/// Guest sign-in (m_guest, m_key, m_data, keep_time): the device's account id, a new access
		/// key and whether the account is bound, or a refusal when the signature does not match.
		/// </summary>
		private object GuestLogin(NameValueCollection pQuery)
		{
			string aKey;
			long aId = accounts.SignInGuest(pQuery["m_guest"] ?? string.Empty, pQuery["m_key"], pQuery["m_data"],
				long.Parse(pQuery["keep_time"]), out aKey);
			return SignedIn(aId, aKey, "signature does not match");
		}

		/// <summary>
		/// Google sign-in (m_google_plus_token: the Google account, m_guest, m_key, m_game_id, m_data,
		/// keep_time): as the guest sign-in, for the account bound to that Google account, or a
		/// refusal when none is or the signature does not match.
		/// </summary>
		private object GoogleLogin(NameValueCollection pQuery)
		{
			string aKey;
			long aId = accounts.SignInBound(pQuery["m_google_plus_token"] ?? string.Empty, GOOGLE, pQuery["m_guest"] ?? string.Empty, pQuery["m_key"],
				pQuery["m_game_id"], pQuery["m_data"], long.Parse(pQuery["keep_time"]), out aKey);
			return SignedIn(aId, aKey, "no account bound or signature does not match");
		}

		/// <summary>
		/// The answer to a sign-in: the account pId, its key pKey and whether it is bound, or the
		/// refusal pRefusal when pId is below 0.
		/// </summary>
		private object SignedIn(long pId, string pKey, string pRefusal)
		{
			if (pId < 0)
			{
				return new { errCode = ERROR_REFUSED, errStr = pRefusal };
			}
			Dictionary<string, object> aResult = new Dictionary<string, object>
			{
				{ "0", new { login = "1", iggid = pId.ToString(), access_key = pKey, hasbind = accounts.Bindings.ContainsValue(pId) ? "1" : "0" } },
			};
			return new { errCode = 0, errStr = string.Empty, result = aResult };
		}

		/// <summary>
		/// Key check (signed_key): the account of a live key, or a refusal for an unknown or
		/// expired one.
		/// </summary>
		private object IdByKey(NameValueCollection pQuery)
		{
			long aId = accounts.IdOfKey(pQuery["signed_key"]);
			if (aId == 0)
			{
				return new { errCode = ERROR_REFUSED, errStr = "key expired" };
			}
			return new { errCode = 0, errStr = string.Empty, result = new { iggid = aId.ToString() } };
		}

		/// <summary>
		/// Bind by key (signed_key, b_key, s_type, m_key, m_data): the account of a live key bound to
		/// the account b_key of the platform s_type, or a refusal when the signature does not match,
		/// the key is not live or there is no account to bind to.
		/// </summary>
		private object BindByKey(NameValueCollection pQuery)
		{
			return Bound(accounts.Bind(pQuery["signed_key"], pQuery["b_key"] ?? string.Empty, pQuery["s_type"], pQuery["m_key"], pQuery["m_data"]), pQuery["signed_key"]);
		}

		/// <summary>
		/// A guest's bind to the account it signed in with on another platform (access_key,
		/// 3rd_access_key, s_type): as the bind by key, unsigned.
		/// </summary>
		private object BindByThirdKey(NameValueCollection pQuery)
		{
			return Bound(accounts.Bind(pQuery["access_key"], pQuery["3rd_access_key"] ?? string.Empty, pQuery["s_type"]), pQuery["access_key"]);
		}

		/// <summary>
		/// The answer to a bind: the account pId bound, with its key pKey, or a refusal when pId is 0,
		/// or when it is -1, the third-party account being bound to another account.
		/// </summary>
		private static object Bound(long pId, string pKey)
		{
			if (pId == -1)
			{
				return new { errCode = ERROR_BOUND_ELSEWHERE, errStr = "bound to another account" };
			}
			if (pId == 0)
			{
				return new { errCode = ERROR_REFUSED, errStr = "nothing to bind" };
			}
			Dictionary<string, object> aResult = new Dictionary<string, object>
			{
				{ "0", new { @return = "1", iggid = pId.ToString(), access_key = pKey } },
			};
			return new { errCode = 0, errStr = string.Empty, result = aResult };
		}

		/// <summary>
		/// Bind check (m_id): whether a third-party account m_id is bound to an account, "1" or
		/// "0" in return.
		/// </summary>
		private object CheckHasBind(NameValueCollection pQuery)
		{
			Dictionary<string, object> aResult = new Dictionary<string, object>
			{
				{ "0", new { @return = accounts.IsBound(pQuery["m_id"] ?? string.Empty) ? "1" : "0" } },
			};
			return new { errCode = 0, errStr = string.Empty, result = aResult };
		}

		/// <summary>
		/// The game cards on sale for the platform p_name: the products of the game's own store
		/// list for it (Store{p_name}.xml), none if it has no list.
		/// </summary>
		private object GameCards(NameValueCollection pQuery)
		{
			List<object> aCards = new List<object>();
			string aPath = Path.Combine(tableFolder, "Store" + pQuery["p_name"] + ".xml");
			if (File.Exists(aPath))
			{
				RootStore aStore;
				using (FileStream aFile = File.OpenRead(aPath))
				{
					aStore = (RootStore)new XmlSerializer(typeof(RootStore)).Deserialize(aFile);
				}
				foreach (NodeStoreItem aItem in aStore.StoreItems)
				{
					aCards.Add(new
					{
						pc_id = aItem.AppleStoreProductId,
						pc_name = aItem.Comment,
						pc_point = aItem.Points,
						pc_type = "0",
						pc_flag = "1",
						pc_selected = "0",
						pc_credit_rate = string.Empty,
						pcc_price_usd = aItem.Price,
						pcc_price_cfg = aItem.Price,
						pc_free_point = 0,
						pcc_memo = string.Empty,
					});
				}
			}
			return aCards;
		}

		/// <summary>
		/// The store's pay notification (signed_data: the purchase's receipt, u_id: the user): the
		/// points of the product bought (StoreAndroid.xml) are paid to the user as gems. code 0, or
		/// ORDER_UNKNOWN for a product the store list does not have.
		/// </summary>
		private object PayNotify(NameValueCollection pQuery)
		{
			JsonElement aReceipt = JsonDocument.Parse(pQuery["signed_data"]).RootElement;
			string aOrder = aReceipt.GetProperty("orderId").GetString();
			string aProduct = aReceipt.GetProperty("productId").GetString();
			RootStore aStore;
			using (FileStream aFile = File.OpenRead(Path.Combine(tableFolder, "StoreAndroid.xml")))
			{
				aStore = (RootStore)new XmlSerializer(typeof(RootStore)).Deserialize(aFile);
			}
			NodeStoreItem aItem = aStore.StoreItems.Find(i => i.AppleStoreProductId == aProduct);
			if (aItem == null || Paid == null)
			{
				return new { notification_id = string.Empty, order_id = aOrder, code = ORDER_UNKNOWN, msg = "no such order" };
			}
			Paid(long.Parse(pQuery["u_id"]), int.Parse(aItem.Points));
			return new { notification_id = aOrder, order_id = aOrder, code = 0, msg = "ok" };
		}

		#endregion

		#region Private Methods

		private void AcceptLoop()
		{
			while (true)
			{
				TcpClient aClient;
				try
				{
					aClient = listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				new Thread(() => Serve(aClient)) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// Reads one request (query and, for a form post, body), answers it and closes.
		/// </summary>
		private void Serve(TcpClient pClient)
		{
			try
			{
				using (pClient)
				using (NetworkStream aStream = pClient.GetStream())
				{
					StreamReader aReader = new StreamReader(aStream, Encoding.ASCII);
					string[] aRequestLine = aReader.ReadLine().Split(' ');
					int aBodyLength = 0;
					string aHeader;
					while (!string.IsNullOrEmpty(aHeader = aReader.ReadLine()))
					{
						if (aHeader.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
						{
							aBodyLength = int.Parse(aHeader.Substring("Content-Length:".Length).Trim());
						}
					}
					char[] aBody = new char[aBodyLength];
					for (int aRead = 0; aRead < aBodyLength; )
					{
						aRead += aReader.Read(aBody, aRead, aBodyLength - aRead);
					}

					Uri aUri = new Uri(new Uri("http://" + GameServers.HOST), aRequestLine[1]);
					NameValueCollection aQuery = HttpUtility.ParseQueryString(aUri.Query);
					aQuery.Add(HttpUtility.ParseQueryString(new string(aBody)));

					Func<NameValueCollection, object> aRoute;
					string aStatus = "404 Not Found";
					string aReply = string.Empty;
					if (routes.TryGetValue(aUri.Segments[aUri.Segments.Length - 1], out aRoute))
					{
						lock (sync)
						{
							aReply = JsonSerializer.Serialize(aRoute(aQuery));
						}
						aStatus = "200 OK";
					}
					byte[] aContent = Encoding.UTF8.GetBytes(aReply);
					byte[] aHead = Encoding.ASCII.GetBytes("HTTP/1.1 " + aStatus + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: "
						+ aContent.Length + "\r\nConnection: close\r\n\r\n");
					aStream.Write(aHead, 0, aHead.Length);
					aStream.Write(aContent, 0, aContent.Length);
				}
			}
			catch (Exception aException)
			{
				Console.Error.WriteLine(aException);
			}
		}

		#endregion
	}
}
