using System;
using System.Linq;
using System.Text;
using JALVEDOR.CCMafia.Network;
using Server;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game server's jobs, driven with the client's own messages over a socket.</summary>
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

		MSG_RESP_BUILDINFO_TEMP[] Buildings(ServerLink pLink, long pUserId)
		{
			MSG_REQUEST_PLAYERINFO playerInfo = MsgFactory.Create<MSG_REQUEST_PLAYERINFO>();
			playerInfo.UserId = pUserId;
			pLink.Send(playerInfo);
			MSG_RESP_BUILDINFO buildings = pLink.Next<MSG_RESP_BUILDINFO>();
			pLink.Next<MSG_RESP_SOLDIERLEVEL>();
			return buildings.Data.Take(buildings.DataLen).ToArray();
		}

		[Fact]
		public void ABuildingIsUnderConstructionUntilItsTimeHasPassedAndCostsItsPrice()
		{
			using (ServerLink link = SignInAndLoad(44))
			{
				MSG_REQUEST_CREATEBUILD build = MsgFactory.Create<MSG_REQUEST_CREATEBUILD>();
				build.IndexId = -1;
				build.BuildingId = 9;
				build.PosX = 20;
				build.PosY = 20;
				link.Send(build);

				MSG_RESP_CREATEBUILD created = link.Receive<MSG_RESP_CREATEBUILD>();
				Assert.Equal((9, -1, 60), (created.BuildingId, created.LevelId, created.NeedTime));
				MSG_RESP_UPDATE_MONEY gold = link.Receive<MSG_RESP_UPDATE_MONEY>();
				// The archer tower's first level costs 1000 gold (Building.xml).
				Assert.Equal((MoneyType.Gold, GameState.STARTER_GOLD - 1000u), ((MoneyType)gold.btMoneyType, gold.dwMoney));

				servers.AdvanceClock(59);
				Assert.DoesNotContain(Buildings(link, 44), b => b.IndexId == created.IndexId);
				servers.AdvanceClock(1);
				Assert.Equal(created.IndexId, link.Next<MSG_RESP_BUILDCOMPLETE>().IndexId);
				Assert.Equal(0, Buildings(link, 44).Single(b => b.IndexId == created.IndexId).LevelId);
			}
		}

		[Fact]
		public void SoldiersJoinTheBarrackOneByOneAsTheirTrainingEnds()
		{
			using (ServerLink link = SignInAndLoad(44))
			{
				MSG_REQUEST_CREATESOLDIER train = MsgFactory.Create<MSG_REQUEST_CREATESOLDIER>();
				train.BuildingIndexId = Buildings(link, 44).Single(b => b.BuildingId == 3).IndexId;
				train.SoldierId = 1;
				train.SoldierNum = 2;
				link.Send(train);

				// Soldier 1 trains in 20 s for 25 mana (Soldier.xml).
				Assert.Equal(40, link.Receive<MSG_RESP_CREATESOLDIER>().NeedTime);
				Assert.Equal(GameState.STARTER_MANA - 50u, link.Receive<MSG_RESP_UPDATE_MONEY>().dwMoney);
				servers.AdvanceClock(20);
				Assert.Equal(1, link.Next<MSG_RESP_SOLDIERCOMPLETE>().SoldierId);
				servers.AdvanceClock(20);
				Assert.Equal(1, link.Next<MSG_RESP_SOLDIERCOMPLETE>().SoldierId);

				MSG_REQUEST_PLAYERINFO playerInfo = MsgFactory.Create<MSG_REQUEST_PLAYERINFO>();
				playerInfo.UserId = 44;
				link.Send(playerInfo);
				MSG_RESP_SOLDIERINFO barrack = link.Next<MSG_RESP_SOLDIERINFO>();
				Assert.Equal((1, 1, 2), (barrack.DataLen, (int)barrack.Data[0].Id, (int)barrack.Data[0].Num));
			}
		}

		[Fact]
		public void AMineProducesByTheHourAndCollectingMovesItIntoTheVault()
		{
			using (ServerLink link = SignInAndLoad(44))
			{
				servers.AdvanceClock(3600);
				MSG_REQUEST_GAINRESBUILDING collect = MsgFactory.Create<MSG_REQUEST_GAINRESBUILDING>();
				collect.IndexId = Buildings(link, 44).Single(b => b.BuildingId == 4).IndexId;
				link.Send(collect);

				// The gold mine makes 200 an hour (Building.xml).
				Assert.Equal(0, link.Receive<MSG_RESP_GAINRESBUILDING>().Storage);
				Assert.Equal(GameState.STARTER_GOLD + 200u, link.Receive<MSG_RESP_UPDATE_MONEY>().dwMoney);
			}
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
		public void WorldChatReachesThePollersAndPrivateChatItsTarget()
		{
			using (ServerLink reader = SignInAndLoad(44))
			using (ServerLink writer = SignInAndLoad(45))
			{
				MSG_REQUEST_CHAT world = MsgFactory.Create<MSG_REQUEST_CHAT>();
				Encoding.UTF8.GetBytes("hello").CopyTo(world.Content, 0);
				writer.Send(world);
				MSG_REQUEST_CHAT whisper = MsgFactory.Create<MSG_REQUEST_CHAT>();
				whisper.Type = 1;
				whisper.ObjUserId = 44;
				Encoding.UTF8.GetBytes("psst").CopyTo(whisper.Content, 0);
				writer.Send(whisper);
				writer.Drain();

				MSG_RESPONSE_CHAT privately = reader.Receive<MSG_RESPONSE_CHAT>();
				Assert.Equal((45L, "psst"), (privately.UserId, GameServers.CString(privately.Content)));
				reader.Send(MsgFactory.Create<MSG_REQUEST_GETWORLDCHAT>());
				MSG_RESP_GETWORLDCHAT lines = reader.Receive<MSG_RESP_GETWORLDCHAT>();
				Assert.Equal((1, 45L, "hello"), (lines.DataLen, lines.Data[0].UserId, GameServers.CString(lines.Data[0].Content)));
			}
		}

		[Fact]
		public void TheTutorialProgressSentIsInTheNextRoleInfo()
		{
			using (ServerLink link = SignInAndLoad(44))
			{
				MSG_REQUEST_UPDATEGUIDE guide = MsgFactory.Create<MSG_REQUEST_UPDATEGUIDE>();
				guide.UserId = 44;
				guide.Guide = 5;
				link.Send(guide);
				link.Drain();
			}
			using (ServerLink link = ServerLink.SignIn(servers, 44))
			{
				Assert.Equal(5, link.LoadBase(44).Guide);
			}
		}

		[Fact]
		public void HiringAHeroWithGemsDrawsAHeroOfTheTableForItsPrice()
		{
			lock (servers.State)
			{
				servers.State.GetOrCreateUser(44).Gems = 500;
			}
			using (ServerLink link = SignInAndLoad(44))
			{
				MSG_REQUEST_CREATEHERO hire = MsgFactory.Create<MSG_REQUEST_CREATEHERO>();
				hire.Num = 1;
				link.Send(hire);

				MSG_RESP_CREATEHERO hired = link.Receive<MSG_RESP_CREATEHERO>();
				Assert.Equal((1, 1), (hired.Type, hired.DataLen));
				Assert.Contains((int)hired.Data[0].HeroId, new[] { 441, 442 });
				// Hero.xml's NeedCash: 150 gems a hero.
				Assert.Equal(350u, link.Receive<MSG_RESP_UPDATE_MONEY>().dwMoney);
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
