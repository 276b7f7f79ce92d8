// Stand-in for the game server: the arena ("fight club"), its ranks, defences, daily fights and
// their reports.
using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;

namespace Server
{
	/// <summary>
	/// A user joins the ranks (last place) when first opening the arena. A fight swaps the ranks
	/// when the opponent stood higher and brings ArenaRoad.xml's Winhonor; the client reports
	/// only draws and losses (MSG_REQUEST_RACINGBATTLEEND), which undo that and cost Losehonor.
	/// </summary>
	public class Arena
	{
		#region Constants

		/// <summary>
		/// The fights a user has each day.
		/// </summary>
		public const int RACING_PER_DAY = 5;

		#endregion

		#region Variables

		private readonly GameServer server;
		private readonly GameState state;

		#endregion

		#region Public Methods

		public Arena(GameServer pServer)
		{
			server = pServer;
			state = pServer.State;
			pServer.On<MSG_REQUEST_UPDATERACINGHERO>(OnUpdateRacingHero);
			pServer.On<MSG_REQUEST_RACINGINFO>(OnRacingInfo);
			pServer.On<MSG_REQUEST_RACINGBATTLE>(OnRacingBattle);
			pServer.On<MSG_REQUEST_RACINGBATTLEEND>(OnRacingBattleEnd);
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 1700: the user's arena defence (HeroId holding the hero's IndexId). No answer.
		/// </summary>
		private void OnUpdateRacingHero(UserState pUser, MSG_REQUEST_UPDATERACINGHERO pRequest)
		{
			Join(pUser);
			pUser.ArenaDefense.Clear();
			pUser.ArenaDefense.AddRange(pRequest.Data.Take(Math.Min(pRequest.DataLen, pRequest.Data.Length)).Where(h => pUser.Hero(h.HeroId) != null));
		}

		/// <summary>
		/// 1702: the user's rank, fights left, defence, up to MAX_RACINGENEMYNUM ranked
		/// opponents nearest above (then below) and the latest reports (1703).
		/// </summary>
		private void OnRacingInfo(UserState pUser, MSG_REQUEST_RACINGINFO pRequest)
		{
			Join(pUser);
			MSG_RESP_RACINGINFO aAnswer = MsgFactory.Create<MSG_RESP_RACINGINFO>();
			aAnswer.RankId = (uint)pUser.ArenaRank;
			aAnswer.RacingNum = RacingNum(pUser);
			aAnswer.RacingRewardTime = aAnswer.RacingRefreshTime = (uint)(GameState.DAY - state.Clock % GameState.DAY);
			aAnswer.HeroLen = Defense(pUser, aAnswer.HeroData);
			foreach (UserState aEnemy in state.Users.Values.Where(u => u != pUser && u.ArenaRank > 0 && u.ArenaDefense.Count > 0)
				.OrderBy(u => u.ArenaRank < pUser.ArenaRank ? 0 : 1).ThenBy(u => Math.Abs(u.ArenaRank - pUser.ArenaRank)).Take(aAnswer.EnemyData.Length))
			{
				MSG_RacingEnemyInfo aInfo = aAnswer.EnemyData[aAnswer.EnemyLen++];
				aInfo.UserId = aEnemy.UserId;
				aInfo.BattlePower = state.Might(aEnemy);
				aInfo.RankId = (uint)aEnemy.ArenaRank;
				aInfo.HeroLen = (byte)Defense(aEnemy, aInfo.HeroData);
				aInfo.HeadHeroid = aInfo.HeroData[0].HeroId;
				aInfo.BuildingLevel = (byte)(aEnemy.Buildings.Where(b => b.BuildingId == (int)BuildingDataBag.BuildingType.TownHall).Select(b => b.Level).DefaultIfEmpty(0).Max() + 1);
				BaseMessages.Text(aEnemy.Name, aInfo.Name);
				aAnswer.EnemyData[aAnswer.EnemyLen - 1] = aInfo;
			}
			foreach (MSG_RacingReportInfo aReport in pUser.ArenaReports.Skip(Math.Max(0, pUser.ArenaReports.Count - aAnswer.ReportData.Length)))
			{
				MSG_RacingReportInfo aInfo = aReport;
				aInfo.Time = (uint)(state.Clock - aReport.Time);
				aAnswer.ReportData[aAnswer.ReportLen++] = aInfo;
			}
			server.Send(pUser, aAnswer);
		}

