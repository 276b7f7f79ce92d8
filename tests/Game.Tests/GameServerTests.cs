using System;
using System.Linq;
using JALVEDOR.CCMafia.Network;
using Server;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game server's battle jobs, driven with the client's own messages over a socket:
	/// the booted game cannot enter a battle yet, as the battle scenes have no placeholders.</summary>
	public class GameServerTests : IDisposable
	{
		readonly GameServers servers = new GameServers();

		public GameServerTests()
		{
			servers.Start(0, 0, 0, false);
		}

		public void Dispose()
		{
			servers.Stop();
		}

		ServerLink SignInAndLoad(long pUserId)
		{
			ServerLink link = ServerLink.SignIn(servers, pUserId);
			link.LoadBase(pUserId);
			return link;
		}

		[Fact]
		public void AnAttackWinsByTheBuildingsDestroyedAndTakesTheLootReportedAndTheDefenderGetsTheReport()
		{
			lock (servers.State)
			{
				servers.State.GetOrCreateUser(7);
			}
			using (ServerLink link = SignInAndLoad(44))
			{
				MSG_REQUEST_BATTLEPLAYER attack = MsgFactory.Create<MSG_REQUEST_BATTLEPLAYER>();
				attack.UserId = 44;
				attack.ObjUserId = 7;
				link.Send(attack);
				MSG_RESP_BATTLEPLAYER opponent = link.Receive<MSG_RESP_BATTLEPLAYER>();
				Assert.Equal((0, 7L), (opponent.ErrorCode, opponent.ObjUserId));
				MSG_RESP_BUILDINFO defence = link.Next<MSG_RESP_BUILDINFO>();
				Assert.Equal(7L, defence.UserId);
				Assert.Equal(7L, link.Next<MSG_DBSERVER_ROLEINFO>().UserId);

				link.Send(MsgFactory.Create<MSG_REQUEST_BEGINBATTLE>());
				foreach (MSG_RESP_BUILDINFO_TEMP building in defence.Data.Take(defence.DataLen))
				{
					MSG_REQUEST_DEFENDERBATTLELOSING destroyed = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
					destroyed.Type = 2;
					destroyed.BuildingIndexId = building.IndexId;
					link.Send(destroyed);
				}
				MSG_REQUEST_GETBATTLERESOURCE loot = MsgFactory.Create<MSG_REQUEST_GETBATTLERESOURCE>();
				loot.DataLen = 1;
				loot.Data[0].BuildingIndexId = defence.Data.Take(defence.DataLen).Single(b => b.BuildingId == 6).IndexId;
				loot.Data[0].Value = 300;
				link.Send(loot);
				link.Send(MsgFactory.Create<MSG_REQUEST_FINISHBATTLE>());

				MSG_RESP_FINISHBATTLE result = link.Receive<MSG_RESP_FINISHBATTLE>();
				// All destroyed (100) with the town hall (128): three stars.
				Assert.Equal((228, 300), (result.WinFlag, result.Money));
			}
			using (ServerLink defender = ServerLink.SignIn(servers, 7))
			{
				Assert.Equal(GameState.STARTER_GOLD - 300, defender.LoadBase(7).Money);
				MSG_REQUEST_EMAILINFO mails = MsgFactory.Create<MSG_REQUEST_EMAILINFO>();
				defender.Send(mails);
				MSG_RESP_EMAILINFO reports = defender.Receive<MSG_RESP_EMAILINFO>();
				Assert.Equal((1, 44L, 300, 0), (reports.EmailCount, reports.Data[0].SrcUserId, reports.Data[0].Money, (int)reports.Data[0].ReadFlag));
			}
		}

		[Fact]
		public void AMissionSendsItsBaseFromTheTableAndUsesOneOfTheMissionsLeft()
		{
			using (ServerLink link = SignInAndLoad(44))
			{
				MSG_REQUEST_ECTYPEINFO mission = MsgFactory.Create<MSG_REQUEST_ECTYPEINFO>();
				mission.EctypeId = 1;
				link.Send(mission);

				MSG_RESP_ADDECTYPENUM left = link.Receive<MSG_RESP_ADDECTYPENUM>();
				Assert.Equal((4, 3600u), (left.EctypeNum, left.EctypeRefreshTime));
				MSG_RESP_ECTYPEBUILDING buildings = link.Receive<MSG_RESP_ECTYPEBUILDING>();
				Assert.Equal(new[] { 1, 6, 7, 9 }, buildings.Data.Take(buildings.DataLen).Select(b => (int)b.BuildingId));
				Assert.Equal(1, buildings.EndFlag);
				link.Receive<MSG_RESP_ECTYPESOLDIER>();
				link.Receive<MSG_RESP_ECTYPEHERO>();
				Assert.Equal(1, link.Receive<MSG_RESP_ECTYPEINFO>().EctypeId);
			}
		}

		[Fact]
		public void AnArenaFightTakesTheHigherRankUnlessTheClientReportsItLost()
		{
			using (ServerLink defender = SignInAndLoad(7))
			using (ServerLink attacker = SignInAndLoad(44))
			{
				foreach ((ServerLink link, long id) in new[] { (defender, 7L), (attacker, 44L) })
				{
					MSG_REQUEST_UPDATERACINGHERO defence = MsgFactory.Create<MSG_REQUEST_UPDATERACINGHERO>();
					lock (servers.State)
					{
						defence.Data[0].HeroId = (short)servers.State.AddHero(servers.State.Users[id], 441).IndexId;
					}
					defence.DataLen = 1;
					link.Send(defence);
					link.Drain();
				}
				attacker.Send(MsgFactory.Create<MSG_REQUEST_RACINGINFO>());
				MSG_RESP_RACINGINFO before = attacker.Receive<MSG_RESP_RACINGINFO>();
				Assert.Equal((2u, 7L, 441), (before.RankId, before.EnemyData[0].UserId, (int)before.EnemyData[0].HeadHeroid));

				MSG_REQUEST_RACINGBATTLE fight = MsgFactory.Create<MSG_REQUEST_RACINGBATTLE>();
				fight.ObjUserId = 7;
				attacker.Send(fight);
				MSG_RESP_RACINGBATTLE started = attacker.Receive<MSG_RESP_RACINGBATTLE>();
				Assert.Equal(0, started.ErrorCode);
				attacker.Drain();
				attacker.Send(MsgFactory.Create<MSG_REQUEST_RACINGINFO>());
				Assert.Equal(1u, attacker.Receive<MSG_RESP_RACINGINFO>().RankId);

				MSG_REQUEST_RACINGBATTLEEND lost = MsgFactory.Create<MSG_REQUEST_RACINGBATTLEEND>();
				lost.ObjUserId = 7;
				lost.ReportId = started.ReportId;
				attacker.Send(lost);
				attacker.Drain();
				attacker.Send(MsgFactory.Create<MSG_REQUEST_RACINGINFO>());
				Assert.Equal(2u, attacker.Receive<MSG_RESP_RACINGINFO>().RankId);
			}
		}
	}
}
