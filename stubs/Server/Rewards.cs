// Stand-in for the game server: achievements and their awards, the gift box's cash rewards and
// the daily login award.
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Config;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;

namespace Server
{
	/// <summary>
	/// An achievement of Achievement.xml counts toward its current level (LevelId): a Value
	/// achievement counts attack wins (OutAttackWin, and OutAttackWinRivalNo1 against the
	/// mightiest player) or defences held (DefenseSuccessfullBoutAmount), a Building achievement
	/// its building's level. A level reached is complete; its award (gold, honor or the hero
	/// SkillId) is collected on request and the next level follows.
	/// </summary>
	public class Rewards
	{
		#region Variables

		private readonly GameServer server;
		private readonly GameState state;

		#endregion

		#region Public Methods

		public Rewards(GameServer pServer)
		{
			server = pServer;
			state = pServer.State;
			pServer.On<MSG_REQUEST_GAINACHIEVEMENTAWARD>(OnGainAchievementAward);
			pServer.On<MSG_REQUEST_GAINCASHAWARD>(OnGainCashAward);
			pServer.On<MSG_REQUEST_GAINDAILYAWARD>(OnGainDailyAward);
			pServer.OnInitOver(SendAchievements);
			pServer.BuildingCompleted += (UserState pUser, BuildingState pBuilding) =>
			{
				foreach (int aTaskId in state.AchievementData.GetAchievementDataMap().Keys)
				{
					Count(pUser, aTaskId, 0);
				}
			};
			pServer.BattleFinished += OnBattleFinished;
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 1902: collects the award of the achievement's completed level and moves it on. Answer
		/// 1904 with the achievement, then the money (a hero award comes as 1517).
		/// </summary>
		private void OnGainAchievementAward(UserState pUser, MSG_REQUEST_GAINACHIEVEMENTAWARD pRequest)
		{
			BaseAchievementData aData;
			if (!state.AchievementData.GetAchievementDataMap().TryGetValue(pRequest.TaskId, out aData))
			{
				return;
			}
			AchievementTask aTask = Task(pUser, aData);
			if (aTask.CompleteFlag == 0 || aTask.GainFlag == 1)
			{
				return;
			}
			List<BuildingAchievementLevelData> aBuildingLevels = state.AchievementData.GetBuildingAchievementLevelDataList(aData);
			List<ValueAchievementLevelData> aValueLevels = state.AchievementData.GetValueAchievementLevelDataList(aData);
			AchievementReward aReward = aBuildingLevels.Count > 0 ? aBuildingLevels[aTask.LevelId].Reward : aValueLevels[aTask.LevelId].Reward;
			if (aReward.Currency == AchievementReward.CurrencyType.Gold)
			{
				state.Give(pUser, BuildingUpgradeCost.CurrencyType.Gold, aReward.Amount);
			}
			else
			{
				pUser.Honor += aReward.Amount;
			}
			if (aValueLevels.Count > 0 && state.HeroData.HeroExists(aValueLevels[aTask.LevelId].SkillId))
			{
				HeroState aHero = state.AddHero(pUser, aValueLevels[aTask.LevelId].SkillId);
				MSG_RESP_TAKEHERO aTaken = MsgFactory.Create<MSG_RESP_TAKEHERO>();
				aTaken.HeroId = aHero.HeroId;
				aTaken.TalentId = aHero.TalentId;
				aTaken.HeroIndexId = aHero.IndexId;
				server.Send(pUser, aTaken);
			}
			if (aTask.LevelId + 1 < aBuildingLevels.Count + aValueLevels.Count)
			{
				aTask.LevelId++;
				aTask.CompleteFlag = 0;
			}
			else
			{
				aTask.GainFlag = 1;
			}
			pUser.Achievements[aTask.TaskId] = aTask;
			Count(pUser, aTask.TaskId, 0);
			Send(pUser, pUser.Achievements[aTask.TaskId]);
			server.Money(pUser, MoneyType.Gold, MoneyType.Honor);
		}

		/// <summary>
		/// 1905: Type 0 (CashAwardgainType.Completed) marks the cash reward Id done, or collects
		/// it when done; Type 1 (HasGained) collects it when done. Collecting pays CashReward.xml's
		/// Cash in gems. Answer 1906 with the rewards' bits, then the gems.
		/// </summary>
		private void OnGainCashAward(UserState pUser, MSG_REQUEST_GAINCASHAWARD pRequest)
		{
			uint aDone = 1u << pRequest.Id;
			uint aCollected = aDone << 16;
			CashRewardData aData;
			if (pRequest.Id > 15 || !state.CashRewardData.GetDataMap().TryGetValue(pRequest.Id, out aData))
			{
				return;
			}
			if ((pUser.CashRewardInfo & aDone) == 0)
			{
				pUser.CashRewardInfo |= pRequest.Type == (byte)CashAwardgainType.Completed ? aDone : 0;
			}
			else if ((pUser.CashRewardInfo & aCollected) == 0)
			{
				pUser.CashRewardInfo |= aCollected;
				pUser.Gems += aData.Cash;
			}
			MSG_RESP_GAINCASHAWARD aAnswer = MsgFactory.Create<MSG_RESP_GAINCASHAWARD>();
			aAnswer.CashRewardInfo = pUser.CashRewardInfo;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gems);
		}

