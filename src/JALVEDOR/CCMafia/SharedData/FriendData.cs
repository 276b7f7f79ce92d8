/*
 * One friend entry: ID, display name and online flag, keyed by ID in ChatFriendSharedData.
 */
namespace JALVEDOR.CCMafia.SharedData
{
	public class FriendData
	{
		public FriendData ()
		{
		}
		
		public long Id { get; set; }

		public string Name { get; set; }

		public bool Online { get; set; }
	}
}
