// Stand-in for the game server: signs the user in and answers each request from the user's state
// and the game's tables; the feature classes add their handlers and timers to its table.
using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Config;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.Network;

namespace Server
{
	/// <summary>
	/// The game server's answers, by opcode, and the work that ends with time. Handlers and timers
	/// run under the state's lock.
	/// </summary>
	public class GameServer
	{
		#region Constants

		/// <summary>
		/// MSG_GAMESERVER_LOGINRESP.LoginResult for a session the login server did not open.
		/// </summary>
		public const int LOGIN_REFUSED = 1;

		#endregion

		#region Variables

		public readonly GameState State;
		private readonly List<Action<UserState>> timers = new List<Action<UserState>>();
		private readonly List<Action<UserState>> initPushes = new List<Action<UserState>>();

		#endregion

		#region Properties

		public readonly Dictionary<ushort, Action<Session, IMessage>> Handlers;

		/// <summary>
		/// Raised when a building's build or upgrade completes, after the client is told.
		/// </summary>
		public event Action<UserState, BuildingState> BuildingCompleted;

		/// <summary>
		/// Raised when an attack finishes: attacker, defender (null in a mission), stars won.
		/// </summary>
		public event Action<UserState, UserState, int> BattleFinished;

		#endregion

		#region Public Methods

		public GameServer(GameState pState)
		{
			State = pState;
			Handlers = new Dictionary<ushort, Action<Session, IMessage>>
			{
				{ (ushort)NetworkMsgType.MSG_CLIENT_LOGINTOG, OnLoginToGameServer },
				{ (ushort)NetworkMsgType.MSG_REQUEST_ACTIVE, OnActive },
				{ (ushort)NetworkMsgType.MSG_REQUEST_PLAYERINFO, OnPlayerInfo },
			};
			On<MSG_REQUEST_CLIENTINITOVER>(OnClientInitOver);
			new Buildings(this);
			new Army(this);
			new Heroes(this);
			new Magic(this);
			new Battles(this);
			new Arena(this);
			new Social(this);
			new Rewards(this);
		}

		/// <summary>
		/// Adds the handler of request T, called for a signed-in connection with its user.
		/// </summary>
		public void On<T>(Action<UserState, T> pHandler) where T : BaseMsg
		{
			Handlers[MsgRegistry.GetTypeId(typeof(T))] = (Session pSession, IMessage pMessage) =>
			{
				UserState aUser;
				if (pSession.UserId != 0 && State.Users.TryGetValue(pSession.UserId, out aUser))
				{
					pHandler(aUser, NetMsg.Cast<T>(pMessage));
				}
			};
		}

		/// <summary>
		/// Adds work Tick runs for every user: what ends by the clock completes there.
		/// </summary>
		public void OnTick(Action<UserState> pTimer)
		{
			timers.Add(pTimer);
		}

		/// <summary>
		/// Adds what the user is sent once the client has taken in its role (MSG_REQUEST_CLIENTINITOVER).
		/// </summary>
		public void OnInitOver(Action<UserState> pPush)
		{
			initPushes.Add(pPush);
		}

		/// <summary>
		/// Completes the work of every user that has ended by the clock.
		/// </summary>
		public void Tick()
		{
			foreach (UserState aUser in State.Users.Values.ToList())
			{
				foreach (Action<UserState> aTimer in timers)
				{
					aTimer(aUser);
				}
			}
		}

		/// <summary>
		/// Sends pMessage to the user if online.
		/// </summary>
		public void Send(UserState pUser, BaseMsg pMessage)
		{
			Session aSession = State.SessionOf(pUser.UserId);
			if (aSession != null)
			{
				aSession.Send(pMessage);
			}
		}

		/// <summary>
		/// Sends the user's totals of the given kinds of money.
		/// </summary>
		public void Money(UserState pUser, params MoneyType[] pTypes)
		{
			foreach (MoneyType aType in pTypes.Distinct())
			{
				Send(pUser, BaseMessages.Money(State, pUser, aType));
			}
		}

