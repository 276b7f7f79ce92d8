// Stand-in for the game server: naming the role, the tutorial progress, world and private chat,
// friends and their status, rankings, and the mailbox of battle reports.
using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Network;

namespace Server
{
	public class Social
	{
		#region Constants

		/// <summary>
		/// MSG_RESP_CREATEROLE.ErrorCode: the name is taken / not allowed (the client's texts).
		/// </summary>
		public const int NAME_TAKEN = 4;
		public const int NAME_NOT_ALLOWED = 5;

		/// <summary>
		/// MSG_RESP_FRIENDSTATUS_TEMP.GameServerId of a friend who is offline.
		/// </summary>
		public const byte OFFLINE = 255;

		/// <summary>
		/// The most friends a user has (the client's CCMafiaMsgConstants.MAX_FRIENDNUM).
		/// </summary>
		public const int MAX_FRIENDS = 30;

		#endregion

		#region Variables

		private readonly GameServer server;
		private readonly GameState state;

		#endregion

		#region Public Methods

		public Social(GameServer pServer)
		{
			server = pServer;
			state = pServer.State;
			pServer.On<MSG_REQUEST_CREATEROLE>(OnCreateRole);
			pServer.On<MSG_REQUEST_UPDATEGUIDE>(OnUpdateGuide);
			pServer.On<MSG_REQUEST_CHAT>(OnChat);
			pServer.On<MSG_REQUEST_GETWORLDCHAT>(OnGetWorldChat);
			pServer.On<MSG_REQUEST_ADDFRIEND>(OnAddFriend);
			pServer.On<MSG_REQUEST_FRIENDSTATUS>(OnFriendStatus);
			pServer.On<MSG_REQUEST_RANKINFO>(OnRankInfo);
			pServer.On<MSG_REQUEST_EMAILINFO>(OnEmailInfo);
			pServer.On<MSG_REQUEST_READEMAIL>(OnReadEmail);
			pServer.OnInitOver((UserState pUser) =>
			{
				server.Send(pUser, FriendList(pUser.Friends.Select(f => state.Users[f])));
				server.Send(pUser, NewMailNotice(pUser));
			});
		}