		/// <summary>
		/// 1704: a fight against ObjUserId, counted as won. Answer 1705 (ErrorCode 2 no such
		/// opponent with a defence, 3 no fights left today), then the fights left (1713) and the
		/// honor. A user with no hero (UIUtil.DoesPlayerHaveHeroes(true, true)) is refused with
		/// only 1705 and no report, on which the client asks for a hero.
		/// </summary>
		private void OnRacingBattle(UserState pUser, MSG_REQUEST_RACINGBATTLE pRequest)
		{
			Join(pUser);
			UserState aEnemy;
			MSG_RESP_RACINGBATTLE aAnswer = MsgFactory.Create<MSG_RESP_RACINGBATTLE>();
			aAnswer.ObjUserId = pRequest.ObjUserId;
			if (!state.Users.TryGetValue(pRequest.ObjUserId, out aEnemy) || aEnemy == pUser || aEnemy.ArenaRank == 0 || aEnemy.ArenaDefense.Count == 0)
			{
				aAnswer.ErrorCode = 2;
			}
			else if (RacingNum(pUser) <= 0)
			{
				aAnswer.ErrorCode = 3;
			}
			if (aAnswer.ErrorCode != 0 || pUser.Heroes.Count == 0)
			{
				server.Send(pUser, aAnswer);
				return;
			}
			pUser.RacingNum--;
			pUser.ArenaOpponent = aEnemy.UserId;
			pUser.ArenaReportId = aAnswer.ReportId = state.NextReportId();
			pUser.ArenaRankBefore = pUser.ArenaRank;
			if (aEnemy.ArenaRank < pUser.ArenaRank)
			{
				pUser.ArenaRank = aEnemy.ArenaRank;
				aEnemy.ArenaRank = pUser.ArenaRankBefore;
			}
			pUser.Honor += state.ArenaRoadData.Winhonor;
			int aChange = pUser.ArenaRankBefore - pUser.ArenaRank;
			AddReport(pUser, aAnswer.ReportId, 0, aChange, aEnemy.Name);
			AddReport(aEnemy, aAnswer.ReportId, 1, -aChange, pUser.Name);
			server.Send(pUser, aAnswer);
			MSG_RESP_ADDRACINGNUM aFights = MsgFactory.Create<MSG_RESP_ADDRACINGNUM>();
			aFights.RacingNum = pUser.RacingNum;
			aFights.RacingRefreshTime = (uint)(GameState.DAY - state.Clock % GameState.DAY);
			server.Send(pUser, aFights);
			server.Money(pUser, MoneyType.Honor);
		}

		/// <summary>
		/// 1711: the fight ReportId was lost or drawn: the ranks go back, the win's honor goes and
		/// Losehonor with it. No answer but the honor.
		/// </summary>
		private void OnRacingBattleEnd(UserState pUser, MSG_REQUEST_RACINGBATTLEEND pRequest)
		{
			UserState aEnemy;
			if (pRequest.WinFlag != 0 || pRequest.ReportId != pUser.ArenaReportId || !state.Users.TryGetValue(pUser.ArenaOpponent, out aEnemy))
			{
				return;
			}
			pUser.ArenaReportId = 0;
			if (pUser.ArenaRank != pUser.ArenaRankBefore)
			{
				aEnemy.ArenaRank = pUser.ArenaRank;
				pUser.ArenaRank = pUser.ArenaRankBefore;
			}
			pUser.Honor = Math.Max(0, pUser.Honor - state.ArenaRoadData.Winhonor - state.ArenaRoadData.Losehonor);
			foreach (List<MSG_RacingReportInfo> aReports in new[] { pUser.ArenaReports, aEnemy.ArenaReports })
			{
				int i = aReports.FindIndex(r => r.ReportId == pRequest.ReportId);
				if (i >= 0)
				{
					MSG_RacingReportInfo aReport = aReports[i];
					aReport.RankChange = 0;
					aReports[i] = aReport;
				}
			}
			server.Money(pUser, MoneyType.Honor);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Gives the user the last rank when it has none.
		/// </summary>
		private void Join(UserState pUser)
		{
			if (pUser.ArenaRank == 0)
			{
				pUser.ArenaRank = state.Users.Values.Max(u => u.ArenaRank) + 1;
			}
		}

		/// <summary>
		/// The fights left today, refilled each day.
		/// </summary>
		private int RacingNum(UserState pUser)
		{
			if (pUser.RacingDay != state.Day)
			{
				pUser.RacingDay = state.Day;
				pUser.RacingNum = RACING_PER_DAY;
			}
			return pUser.RacingNum;
		}

		/// <summary>
		/// Fills pHeroes with the user's defence as the client reads it (HeroId the hero's type)
		/// and returns how many.
		/// </summary>
		private static int Defense(UserState pUser, MSG_RacingHeroInfo[] pHeroes)
		{
			int aCount = 0;
			foreach (MSG_RacingHeroInfo aDefender in pUser.ArenaDefense)
			{
				HeroState aHero = pUser.Hero(aDefender.HeroId);
				if (aHero != null && aCount < pHeroes.Length)
				{
					pHeroes[aCount] = aDefender;
					pHeroes[aCount++].HeroId = (short)aHero.HeroId;
				}
			}
			return aCount;
		}

		private void AddReport(UserState pUser, uint pReportId, int pType, int pRankChange, string pName)
		{
			MSG_RacingReportInfo aReport = new MSG_RacingReportInfo();
			aReport.Init();
			aReport.ReportId = pReportId;
			aReport.Time = (uint)state.Clock;
			aReport.Type = pType;
			aReport.RankChange = pRankChange;
			BaseMessages.Text(pName, aReport.Name);
			pUser.ArenaReports.Add(aReport);
		}

		#endregion
	}
}