		public void OnBuildingCompleted(UserState pUser, BuildingState pBuilding)
		{
			if (BuildingCompleted != null)
			{
				BuildingCompleted(pUser, pBuilding);
			}
		}

		public void OnBattleFinished(UserState pAttacker, UserState pDefender, int pStars)
		{
			if (BattleFinished != null)
			{
				BattleFinished(pAttacker, pDefender, pStars);
			}
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 503: the session the login server opened for this id and key signs the connection in
		/// (a new user gets the starter base; an attack left by a lost connection is over);
		/// anything else is refused.
		/// </summary>
		private void OnLoginToGameServer(Session pSession, IMessage pMessage)
		{
			MSG_CLIENT_LOGINTOG aRequest = NetMsg.Cast<MSG_CLIENT_LOGINTOG>(pMessage);
			MSG_GAMESERVER_LOGINRESP aAnswer = MsgFactory.Create<MSG_GAMESERVER_LOGINRESP>();
			if (State.IsSessionOpen(aRequest.UserId, GameServers.CString(aRequest.SessionKey)))
			{
				pSession.UserId = aRequest.UserId;
				State.GetOrCreateUser(aRequest.UserId).Battle = null;
				State.SignIn(aRequest.UserId, pSession);
			}
			else
			{
				aAnswer.LoginResult = LOGIN_REFUSED;
			}
			pSession.Send(aAnswer);
		}

		/// <summary>
		/// 1003, the keep-alive: answered with the same opcode, which the client's registry knows,
		/// so its pinger counts the answer as traffic.
		/// </summary>
		private void OnActive(Session pSession, IMessage pMessage)
		{
			pSession.Send(MsgFactory.Create<MSG_REQUEST_ACTIVE>());
		}

		/// <summary>
		/// 1005, on a signed-in connection: a new day's login is counted and earns the daily login
		/// reward again; then the user's role, heroes, buildings, each barrack's soldiers and the
		/// soldier levels, in the order the client's loading needs them.
		/// </summary>
		private void OnPlayerInfo(Session pSession, IMessage pMessage)
		{
			MSG_REQUEST_PLAYERINFO aRequest = NetMsg.Cast<MSG_REQUEST_PLAYERINFO>(pMessage);
			UserState aUser;
			if (pSession.UserId == 0 || !State.Users.TryGetValue(aRequest.UserId, out aUser))
			{
				return;
			}
			if (aUser.LastLoginDay != State.Day)
			{
				aUser.ContinueLoginDay = aUser.LastLoginDay == State.Day - 1 ? aUser.ContinueLoginDay + 1 : 1;
				aUser.LastLoginDay = State.Day;
				uint aLogin = 1u << (int)ItemProductId.Login;
				aUser.CashRewardInfo = (aUser.CashRewardInfo & ~(aLogin << 16)) | aLogin;
			}
			pSession.Send(BaseMessages.RoleInfo(State, aUser));
			pSession.Send(BaseMessages.HeroInfo(State, aUser));
			foreach (MSG_RESP_BUILDINFO aPart in BaseMessages.BuildInfo(State, aUser, true))
			{
				pSession.Send(aPart);
			}
			foreach (BuildingState aBuilding in aUser.Buildings)
			{
				if (aBuilding.BuildingId == (int)JALVEDOR.CCMafia.Data.BuildingDataBag.BuildingType.Barrack)
				{
					pSession.Send(BaseMessages.SoldierInfo(aUser, aBuilding.IndexId, 0, aBuilding.Soldiers));
				}
			}
			pSession.Send(BaseMessages.SoldierLevel(State, aUser));
		}

		/// <summary>
		/// 1016: the client has its role; the rest of the user's state follows.
		/// </summary>
		private void OnClientInitOver(UserState pUser, MSG_REQUEST_CLIENTINITOVER pRequest)
		{
			foreach (Action<UserState> aPush in initPushes)
			{
				aPush(pUser);
			}
		}

		#endregion
	}
}
