// Stand-in for the game's servers: what the game server keeps of one user.
using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// One user's role, base, army, heroes and records, kept in memory. Levels are as on the wire:
	/// 0 is a table's first level row. Times are server times in seconds; days are server time
	/// divided by a day's seconds.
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
		/// The missions left to play, refilled at MissionRefreshEnd (0 when full).
		/// </summary>
		public int MissionCount;
		public long MissionRefreshEnd;
		/// <summary>
		/// The tutorial steps done, bit n for step n.
		/// </summary>
		public int Guide;
		public long ProtectEnd;
		/// <summary>
		/// Cash rewards: bit n when reward n is earned, bit n + 16 when it is collected.
		/// </summary>
		public uint CashRewardInfo;
		/// <summary>
		/// Hero places bought on top of the altar's.
		/// </summary>
		public int ChargeHeroNum;
		/// <summary>
		/// Heroes hired with honor on day HonorHireDay.
		/// </summary>
		public int HonorHeroNum;
		public long HonorHireDay;
		public long LastLoginDay;
		public int ContinueLoginDay;
		public long DailyAwardDay = -1;

		#endregion

		#region Base and Army

		public readonly List<BuildingState> Buildings = new List<BuildingState>();
		/// <summary>
		/// Soldier id to level for the soldiers upgraded past their first level.
		/// </summary>
		public readonly Dictionary<int, int> SoldierLevels = new Dictionary<int, int>();
		public int UpgradingSoldierId = -1;
		public long SoldierUpgradeEnd;

		private int lastIndexId;

		/// <summary>
		/// A building IndexId not used before in this base.
		/// </summary>
		public int NextIndexId()
		{
			return ++lastIndexId;
		}

		public BuildingState Building(int pIndexId)
		{
			return Buildings.Find(b => b.IndexId == pIndexId);
		}

		#endregion

		#region Magic

		/// <summary>
		/// Magic id to level for the magics researched past their first level.
		/// </summary>
		public readonly Dictionary<int, int> MagicLevels = new Dictionary<int, int>();
		/// <summary>
		/// The magics bought, one per slot.
		/// </summary>
		public readonly List<int> MagicSlots = new List<int>();
		public int UpgradingMagicId = -1;
		public long MagicUpgradeEnd;

		#endregion

		#region Heroes

		public readonly List<HeroState> Heroes = new List<HeroState>();
		/// <summary>
		/// The heroes bound to each building, by building IndexId.
		/// </summary>
		public readonly Dictionary<int, List<int>> BoundHeroes = new Dictionary<int, List<int>>();

		private int lastHeroIndexId;

		/// <summary>
		/// A hero IndexId not used before by this user; the first is 1, as 0 marks an empty hero
		/// base.
		/// </summary>
		public int NextHeroIndexId()
		{
			return ++lastHeroIndexId;
		}

		public HeroState Hero(int pIndexId)
		{
			return Heroes.Find(h => h.IndexId == pIndexId);
		}

		#endregion

		#region Battles and Arena

		/// <summary>
		/// The attack this user is fighting now.
		/// </summary>
		public BattleState Battle;
		/// <summary>
		/// Mission id to the most stars won.
		/// </summary>
		public readonly Dictionary<int, int> MissionStars = new Dictionary<int, int>();
		/// <summary>
		/// The arena rank, 1 the best; 0 until the user first opens the arena.
		/// </summary>
		public int ArenaRank;
		/// <summary>
		/// The arena defence as the client set it, HeroId holding the hero's IndexId.
		/// </summary>
		public readonly List<MSG_RacingHeroInfo> ArenaDefense = new List<MSG_RacingHeroInfo>();
		public int RacingNum;
		public long RacingDay = -1;
		/// <summary>
		/// The latest arena fights, newest last; Time is server time.
		/// </summary>
		public readonly List<MSG_RacingReportInfo> ArenaReports = new List<MSG_RacingReportInfo>();
		/// <summary>
		/// The arena fight started last, counted as won until the client reports otherwise.
		/// </summary>
		public long ArenaOpponent;
		public uint ArenaReportId;
		public int ArenaRankBefore;

		#endregion

		#region Social and Rewards

		public readonly List<long> Friends = new List<long>();
		public readonly List<Mail> Mails = new List<Mail>();
		/// <summary>
		/// The number of world chat lines this user has been sent.
		/// </summary>
		public int WorldChatSeen;
		/// <summary>
		/// Achievement progress by task id.
		/// </summary>
		public readonly Dictionary<int, AchievementTask> Achievements = new Dictionary<int, AchievementTask>();

		#endregion
	}
}
