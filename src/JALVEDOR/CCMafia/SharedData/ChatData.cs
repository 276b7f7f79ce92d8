/*
 * One chat line: sender ID, player name and text, built by ChatLogSharedData.Append.
 */
namespace JALVEDOR.CCMafia.SharedData
{
	public class ChatData
	{
		public ChatData ()
		{
		}
		
		public long UserId { get; set; }

		public string PlayerName { get; set; }

		public string Message { get; set; }
	}
}
