using JALVEDOR.CCMafia.Hero;
using UnityEngine;

namespace JALVEDOR.CCMafia.SharedData
{
	/// <summary>
	/// Player data.
	/// </summary>
	public class PlayerData
	{
		public const string PLAYER_DATA_ID = "JALVEDOR.SharedData.PlayerData";
        public const string PLAYER_WORKERS_ID = "JALVEDOR.SharedData.PLAYER_WORKERS_ID";
        // To know the leftTime of protection to avoid the protection dialog
        public const string PLAYER_PROTECTION = "JALVEDOR.SharedData.PLAYER_PROTECTION";
        // The recorded number of hire by honor
        public const string PLAYER_HONOR_HIRE = "JALVEDOR.SharedData.PPLAYER_HONOR_HIRE";

        // to determine the hire by honor is reset or not.
        private const int SECONDS_IN_A_DAY = 24 * 60 * 60;
		public PlayerData()
		{
			// The constructor reuses Clear so a new instance and a cleared one start from the same
			// values.
			Clear();
		}
		/// <summary>
		/// Clear this instance.
		/// </summary>
		public void Clear()
		{
			Gems = 0;
			Gold = 0;
			MaxGold = 0;
			Honor = 0;
			Mana = 0;
			MaxMana = 0;
			// Writes the backing field directly, so the Might setter does not run here;
			// PvpBattleCost is reset on its own below.
			might = 0;
			Shards = 0;
			GuildWealth = 0;
			ProtectTimeStamp = 0;
            ChargeHeroNumber = 0;
            PvpBattleCost = 0;
            honorHeroHireCount = 0;
            CashRewardInfo = 0;
        }

		/// <summary>
		/// Gets or sets the gems.
		/// </summary>
		/// <value>The gems.</value>
		public int Gems { get; set; }

		/// <summary>
		/// Gets or sets the gold.
		/// </summary>
		/// <value>The gold.</value>
		public int Gold { get; set; }
		/// <summary>
		/// Gets or sets the max gold.
		/// </summary>
		/// <value>The max gold.</value>
		public int MaxGold { get; set; }
		/// <summary>
		/// Gets or sets the honor.
		/// </summary>
		/// <value>The honor.</value>
		public int Honor { get; set; }
		/// <summary>
		/// Gets or sets the mana.
		/// </summary>
		/// <value>The mana.</value>
		public int Mana { get; set; }
		/// <summary>
		/// Gets or sets the max mana.
		/// </summary>
		/// <value>The max mana.</value>
		public int MaxMana { get; set; }
		/// <summary>
		/// Gets or sets the might.
		/// </summary>
		/// <value>The might.</value>
		private uint might;
		public uint Might				
		{ 
			get { return might; } 
			set 
			{
				might = value;
                // Cost is Might / 100 + 50, cut to an int and capped at 500. Might 12,345 gives
                // 173; Might 45,000 or more gives 500.
                PvpBattleCost = Mathf.Min(500, (int)(Might / 100.0 + 50.0));
			} 
		}

        /// <summary>
        /// Gets or sets the pvp battle cost which is calculated by the might of the player.
        /// is calculated by (player's might / 100 + 50), and the max of the cost is 500
        /// </summary>
        /// <value>The pvp battle cost.</value>
        public int PvpBattleCost { get; set; }

		/// <summary>
		/// Gets or sets the shards.
		/// </summary>
		/// <value>The shards.</value>
		public int Shards { get; set; }
		//Guild related
		public int GuildWealth { get; set; }
        public int WorkersMax { get; set; }
        public int WorkersUsed { get; set; }
		public int ProtectTimeStamp { get; set; }
        public int ChargeHeroNumber { get; set; }
        public uint CashRewardInfo { get; set; }
        private int honorHeroHireCount = 0;
        public int HonorHeroHireCount
        {
            get
            {
                // Reading the count first rolls the daily reset forward, so a stale count is never
                // returned after the reset time.
                CheckHeroHireReset();
                return honorHeroHireCount;
            }
            set
            {
                honorHeroHireCount = value;
            }
        }
        // The timestamp that the hire with honor cost will be reset, if it is exceeded, the value need to be updated.
        private int honorHireResetTimeStamp;

        /// <summary>
        /// Update the timestamp of when the number of hire with honor will be reset.
        /// </summary>
        /// <param name="pServerTime">Current server timestamp in seconds.</param>
        public void UpdateHireWithHonorTimeStamp(long pServerTime)
        {
            // Adds the seconds left until the next whole day of server time to the local clock.
            // With server time at 3,600 seconds into the day, the reset comes 82,800 local seconds
            // from now.
            honorHireResetTimeStamp = SECONDS_IN_A_DAY - (int)(pServerTime % SECONDS_IN_A_DAY) + Time.GetCurrentTimeStampSec();
        }

        /// <summary>
        /// If the current timestamp is reached, the hire cost will be reset.
        /// </summary>
        private void CheckHeroHireReset()
        {
            // This is a loop, not an if, so the reset time catches up by whole days even after
            // several days without a read; it always ends with the reset time in the future.
            while (Time.GetCurrentTimeStampSec() >= honorHireResetTimeStamp)
            {
                honorHireResetTimeStamp += SECONDS_IN_A_DAY;
                honorHeroHireCount = 0;
            }
        }

        public override string ToString()
		{
			return string.Format("[PlayerData: Gems={0}, Gold={1}, Honor={2}, Mana={3}, Might={4}, Shards={5}, GuildWealth={6}]", Gems, Gold, Honor, Mana, Might, Shards, GuildWealth);
		}
	}
}
