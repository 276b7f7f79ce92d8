// Stand-in for the game's servers: one battle report in a player's mailbox.

namespace Server
{
	public class Mail
	{
		/// <summary>
		/// The list entry; DateTime is server time.
		/// </summary>
		public MSG_RESP_EMAILINFO_TEMP Info;
		/// <summary>
		/// The losses, in the text form the client's BattleResultData.ParseContents reads.
		/// </summary>
		public string Content;
	}
}
