// Stand-in for the game's servers, all on 127.0.0.1: the login server and the game server over TCP
// and the publisher platform (SOP) over HTTP, sharing one in-memory state. Used by Program and,
// in-process, by the tests.
using System.IO;
using System.Text;
using System.Threading;

namespace Server
{
	/// <summary>
	/// Starts and stops the three servers; their state is open to the caller.
	/// </summary>
	public class GameServers
	{
		#region Constants

		/// <summary>
		/// The address every server listens on and names.
		/// </summary>
		public const string HOST = "127.0.0.1";

		/// <summary>
		/// How often the game server completes the work that has ended, in milliseconds.
		/// </summary>
		private const int TICK_MS = 1000;

		#endregion

		#region Variables

		private MessageListener loginListener;
		private MessageListener gameListener;
		private PlatformServer platformServer;
		private GameServer gameServer;
		private Timer ticker;

		#endregion

		#region Properties

		/// <summary>
		/// The users the game server keeps; lock it while the servers run.
		/// </summary>
		public GameState State { get; private set; }

		/// <summary>
		/// The platform's accounts; lock State while the servers run.
		/// </summary>
		public PlatformAccounts Accounts { get; private set; }

		/// <summary>
		/// The platform; lock State while the servers run.
		/// </summary>
		public PlatformServer Platform
		{
			get { return platformServer; }
		}

		/// <summary>
		/// The game server, whose events tell of work done elsewhere (a battle won).
		/// </summary>
		public GameServer Game
		{
			get { return gameServer; }
		}

		public int LoginPort
		{
			get { return loginListener.Port; }
		}

		public int GamePort
		{
			get { return gameListener.Port; }
		}

		public int HttpPort
		{
			get { return platformServer.Port; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Reads the game's tables and starts listening; a port of 0 takes a free one. With
		/// pRealTime the game server's clock follows real time; without, only AdvanceClock moves it.
		/// </summary>
		public void Start(int pLoginPort, int pGamePort, int pHttpPort, bool pRealTime = true)
		{
			string aTableFolder = Path.Combine(UnityEngine.Application.streamingAssetsPath, "GameData", "Xmls");
			State = new GameState(aTableFolder);
			Accounts = new PlatformAccounts();
			gameServer = new GameServer(State);
			gameListener = new MessageListener(pGamePort, gameServer.Handlers, State);
			loginListener = new MessageListener(pLoginPort, new LoginServer(State, Accounts, GamePort).Handlers, State);
			platformServer = new PlatformServer(pHttpPort, Accounts, State, LoginPort, aTableFolder);
			platformServer.Paid += (long pUserId, int pGems) =>
			{
				UserState aUser;
				if (State.Users.TryGetValue(pUserId, out aUser))
				{
					aUser.Gems += pGems;
					gameServer.Money(aUser, MoneyType.Gems);
				}
			};
			if (pRealTime)
			{
				long aLastTick = GameState.Now();
				ticker = new Timer((object pTimerState) =>
				{
					long aNow = GameState.Now();
					AdvanceClock(aNow - aLastTick);
					aLastTick = aNow;
				}, null, TICK_MS, TICK_MS);
			}
		}

		/// <summary>
		/// Moves the game server's clock on by pSeconds and completes the work that has ended by
		/// then, sending its messages before returning.
		/// </summary>
		public void AdvanceClock(long pSeconds)
		{
			lock (State)
			{
				State.Advance(pSeconds);
				gameServer.Tick();
			}
		}

		public void Stop()
		{
			if (ticker != null)
			{
				ticker.Dispose();
			}
			platformServer.Stop();
			loginListener.Stop();
			gameListener.Stop();
		}

		/// <summary>
		/// The text of a zero-terminated byte field of a message.
		/// </summary>
		public static string CString(byte[] pBytes)
		{
			return Encoding.UTF8.GetString(pBytes, 0, JALVEDOR.Text.GetCStringSize(pBytes));
		}

		#endregion
	}
}
