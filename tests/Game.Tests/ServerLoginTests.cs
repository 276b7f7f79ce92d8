using System;
using System.Linq;
using System.Text;
using JALVEDOR.CCMafia.Network;
using Server;
using Xunit;

namespace Game.Tests
{
	public class ServerLoginTests
	{
		[Fact]
		public void LoginThenPlayerInfoBringsTheStarterBaseInLoadingOrder()
		{
			GameServers servers = new GameServers();
			servers.Start(0, 0, 0);
			try
			{
				byte[] key = ServerLink.Key;
				MSG_CLIENT_LOGINTOL toLogin = MsgFactory.Create<MSG_CLIENT_LOGINTOL>();
				toLogin.UserId = 44;
				toLogin.Version = 1001;
				key.CopyTo(toLogin.SessionKey, 0);
				MSG_LOGINSERVER_VALIDATE validate;
				using (ServerLink login = new ServerLink(GameServers.HOST, servers.LoginPort))
				{
					login.Send(toLogin);
					validate = login.Receive<MSG_LOGINSERVER_VALIDATE>();
				}
				string ip = Encoding.UTF8.GetString(validate.Ip, 0, JALVEDOR.Text.GetCStringSize(validate.Ip));
				Assert.Equal((44L, "127.0.0.1", servers.GamePort), (validate.UserId, ip, validate.Port));

				using (ServerLink game = new ServerLink(ip, validate.Port))
				{
					MSG_CLIENT_LOGINTOG toGame = MsgFactory.Create<MSG_CLIENT_LOGINTOG>();
					toGame.UserId = validate.UserId;
					toGame.Version = 1001;
					toGame.WebFlag = 1;
					key.CopyTo(toGame.SessionKey, 0);
					game.Send(toGame);
					Assert.Equal(0, game.Receive<MSG_GAMESERVER_LOGINRESP>().LoginResult);

					MSG_REQUEST_PLAYERINFO playerInfo = MsgFactory.Create<MSG_REQUEST_PLAYERINFO>();
					playerInfo.UserId = validate.UserId;
					game.Send(playerInfo);
					Assert.Equal(44L, game.Receive<MSG_DBSERVER_ROLEINFO>().UserId);
					Assert.Equal(0, game.Receive<MSG_RESP_HEROINFO>().DataLen);
					MSG_RESP_BUILDINFO buildings = game.Receive<MSG_RESP_BUILDINFO>();
					MSG_RESP_BUILDINFO_TEMP[] built = buildings.Data.Take(buildings.DataLen).ToArray();
					Assert.Equal(new[] { 1, 3, 4, 6 }, built.Select(b => (int)b.BuildingId));
					Assert.All(built, b => Assert.Equal(0, b.LevelId));
					Assert.Equal(4, built.Select(b => (b.PosX, b.PosY)).Distinct().Count());
					Assert.Equal(1, buildings.EndFlag);
					MSG_RESP_SOLDIERINFO barrack = game.Receive<MSG_RESP_SOLDIERINFO>();
					Assert.Equal((built[1].IndexId, 0), (barrack.BuildingIndexId, barrack.DataLen));
					Assert.Equal(-1, game.Receive<MSG_RESP_SOLDIERLEVEL>().UpgradeSoldierId);
				}
			}
			finally
			{
				servers.Stop();
			}
		}
	}
}
