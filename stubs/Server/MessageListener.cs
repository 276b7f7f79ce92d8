// Stand-in for the game's servers: a TCP listener on 127.0.0.1 that reads the client's frames with
// the client's own message processor and hands each message to the handler of its opcode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.Network;

namespace Server
{
	/// <summary>
	/// Serves each connection on its own thread. Handlers run one at a time under the shared lock,
	/// so they may read and change the servers' state freely; an opcode with no handler gets no
	/// answer, and a handler that throws ends its connection.
	/// </summary>
	public class MessageListener
	{
		#region Variables

		private readonly TcpListener listener;
		private readonly Dictionary<ushort, Action<Session, IMessage>> handlers;
		private readonly object sync;
		private readonly List<Session> sessions = new List<Session>();

		#endregion

		#region Properties

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Starts listening at once on pPort (0 for a free port).
		/// </summary>
		public MessageListener(int pPort, Dictionary<ushort, Action<Session, IMessage>> pHandlers, object pSync)
		{
			handlers = pHandlers;
			sync = pSync;
			listener = new TcpListener(IPAddress.Loopback, pPort);
			listener.Start();
			new Thread(AcceptLoop) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Stops listening and closes every open connection.
		/// </summary>
		public void Stop()
		{
			listener.Stop();
			lock (sessions)
			{
				foreach (Session aSession in sessions)
				{
					aSession.Close();
				}
			}
		}

		#endregion

		#region Private Methods

		private void AcceptLoop()
		{
			while (true)
			{
				Session aSession;
				try
				{
					aSession = new Session(listener.AcceptTcpClient());
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				lock (sessions)
				{
					sessions.Add(aSession);
				}
				new Thread(() => Serve(aSession)) { IsBackground = true }.Start();
			}
		}

		private void Serve(Session pSession)
		{
			CCMafiaMessageProcessor aProcessor = new CCMafiaMessageProcessor();
			ByteQueue aQueue = new ByteQueue();
			byte[] aBuffer = new byte[4096];
			try
			{
				int aCount;
				while ((aCount = pSession.Read(aBuffer)) > 0)
				{
					aQueue.Enqueue(aBuffer, 0, aCount);
					while (aProcessor.HasMessage(aQueue))
					{
						IMessage aMessage = aProcessor.ReadMessageFromQueue(aQueue);
						Action<Session, IMessage> aHandler;
						if (aMessage != null && handlers.TryGetValue((ushort)aMessage.GetTypeId(), out aHandler))
						{
							lock (sync)
							{
								aHandler(pSession, aMessage);
							}
						}
					}
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception aException)
			{
				Console.Error.WriteLine(aException);
			}
			finally
			{
				pSession.Close();
				lock (sessions)
				{
					sessions.Remove(pSession);
				}
			}
		}

		#endregion
	}
}