		/// <summary>
		/// The user's unread reports (1112).
		/// </summary>
		public static MSG_RESP_NEWEMAILNOTICE NewMailNotice(UserState pUser)
		{
			MSG_RESP_NEWEMAILNOTICE aMessage = MsgFactory.Create<MSG_RESP_NEWEMAILNOTICE>();
			aMessage.NewEmailCount = pUser.Mails.Count(m => m.Info.ReadFlag == 0);
			return aMessage;
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 1000: names the role. Answer 1001 with the name, or ErrorCode NAME_NOT_ALLOWED for an
		/// empty one and NAME_TAKEN for another user's.
		/// </summary>
		private void OnCreateRole(UserState pUser, MSG_REQUEST_CREATEROLE pRequest)
		{
			string aName = GameServers.CString(pRequest.Name).Trim();
			MSG_RESP_CREATEROLE aAnswer = MsgFactory.Create<MSG_RESP_CREATEROLE>();
			if (aName.Length == 0)
			{
				aAnswer.ErrorCode = NAME_NOT_ALLOWED;
			}
			else if (state.Users.Values.Any(u => u != pUser && string.Equals(u.Name, aName, StringComparison.OrdinalIgnoreCase)))
			{
				aAnswer.ErrorCode = NAME_TAKEN;
			}
			else
			{
				pUser.Name = aName;
			}
			BaseMessages.Text(aName, aAnswer.Name);
			server.Send(pUser, aAnswer);
		}

		/// <summary>
		/// 1021: the tutorial steps done, sent back in the role. No answer.
		/// </summary>
		private void OnUpdateGuide(UserState pUser, MSG_REQUEST_UPDATEGUIDE pRequest)
		{
			pUser.Guide = pRequest.Guide;
		}

		/// <summary>
		/// 1012: Type 0 adds the line to the world chat; Type 1 sends it to ObjUserId if online
		/// (1025). No answer to the sender, whose client shows its own line.
		/// </summary>
		private void OnChat(UserState pUser, MSG_REQUEST_CHAT pRequest)
		{
			if (pRequest.Type == 0)
			{
				MSG_RESP_GETWORLDCHAT_TEMP aLine = new MSG_RESP_GETWORLDCHAT_TEMP();
				aLine.Init();
				aLine.UserId = pUser.UserId;
				BaseMessages.Text(pUser.Name, aLine.Name);
				Array.Copy(pRequest.Content, aLine.Content, aLine.Content.Length);
				state.WorldChat.Add(aLine);
				return;
			}
			UserState aTarget;
			if (state.Users.TryGetValue(pRequest.ObjUserId, out aTarget))
			{
				MSG_RESPONSE_CHAT aMessage = MsgFactory.Create<MSG_RESPONSE_CHAT>();
				aMessage.UserId = pUser.UserId;
				BaseMessages.Text(pUser.Name, aMessage.Name);
				Array.Copy(pRequest.Content, aMessage.Content, aMessage.Content.Length);
				server.Send(aTarget, aMessage);
			}
		}

		/// <summary>
		/// 1013: the world chat lines the user has not been sent yet, the newest MAX_WORLDCHATNUM,
		/// newest first (1014).
		/// </summary>
		private void OnGetWorldChat(UserState pUser, MSG_REQUEST_GETWORLDCHAT pRequest)
		{
			MSG_RESP_GETWORLDCHAT aAnswer = MsgFactory.Create<MSG_RESP_GETWORLDCHAT>();
			for (int i = state.WorldChat.Count - 1; i >= pUser.WorldChatSeen && aAnswer.DataLen < aAnswer.Data.Length; i--)
			{
				aAnswer.Data[aAnswer.DataLen++] = state.WorldChat[i];
			}
			pUser.WorldChatSeen = state.WorldChat.Count;
			server.Send(pUser, aAnswer);
		}

		/// <summary>
		/// 1200: Type 0 adds ObjUserId to the friends (up to MAX_FRIENDNUM), sent as 1205; Type 1
		/// takes it off. No other answer.
		/// </summary>
		private void OnAddFriend(UserState pUser, MSG_REQUEST_ADDFRIEND pRequest)
		{
			UserState aFriend;
			if (pRequest.Type == 1)
			{
				pUser.Friends.Remove(pRequest.ObjUserId);
			}
			else if (state.Users.TryGetValue(pRequest.ObjUserId, out aFriend) && aFriend != pUser && !pUser.Friends.Contains(aFriend.UserId)
				&& pUser.Friends.Count < MAX_FRIENDS)
			{
				pUser.Friends.Add(aFriend.UserId);
				server.Send(pUser, FriendList(new[] { aFriend }));
			}
		}

		/// <summary>
		/// 1208: whether each user asked about is online (1209).
		/// </summary>
		private void OnFriendStatus(UserState pUser, MSG_REQUEST_FRIENDSTATUS pRequest)
		{
			MSG_RESP_FRIENDSTATUS aAnswer = MsgFactory.Create<MSG_RESP_FRIENDSTATUS>();
			for (; aAnswer.FriendLen < Math.Min(pRequest.FriendLen, pRequest.Friend.Length); aAnswer.FriendLen++)
			{
				long aId = pRequest.Friend[aAnswer.FriendLen];
				aAnswer.Friend[aAnswer.FriendLen].Friend = aId;
				aAnswer.Friend[aAnswer.FriendLen].GameServerId = state.SessionOf(aId) != null ? (byte)0 : OFFLINE;
			}
			server.Send(pUser, aAnswer);
		}

		/// <summary>
		/// 1010: a page of MAX_RANKING_COUNT users ranked by might (Type 0) or honor (Type 1);
		/// page -1 is the user's own. Guilds (Type 2) are not kept, so that list is empty.
		/// Answer 1011.
		/// </summary>
		private void OnRankInfo(UserState pUser, MSG_REQUEST_RANKINFO pRequest)
		{
			List<UserState> aRanked = pRequest.Type == 2 ? new List<UserState>()
				: state.Users.Values.OrderByDescending(u => pRequest.Type == 0 ? (long)state.Might(u) : u.Honor).ThenBy(u => u.UserId).ToList();
			MSG_RESP_RANKINFO aAnswer = MsgFactory.Create<MSG_RESP_RANKINFO>();
			aAnswer.Type = pRequest.Type;
			aAnswer.PageId = pRequest.PageId >= 0 ? pRequest.PageId : Math.Max(0, aRanked.IndexOf(pUser)) / aAnswer.Data.Length;
			aAnswer.UserCount = aRanked.Count;
			foreach (UserState aUser in aRanked.Skip(aAnswer.PageId * aAnswer.Data.Length).Take(aAnswer.Data.Length))
			{
				MSG_RANKUSERINFO aInfo = aAnswer.Data[aAnswer.DataLen];
				aInfo.UserId = aUser.UserId;
				BaseMessages.Text(aUser.Name, aInfo.Name);
				aInfo.BattlePower = state.Might(aUser);
				aInfo.EctypeStar = aUser.MissionStars.Values.Sum();
				aInfo.Status = state.SessionOf(aUser.UserId) != null ? 1 : 0;
				aAnswer.Data[aAnswer.DataLen++] = aInfo;
			}
			server.Send(pUser, aAnswer);
		}

		/// <summary>
		/// 1102: a page of MAX_EMAIL_COUNT reports, newest first, each DateTime the report's age
		/// in seconds (1103).
		/// </summary>
		private void OnEmailInfo(UserState pUser, MSG_REQUEST_EMAILINFO pRequest)
		{
			MSG_RESP_EMAILINFO aAnswer = MsgFactory.Create<MSG_RESP_EMAILINFO>();
			aAnswer.PageId = pRequest.PageId;
			aAnswer.EmailCount = pUser.Mails.Count;
			foreach (Mail aMail in Enumerable.Reverse(pUser.Mails).Skip(Math.Max(0, pRequest.PageId) * aAnswer.Data.Length).Take(aAnswer.Data.Length))
			{
				MSG_RESP_EMAILINFO_TEMP aInfo = aMail.Info;
				aInfo.DateTime = (uint)(state.Clock - aMail.Info.DateTime);
				aAnswer.Data[aAnswer.DataLen++] = aInfo;
			}
			server.Send(pUser, aAnswer);
		}

		/// <summary>
		/// 1105: the report's losses, now read (1106), then the unread count (1112).
		/// </summary>
		private void OnReadEmail(UserState pUser, MSG_REQUEST_READEMAIL pRequest)
		{
			Mail aMail = pUser.Mails.Find(m => m.Info.AutoId == pRequest.AutoId);
			if (aMail == null)
			{
				return;
			}
			aMail.Info.ReadFlag = 1;
			MSG_RESP_READEMAIL aAnswer = MsgFactory.Create<MSG_RESP_READEMAIL>();
			aAnswer.AutoId = aMail.Info.AutoId;
			for (int i = 0; i < aMail.Content.Length && i < aAnswer.Content.Length - 1; i++)
			{
				aAnswer.Content[i] = aMail.Content[i];
			}
			server.Send(pUser, aAnswer);
			server.Send(pUser, NewMailNotice(pUser));
		}

		#endregion

		#region Private Methods

		private MSG_RESP_FRIENDLIST FriendList(IEnumerable<UserState> pFriends)
		{
			MSG_RESP_FRIENDLIST aMessage = MsgFactory.Create<MSG_RESP_FRIENDLIST>();
			foreach (UserState aFriend in pFriends.Take(aMessage.Data.Length))
			{
				aMessage.Data[aMessage.DataLen].UserId = aFriend.UserId;
				BaseMessages.Text(aFriend.Name, aMessage.Data[aMessage.DataLen].Name);
				aMessage.Data[aMessage.DataLen++].BattlePower = (int)state.Might(aFriend);
			}
			return aMessage;
		}

		#endregion
	}
}
