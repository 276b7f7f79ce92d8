/*
 * Holds the fight-club lobby state: the enemy list, the report list and the friendly defense
 * heroes, plus timers, reward, honor, ranking and remaining battle chances. The Update and Add
 * methods only append, so adding the same data twice stores it twice. The Clear methods reset a
 * list before it is refilled, and the getters return the live lists.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
	public class FightClubData
	{
		public const string FIGHT_CLUB_DATA_ID       = "JALVEDOR.SharedData.FightClubData";
		/// <summary>
		/// Sets the length of the HeroData array in every RacingEnemyEntity.
		/// </summary>
		public const int	MAX_RACINGHERONUM		 = 6;

		private List<RacingEnemyEntity>		racingEnemyList;
		private List<RacingReportEntity>	racingReportList;
		private List<MSG_RacingHeroInfo>	friendlyDefenseHeroList;

		public FightClubData()
		{
			this.racingEnemyList = new List<RacingEnemyEntity>();
			this.racingReportList = new List<RacingReportEntity>();
			this.friendlyDefenseHeroList = new List<MSG_RacingHeroInfo>();
		}
	
		public float RacingRewardTime { get; private set; }
		public float RacingRefreshTime { get; private set; }
		public int   RewardValue	 { get; private set; }
		public int	 HonorPoint	 { get; private set; }
		public int   Time			 { get; private set; }
		public uint	 RankingId		 { get; private set; }
		public int BattleChances	{ get; private set; }

		public void Clear()
		{
			this.racingEnemyList.Clear();
			this.racingReportList.Clear();
			this.friendlyDefenseHeroList.Clear();

			// Clear empties all three lists and zeroes every scalar, so the next fill starts from
			// nothing.
			this.RacingRewardTime = 0.0f;
			this.RacingRefreshTime = 0.0f;
			this.RewardValue = 0;
			this.HonorPoint = 0;
			this.Time = 0;
			this.RankingId = 0;
			this.BattleChances = 0;

		}

		public void SetBattleChances(int pValue)
		{
			this.BattleChances = pValue;
		}
		public void SetRacingRefreshTime(uint pValue)
		{
			// The uint timers are stored as float.
			this.RacingRefreshTime = (float)pValue  ;
		}
		public void SetRacingRewardTime(uint pValue)
		{
			this.RacingRewardTime = (int)pValue ;
		}
		public void SetRankingId(uint pId)
		{
			this.RankingId = pId;
		}
		public void SetRewardValue(int pValue)
		{
			this.RewardValue = pValue;
		}
		public void SetHonorPoint(int pPoint )
		{
			this.HonorPoint = pPoint;
		}
	
		public void UpdateEnemyHeroData(RacingEnemyEntity pData)
		{
			// Appends without checking UserId, so for a repeated enemy GetEnemyEntity returns the
			// earlier entry.
			this.racingEnemyList.Add( pData );
		}

		public RacingEnemyEntity GetEnemyEntity(long pId)
		{
			RacingEnemyEntity pData = null;
			// Linear search: the first enemy with the matching UserId wins, and null means there
			// is none.
			for( int i = 0; i < this.racingEnemyList.Count; ++i )
			{
				if( this.racingEnemyList[i].UserId == pId )
				{
					pData = this.racingEnemyList[i];
					break;
				}
			}
			return pData;
		}

		public void ClearRacingEnemyList()
		{
			this.racingEnemyList.Clear();
		}

		public List<RacingEnemyEntity> GetRacingEnemyList()
		{
			return this.racingEnemyList;
		}

		public void UpdateRacingReportData(RacingReportEntity pData)
		{
			this.racingReportList.Add( pData );
		}

		public List<RacingReportEntity> GetRacingReportList()
		{
			return this.racingReportList;
		}

		public void ClearRacingReportList()
		{
			this.racingReportList.Clear();
		}

		public RacingReportEntity GetReportEntity(uint pId)
		{
			RacingReportEntity pData = null;
			// Same first-match search, by ReportId, returning null when absent.
			for( int i = 0; i < this.racingReportList.Count; ++i )
			{
				if( this.racingReportList[i].ReportId == pId)
				{
					pData = this.racingReportList[i];
					break;
				}
			}
			return pData;
		}

		/// <summary>
		/// Appends in order; ClearFriendlyDefenseHeroes is the matching reset.
		/// </summary>
		public void AddFriendlyDefenseHero(MSG_RacingHeroInfo hero)
		{
			this.friendlyDefenseHeroList.Add(hero);
		}

		public void ClearFriendlyDefenseHeroes()
		{
			this.friendlyDefenseHeroList.Clear();
		}

		public List<MSG_RacingHeroInfo> GetFriendlyDefenseHeroList()
		{
			return this.friendlyDefenseHeroList;
		}
	}
}
