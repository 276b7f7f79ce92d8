// Stand-in for the game's servers: one client connection to the login or the game server.
using System;
using System.IO;
using System.Net.Sockets;
using JALVEDOR.CCMafia.Network;

namespace Server
{
	/// <summary>
	/// One client connection; the game server notes here which user signed in on it.
	/// </summary>
	public class Session
	{
		#region Variables

		private readonly TcpClient client;
		private readonly NetworkStream stream;

		#endregion

		#region Properties

		/// <summary>
		/// The user signed in on this connection, 0 until the game login succeeds.
		/// </summary>
		public long UserId { get; set; }

		/// <summary>
		/// True once the connection has closed.
		/// </summary>
		public bool Closed { get; private set; }

		#endregion

		#region Public Methods

		public Session(TcpClient pClient)
		{
			client = pClient;
			stream = pClient.GetStream();
		}

		/// <summary>
		/// Reads what the client has sent; 0 once it has closed.
		/// </summary>
		public int Read(byte[] pBuffer)
		{
			return stream.Read(pBuffer, 0, pBuffer.Length);
		}

		/// <summary>
		/// Writes one message as a frame of the client's wire format; a closed connection drops it.
		/// </summary>
		public void Send(BaseMsg pMessage)
		{
			byte[] aFrame = new byte[CCMafiaMessageProcessor.MAX_FRAME_SIZE];
			int aLength = pMessage.GetBytes(aFrame, 0);
			lock (this)
			{
				try
				{
					stream.Write(aFrame, 0, aLength);
				}
				catch (IOException)
				{
					Closed = true;
				}
				catch (ObjectDisposedException)
				{
					Closed = true;
				}
			}
		}

		public void Close()
		{
			Closed = true;
			client.Close();
		}

		#endregion
	}
}
