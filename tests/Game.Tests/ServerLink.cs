using System;
using System.Net.Sockets;
using System.Text;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.Network;
using Server;
using Xunit;

namespace Game.Tests
{
	/// <summary>One connection that sends and reads frames through the client's own processor.</summary>
	sealed class ServerLink : IDisposable
	{
		public static readonly byte[] Key = Encoding.UTF8.GetBytes("YOUR_ACCESS_KEY");

		readonly TcpClient client;
		readonly ByteQueue queue = new ByteQueue();
		readonly CCMafiaMessageProcessor processor = new CCMafiaMessageProcessor();

		public ServerLink(string pHost, int pPort)
		{
			client = new TcpClient(pHost, pPort) { ReceiveTimeout = 10000 };
		}

		/// <summary>Signs pUserId in through the login and game servers, as the client's AuthManager and NetworkManager do.</summary>
		public static ServerLink SignIn(GameServers pServers, long pUserId)
		{
			MSG_CLIENT_LOGINTOL toLogin = MsgFactory.Create<MSG_CLIENT_LOGINTOL>();
			toLogin.UserId = pUserId;
			toLogin.Version = 1001;
			Key.CopyTo(toLogin.SessionKey, 0);
			using (ServerLink login = new ServerLink(GameServers.HOST, pServers.LoginPort))
			{
				login.Send(toLogin);
				login.Receive<MSG_LOGINSERVER_VALIDATE>();
			}
			ServerLink game = new ServerLink(GameServers.HOST, pServers.GamePort);
			MSG_CLIENT_LOGINTOG toGame = MsgFactory.Create<MSG_CLIENT_LOGINTOG>();
			toGame.UserId = pUserId;
			toGame.Version = 1001;
			toGame.WebFlag = 1;
			Key.CopyTo(toGame.SessionKey, 0);
			game.Send(toGame);
			Assert.Equal(0, game.Receive<MSG_GAMESERVER_LOGINRESP>().LoginResult);
			return game;
		}

		/// <summary>Loads the own base as the client's loading does: player info, then init over; returns the role.</summary>
		public MSG_DBSERVER_ROLEINFO LoadBase(long pUserId)
		{
			MSG_REQUEST_PLAYERINFO playerInfo = MsgFactory.Create<MSG_REQUEST_PLAYERINFO>();
			playerInfo.UserId = pUserId;
			Send(playerInfo);
			MSG_DBSERVER_ROLEINFO role = Receive<MSG_DBSERVER_ROLEINFO>();
			Next<MSG_RESP_SOLDIERLEVEL>();
			Send(MsgFactory.Create<MSG_REQUEST_CLIENTINITOVER>());
			Drain();
			return role;
		}

		/// <summary>Reads past everything the server has sent so far: the keep-alive's echo comes after it.</summary>
		public void Drain()
		{
			Send(MsgFactory.Create<MSG_REQUEST_ACTIVE>());
			Next<MSG_REQUEST_ACTIVE>();
		}

		public void Send(BaseMsg pMessage)
		{
			byte[] frame = new byte[CCMafiaMessageProcessor.MAX_FRAME_SIZE];
			client.GetStream().Write(frame, 0, pMessage.GetBytes(frame, 0));
		}

		/// <summary>The next message, which must be a T.</summary>
		public T Receive<T>()
		{
			return Assert.IsType<T>(ReadOne());
		}

		/// <summary>The next T, passing over other messages.</summary>
		public T Next<T>()
		{
			IMessage message;
			while (!((message = ReadOne()) is T))
			{
			}
			return (T)message;
		}

		IMessage ReadOne()
		{
			byte[] buffer = new byte[4096];
			while (!processor.HasMessage(queue))
			{
				int count = client.GetStream().Read(buffer, 0, buffer.Length);
				Assert.True(count > 0, "connection closed");
				queue.Enqueue(buffer, 0, count);
			}
			return processor.ReadMessageFromQueue(queue);
		}

		public void Dispose()
		{
			client.Close();
		}
	}
}
