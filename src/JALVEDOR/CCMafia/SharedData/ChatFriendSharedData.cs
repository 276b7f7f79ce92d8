/*
 * Keeps the friend list as a dictionary keyed by friend ID, with add, remove, lookup and a debug
 * string of the IDs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JALVEDOR.CCMafia.SharedData
{
	public class ChatFriendSharedData
	{
		public const string SHARED_DATA = "JALVEDOR.SharedData.ChatFriendSharedData.Data";

		public ChatFriendSharedData()
		{
			Friends = new Dictionary<long, FriendData>();
		}

		public Dictionary<long, FriendData> Friends { get; private set; }

		public void Clear()
		{
			Friends.Clear();
		}

		public bool IsFriend(long id)
		{
			return Friends.ContainsKey(id);
		}

		public void AddFriend(FriendData fd)
		{
			// A duplicate ID is ignored, so the first FriendData stored for an ID stays.
			if (Friends.ContainsKey(fd.Id))
			{
				return;
			} else {
				Friends.Add(fd.Id, fd);
			}
			
		}

		public void RemoveFriend(long id)
		{
			Friends.Remove(id);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Friends: ");
			// Each ID is followed by a comma, so the text ends with one.
			foreach (long id in Friends.Keys)
			{
				sb.Append(id);
				sb.Append(",");
			}
			return sb.ToString();
		}
	}
}
