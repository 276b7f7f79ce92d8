// Stand-in for the game server: signs the user in and answers each request from the user's state
// and the game's tables.
using System;
using System.Collections.Generic;
using System.Text;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.Network;

namespace Server
{
	/// <summary>
	/// The game server's answers, by opcode. Durations go out as seconds from now.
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

		private readonly GameState state;

		#endregion

		#region Properties

		public readonly Dictionary<ushort, Action<Session, IMessage>> Handlers;

		#endregion

		#region Public Methods

		public GameServer(GameState pState)
		{
			state = pState;
			Handlers = new Dictionary<ushort, Action<Session, IMessage>>
			{
				{ (ushort)NetworkMsgType.MSG_CLIENT_LOGINTOG, OnLoginToGameServer },
				{ (ushort)NetworkMsgType.MSG_REQUEST_ACTIVE, OnActive },
				{ (ushort)NetworkMsgType.MSG_REQUEST_PLAYERINFO, OnPlayerInfo },
			};
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 503: the session the login server opened for this id and key signs the connection in
		/// (a new user gets the starter base); anything else is refused.
		/// </summary>
		private void OnLoginToGameServer(Session pSession, IMessage pMessage)
		{
			MSG_CLIENT_LOGINTOG aRequest = NetMsg.Cast<MSG_CLIENT_LOGINTOG>(pMessage);
			MSG_GAMESERVER_LOGINRESP aAnswer = MsgFactory.Create<MSG_GAMESERVER_LOGINRESP>();
			if (state.IsSessionOpen(aRequest.UserId, GameServers.CString(aRequest.SessionKey)))
			{
				pSession.UserId = aRequest.UserId;
				state.GetOrCreateUser(aRequest.UserId);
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
		/// 1005, on a signed-in connection: the user's role, heroes, buildings, each barrack's
		/// soldiers and the soldier levels, in the order the client's loading needs them.
		/// </summary>
		private void OnPlayerInfo(Session pSession, IMessage pMessage)
		{
			MSG_REQUEST_PLAYERINFO aRequest = NetMsg.Cast<MSG_REQUEST_PLAYERINFO>(pMessage);
			UserState aUser;
			if (pSession.UserId == 0 || !state.Users.TryGetValue(aRequest.UserId, out aUser))
			{
				return;
			}
			long aNow = GameState.Now();
			pSession.Send(RoleInfo(aUser, aNow));
			pSession.Send(HeroInfo(aUser, aNow));
			foreach (MSG_RESP_BUILDINFO aPart in BuildInfo(aUser, aNow))
			{
				pSession.Send(aPart);
			}
			foreach (BuildingState aBuilding in aUser.Buildings)
			{
				if (aBuilding.BuildingId == (int)BuildingDataBag.BuildingType.Barrack)
				{
					pSession.Send(SoldierInfo(aUser, aBuilding.IndexId));
				}
			}
			pSession.Send(SoldierLevel(aUser));
		}

		#endregion

		#region Messages

		private static MSG_DBSERVER_ROLEINFO RoleInfo(UserState pUser, long pNow)
		{
			MSG_DBSERVER_ROLEINFO aMessage = MsgFactory.Create<MSG_DBSERVER_ROLEINFO>();
			aMessage.UserId = pUser.UserId;
			Encoding.UTF8.GetBytes(pUser.Name).CopyTo(aMessage.Name, 0);
			aMessage.Credit = pUser.Gems;
			aMessage.Money = pUser.Gold;
			aMessage.HonorPoint = pUser.Honor;
			aMessage.Crystal = pUser.Mana;
			aMessage.HeroChip = pUser.Shards;
			aMessage.BuildingQueue = pUser.Workers;
			aMessage.EctypeNum = pUser.MissionCount;
			aMessage.ServerTime = (uint)pNow;
			return aMessage;
		}

		private static MSG_RESP_HEROINFO HeroInfo(UserState pUser, long pNow)
		{
			MSG_RESP_HEROINFO aMessage = MsgFactory.Create<MSG_RESP_HEROINFO>();
			aMessage.UserId = pUser.UserId;
			aMessage.DataLen = pUser.Heroes.Count;
			for (int i = 0; i < pUser.Heroes.Count; ++i)
			{
				HeroState aHero = pUser.Heroes[i];
				aMessage.Data[i].Exp = aHero.Exp;
				aMessage.Data[i].SkillExp = aHero.SkillExp;
				aMessage.Data[i].DeathEndTime = (uint)Math.Max(0, aHero.DeathEnd - pNow);
				aMessage.Data[i].HeroId = (short)aHero.HeroId;
				aMessage.Data[i].IndexId = (byte)aHero.IndexId;
				aMessage.Data[i].TalentId = (byte)aHero.TalentId;
			}
			return aMessage;
		}

		/// <summary>
		/// The buildings in parts of as many as a message holds, the last part marked by EndFlag;
		/// the town hall, built first, leads the first part.
		/// </summary>
		private static List<MSG_RESP_BUILDINFO> BuildInfo(UserState pUser, long pNow)
		{
			List<MSG_RESP_BUILDINFO> aParts = new List<MSG_RESP_BUILDINFO>();
			int aStart = 0;
			do
			{
				MSG_RESP_BUILDINFO aMessage = MsgFactory.Create<MSG_RESP_BUILDINFO>();
				aMessage.UserId = pUser.UserId;
				aMessage.DataLen = Math.Min(aMessage.Data.Length, pUser.Buildings.Count - aStart);
				for (int i = 0; i < aMessage.DataLen; ++i)
				{
					BuildingState aBuilding = pUser.Buildings[aStart + i];
					aMessage.Data[i].SpareTime = (int)Math.Max(0, aBuilding.WorkEnd - pNow);
					aMessage.Data[i].Storage = aBuilding.Storage;
					aMessage.Data[i].PosX = (ushort)aBuilding.PosX;
					aMessage.Data[i].PosY = (ushort)aBuilding.PosY;
					aMessage.Data[i].IndexId = (ushort)aBuilding.IndexId;
					aMessage.Data[i].BuildingId = (byte)aBuilding.BuildingId;
					aMessage.Data[i].LevelId = (byte)aBuilding.Level;
				}
				aStart += aMessage.DataLen;
				aMessage.EndFlag = aStart >= pUser.Buildings.Count ? 1 : 0;
				aParts.Add(aMessage);
			}
			while (aStart < pUser.Buildings.Count);
			return aParts;
		}

		/// <summary>
		/// A barrack's whole list of soldiers (Type 0).
		/// </summary>
		private static MSG_RESP_SOLDIERINFO SoldierInfo(UserState pUser, int pBarrackIndexId)
		{
			MSG_RESP_SOLDIERINFO aMessage = MsgFactory.Create<MSG_RESP_SOLDIERINFO>();
			aMessage.UserId = pUser.UserId;
			aMessage.BuildingIndexId = pBarrackIndexId;
			Dictionary<int, int> aSoldiers;
			if (pUser.BarrackSoldiers.TryGetValue(pBarrackIndexId, out aSoldiers))
			{
				foreach (KeyValuePair<int, int> aSoldier in aSoldiers)
				{
					aMessage.Data[aMessage.DataLen].Id = (ushort)aSoldier.Key;
					aMessage.Data[aMessage.DataLen].Num = (ushort)aSoldier.Value;
					++aMessage.DataLen;
				}
			}
			return aMessage;
		}

		/// <summary>
		/// The soldier levels; UpgradeSoldierId -1 as no upgrade runs.
		/// </summary>
		private static MSG_RESP_SOLDIERLEVEL SoldierLevel(UserState pUser)
		{
			MSG_RESP_SOLDIERLEVEL aMessage = MsgFactory.Create<MSG_RESP_SOLDIERLEVEL>();
			aMessage.UserId = pUser.UserId;
			aMessage.UpgradeSoldierId = -1;
			foreach (KeyValuePair<int, int> aLevel in pUser.SoldierLevels)
			{
				aMessage.Data[aMessage.DataLen].SoldierId = (ushort)aLevel.Key;
				aMessage.Data[aMessage.DataLen].Level = (byte)aLevel.Value;
				++aMessage.DataLen;
			}
			return aMessage;
		}

		#endregion
	}
}