		/// <summary>
		/// 1912: the day's login award, once a day: CashReward.xml's daily login Cash in gems.
		/// Answer 1913 with the days logged in on end and LoginGainAward 1 (0 when refused, the
		/// day's award already taken), then the gems.
		/// </summary>
		private void OnGainDailyAward(UserState pUser, MSG_REQUEST_GAINDAILYAWARD pRequest)
		{
			MSG_RESP_GAINDAILYAWARD aAnswer = MsgFactory.Create<MSG_RESP_GAINDAILYAWARD>();
			aAnswer.ContinueLoginDay = (byte)pUser.ContinueLoginDay;
			if (pUser.DailyAwardDay != state.Day)
			{
				pUser.DailyAwardDay = state.Day;
				pUser.Gems += state.CashRewardData.GetDataMap()[(int)ItemProductId.Login].Cash;
				aAnswer.LoginGainAward = 1;
			}
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gems);
		}

		#endregion

		#region Private Methods

		private void OnBattleFinished(UserState pAttacker, UserState pDefender, int pStars)
		{
			if (pDefender == null)
			{
				return;
			}
			if (pStars == 0)
			{
				Count(pDefender, (int)AchievementTaskId.DefenseSuccessfullBoutAmount, 1);
				return;
			}
			Count(pAttacker, (int)AchievementTaskId.OutAttackWin, 1);
			if (state.Users.Values.All(u => state.Might(u) <= state.Might(pDefender)))
			{
				Count(pAttacker, (int)AchievementTaskId.OutAttackWinRivalNo1, 1);
			}
		}

		/// <summary>
		/// Adds pCount to a Value achievement, or re-reads a Building achievement's building
		/// level; the achievement is sent (1904) when it changed.
		/// </summary>
		private void Count(UserState pUser, int pTaskId, int pCount)
		{
			BaseAchievementData aData;
			if (!state.AchievementData.GetAchievementDataMap().TryGetValue(pTaskId, out aData))
			{
				return;
			}
			AchievementTask aBefore = Task(pUser, aData);
			AchievementTask aTask = aBefore;
			aTask.Num += (uint)pCount;
			List<BuildingAchievementLevelData> aBuildingLevels = state.AchievementData.GetBuildingAchievementLevelDataList(aData);
			List<ValueAchievementLevelData> aValueLevels = state.AchievementData.GetValueAchievementLevelDataList(aData);
			bool aReached;
			if (aBuildingLevels.Count > 0)
			{
				BuildingAchievementLevelData aLevel = aBuildingLevels[aTask.LevelId];
				aTask.Num = (uint)(pUser.Buildings.Where(b => b.BuildingId == aLevel.BuildId).Select(b => b.Level).DefaultIfEmpty(-1).Max() + 1);
				aReached = aTask.Num >= aLevel.BuildLevel;
			}
			else
			{
				aReached = aValueLevels.Count > 0 && aTask.Num >= aValueLevels[aTask.LevelId].AchievedValue;
			}
			aTask.CompleteFlag = (byte)(aTask.GainFlag == 1 || aReached ? 1 : 0);
			pUser.Achievements[pTaskId] = aTask;
			if (!aTask.Equals(aBefore))
			{
				Send(pUser, aTask);
			}
		}

		private static AchievementTask Task(UserState pUser, BaseAchievementData pData)
		{
			AchievementTask aTask;
			if (!pUser.Achievements.TryGetValue(pData.KindId, out aTask))
			{
				aTask.TaskId = pData.KindId;
			}
			return aTask;
		}

		private void Send(UserState pUser, AchievementTask pTask)
		{
			MSG_RESP_UPDATEACHIEVEMENT aMessage = MsgFactory.Create<MSG_RESP_UPDATEACHIEVEMENT>();
			aMessage.Data = pTask;
			server.Send(pUser, aMessage);
		}

		/// <summary>
		/// Every achievement with its progress (1901).
		/// </summary>
		private void SendAchievements(UserState pUser)
		{
			MSG_RESP_ACHIEVEMENTINFO aMessage = MsgFactory.Create<MSG_RESP_ACHIEVEMENTINFO>();
			aMessage.UserId = pUser.UserId;
			foreach (BaseAchievementData aData in state.AchievementData.GetAchievementDataMap().Values.Take(aMessage.Data.Length))
			{
				aMessage.Data[aMessage.DataLen++] = Task(pUser, aData);
			}
			server.Send(pUser, aMessage);
		}

		#endregion
	}
}
