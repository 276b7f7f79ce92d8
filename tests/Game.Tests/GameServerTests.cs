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
			servers.Start(0, 0, 0);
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
	}
}
