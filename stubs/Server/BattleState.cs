// Stand-in for the game's servers: an attack in progress, from the opponent's base being sent to
// the finish.
using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// What the attacker's client reports while it fights: destroyed buildings, loot per building
	/// and the units each side lost.
	/// </summary>
	public class BattleState
	{
		public uint ReportId;
		/// <summary>
		/// Server time when the defending base was sent.
		/// </summary>
		public long Start;
		/// <summary>
		/// The attacked player; null in a mission.
		/// </summary>
		public UserState Defender;
		/// <summary>
		/// The mission played; -1 in PVP.
		/// </summary>
		public int MissionId = -1;
		/// <summary>
		/// True when the server picked the opponent.
		/// </summary>
		public bool RandomOpponent;
		/// <summary>
		/// True once the preparation is over and the fight has begun.
		/// </summary>
		public bool Begun;
		/// <summary>
		/// The defending base as sent to the attacker.
		/// </summary>
		public List<BuildingState> Buildings = new List<BuildingState>();
		public readonly HashSet<int> Destroyed = new HashSet<int>();
		/// <summary>
		/// Loot taken from each defending building, by IndexId.
		/// </summary>
		public readonly Dictionary<int, int> Loot = new Dictionary<int, int>();
		/// <summary>
		/// Heroes the attacker put into the battle, by IndexId.
		/// </summary>
		public readonly List<int> LaidHeroes = new List<int>();
		/// <summary>
		/// Units lost by unit id (soldier id, or hero id for heroes) to count.
		/// </summary>
		public readonly Dictionary<int, int> AttackerLosses = new Dictionary<int, int>();
		public readonly Dictionary<int, int> DefenderLosses = new Dictionary<int, int>();
	}
}
