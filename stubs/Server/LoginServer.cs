// Stand-in for the game's login server: checks the sign-in and names the game server to use.
using System;
using System.Collections.Generic;
using System.Text;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.Network;

namespace Server
{
	/// <summary>
	/// The login server's answers, by opcode.
	/// </summary>
	public class LoginServer
	{
		#region Variables

		private readonly GameState state;
		private readonly PlatformAccounts accounts;
		private readonly int gamePort;

		#endregion

		#region Properties

		public readonly Dictionary<ushort, Action<Session, IMessage>> Handlers;

		#endregion

		#region Public Methods

		public LoginServer(GameState pState, PlatformAccounts pAccounts, int pGamePort)
		{
			state = pState;
			accounts = pAccounts;
			gamePort = pGamePort;
			Handlers = new Dictionary<ushort, Action<Session, IMessage>>
			{
				{ (ushort)NetworkMsgType.MSG_CLIENT_LOGINTOL, OnLoginToLoginServer },
			};
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 502: a key the platform accepts for the id opens a session and is answered with the game
		/// server's address (504); any other is refused (533).
		/// </summary>
		private void OnLoginToLoginServer(Session pSession, IMessage pMessage)
		{
			MSG_CLIENT_LOGINTOL aRequest = NetMsg.Cast<MSG_CLIENT_LOGINTOL>(pMessage);
			string aKey = GameServers.CString(aRequest.SessionKey);
			if (!accounts.Accepts(aRequest.UserId, aKey))
			{
				pSession.Send(MsgFactory.Create<MSG_CLIENT_LOGINTOLRESP>());
				return;
			}
			state.OpenSession(aRequest.UserId, aKey);

			MSG_LOGINSERVER_VALIDATE aAnswer = MsgFactory.Create<MSG_LOGINSERVER_VALIDATE>();
			aAnswer.UserId = aRequest.UserId;
			Encoding.ASCII.GetBytes(GameServers.HOST).CopyTo(aAnswer.Ip, 0);
			aAnswer.Port = gamePort;
			pSession.Send(aAnswer);
		}

		#endregion
	}
}
