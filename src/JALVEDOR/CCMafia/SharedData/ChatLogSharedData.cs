/*
 * Wraps a CircularLog of chat lines, bounded by the length given to the constructor, together with
 * a set of muted user IDs and an unread counter. Both Append overloads end in the ChatData one,
 * which applies the mute filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALVEDOR.CCMafia.SharedData
{
	public class ChatLogSharedData
	{
		public const string SHARED_DATA_WORLD = "JALVEDOR.SharedData.ChatLogSharedData.DataWorld";
		public const string SHARED_DATA_PRIVATE = "JALVEDOR.SharedData.ChatLogSharedData.DataPrivate";

		public ChatLogSharedData(int maxLength)
		{
			ChatLog = new CircularLog<ChatData>(maxLength);
			MuteList = new HashSet<long>();
		}

		public void Clear()
		{
			// UnreadMessageCount is not reset here.
			MuteList.Clear();
			ChatLog.Clear();
		}

		public CircularLog<ChatData> ChatLog { get; private set; }
		public int UnreadMessageCount { get; set; }

		public HashSet<long> MuteList { get; private set; }

		public void ToggleMute(long id)
		{
			if (MuteList.Contains(id))
			{
				MuteList.Remove(id);
			}
			else
			{
				MuteList.Add(id);
			}
		}

		public bool IsMuted(long id)
		{
			return MuteList.Contains(id);
		}

		public void Append(long id, string playerName, string message)
		{
			ChatData chatData = new ChatData();
			chatData.UserId = id;
			chatData.PlayerName = playerName;
			chatData.Message = message;

			Append(chatData);
		}

		public void Append(ChatData chatData)
		{
			// Muted senders are dropped without touching the unread count, and muting does not
			// remove lines already logged.
			if (MuteList.Contains(chatData.UserId))
			{
				return;
			}			
			ChatLog.Append(chatData);
			UnreadMessageCount++;
		}
	}
}
