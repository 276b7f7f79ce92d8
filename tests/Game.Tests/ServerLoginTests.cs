using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.Network;
using Server;
using Xunit;

namespace Game.Tests
{
	public class ServerLoginTests
	{
		/// <summary>One connection that sends and reads frames through the client's own processor.</summary>
		sealed class Link : IDisposable
		{
			readonly TcpClient client;
			readonly ByteQueue queue = new ByteQueue();
			readonly CCMafiaMessageProcessor processor = new CCMafiaMessageProcessor();

			public Link(string pHost, int pPort)
			{
				client = new TcpClient(pHost, pPort) { ReceiveTimeout = 10000 };
			}

			public void Send(BaseMsg pMessage)
			{
				byte[] frame = new byte[CCMafiaMessageProcessor.MAX_FRAME_SIZE];
				client.GetStream().Write(frame, 0, pMessage.GetBytes(frame, 0));
			}

			public T Receive<T>()
			{
				byte[] buffer = new byte[4096];
				while (!processor.HasMessage(queue))
				{
					int count = client.GetStream().Read(buffer, 0, buffer.Length);
					Assert.True(count > 0, "connection closed");
					queue.Enqueue(buffer, 0, count);
				}
				return Assert.IsType<T>(processor.ReadMessageFromQueue(queue));
			}

			public void Dispose()
			{
				client.Close();
			}
		}

		[Fact]
		public void LoginThenPlayerInfoBringsTheStarterBaseInLoadingOrder()
		{
			GameServers servers = new GameServers();
			servers.Start(0, 0, 0);
			try
			{
				byte[] key = Encoding.UTF8.GetBytes("YOUR_ACCESS_KEY");
				MSG_CLIENT_LOGINTOL toLogin = MsgFactory.Create<MSG_CLIENT_LOGINTOL>();
				toLogin.UserId = 44;
				toLogin.Version = 1001;
				key.CopyTo(toLogin.SessionKey, 0);
				MSG_LOGINSERVER_VALIDATE validate;
				using (Link login = new Link(GameServers.HOST, servers.LoginPort))
				{
					login.Send(toLogin);
					validate = login.Receive<MSG_LOGINSERVER_VALIDATE>();
				}
				string ip = Encoding.UTF8.GetString(validate.Ip, 0, JALVEDOR.Text.GetCStringSize(validate.Ip));
				Assert.Equal((44L, "127.0.0.1", servers.GamePort), (validate.UserId, ip, validate.Port));

				using (Link game = new Link(ip, validate.Port))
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
