// Stand-in for the game's servers: what the game server keeps of one user.
using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// One user's role, base, army and heroes, kept in memory. Levels are as on the wire: 0 is a
	/// table's first level row.
	/// </summary>
	public class UserState
	{
		#region Role

		public long UserId;
		/// <summary>
		/// Empty until the player names the role.
		/// </summary>
		public string Name = string.Empty;
		public int Gold;
		public int Mana;
		public int Gems;
		public int Honor;
		public int Shards;
		/// <summary>
		/// The builders, each working on one building at a time.
		/// </summary>
		public int Workers;
		/// <summary>
		/// The missions left to play until the next refill.
		/// </summary>
		public int MissionCount;

		#endregion

		#region Base and Army

		public readonly List<BuildingState> Buildings = new List<BuildingState>();
		/// <summary>
		/// Each barrack's soldiers by barrack IndexId, then soldier id to count.
		/// </summary>
		public readonly Dictionary<int, Dictionary<int, int>> BarrackSoldiers = new Dictionary<int, Dictionary<int, int>>();
		/// <summary>
		/// Soldier id to level for the soldiers upgraded past their first level.
		/// </summary>
		public readonly Dictionary<int, int> SoldierLevels = new Dictionary<int, int>();
		public readonly List<HeroState> Heroes = new List<HeroState>();

		private int lastIndexId;

		/// <summary>
		/// A building IndexId not used before in this base.
		/// </summary>
		public int NextIndexId()
		{
			return ++lastIndexId;
		}

		#endregion
	}
}
