using System;

namespace JALVEDOR.Network
{

    using JALVEDOR.Log;

    /// <summary>
    /// Wraps one SocketConnection and owns its two queues. Outgoing messages are written into the
    /// send queue, received bytes are turned into messages by MessageProcessor, and socket errors
    /// become connect-failed or disconnected events.
    /// </summary>
    public class ServerConnection
    {

        #region Events and Delegates

        public delegate void MessageReceivedDelegate(IMessage pMessage, ServerConnection pConn);
        /// <summary>
        /// Every event starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event MessageReceivedDelegate OnMessageReceived = new MessageReceivedDelegate((pMsg, pConn) => { });

        public delegate void ConnectionDelegate(ServerConnection pConn);
        public event ConnectionDelegate OnServerDisconnected = new ConnectionDelegate((pConn) => { });
        public event ConnectionDelegate OnServerConnected = new ConnectionDelegate((pConn) => { });
        public event ConnectionDelegate OnConnectionFailed = new ConnectionDelegate((pConn) => { });

        #endregion = = = = = = = = = = = = = = = = = = = = = = =

        private const string COMPONENT_NAME = "ServerConnection";

        // SocketClient members
        private SocketConnection socketConnection;
        private ByteQueue sendBuffer, receiveBuffer;

        public ServerConnection(IMessageProcessor pMessageProcessor)
        {

            MessageProcessor = pMessageProcessor;

            sendBuffer = new ByteQueue();
            receiveBuffer = new ByteQueue();

            // The receive queue goes first because SocketConnection takes (read, write).
            socketConnection = new SocketConnection(receiveBuffer, sendBuffer);

            // Bind SocketClient events to local delegates.
            socketConnection.OnErrorCallback += OnErrorCallback;
            socketConnection.OnDataReceivedCallback += OnDataReceived;
            socketConnection.OnConnectionEstablishedCallback += OnServerConnectedCallback;
        }

        #region Public Accessors

        public IMessageProcessor MessageProcessor {get; private set;}
        public string ServerIp { get { return this.socketConnection.ServerIp; } }
        public int ServerPort { get { return this.socketConnection.ServerPort;} }

        public System.Object ConnectionState
        {
            get;
            private set;
        }

        #endregion = = = = = = = = = = = = = = = = = = = = =

        #region Public Methods

        /// <summary>
        /// Returns once the attempt starts. The outcome arrives later through OnServerConnected or
        /// OnConnectionFailed. pState is kept until an error clears it.
        /// </summary>
        public void Connect(string pIpAddress, int pPort, System.Object pState = null)
        {
            this.ConnectionState = pState;

            // The queues are emptied before the attempt, which drops bytes left from an earlier
            // session; the connected handlers may already queue their first message during it.
            sendBuffer.Clear();
            receiveBuffer.Clear();
            socketConnection.Connect(pIpAddress, pPort);
        }

        public void Disconnect()
        {
            this.socketConnection.Disconnect();
        }

        public bool IsConnected()
        {
            return this.socketConnection.ConnectionState == SocketConnection.State.Connected;
        }

        #endregion = = = = = = = = = = = = = = = = = = = = = = = =

        #region Event Callbacks

        /// <summary>
        /// Only connect and timeout errors raise OnConnectionFailed. Read, write, polling and
        /// already-connected errors all raise OnServerDisconnected. Handler exceptions are logged
        /// and swallowed.
        /// </summary>
        private void OnErrorCallback(SocketConnection.ErrorInfo pErrInfo, System.Object extra)
        {
            try
            {
                if (pErrInfo.Type == SocketConnection.ErrorType.OnConnectError)
                {
                    this.OnConnectionFailed(this);
                }
                else
                {
                    this.OnServerDisconnected(this);
                }
            }
            catch(Exception e)
            {
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, "Exception caught at OnErrorCallback delegate call.");
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, e.Message);
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, e.StackTrace);
            }

            ConnectionState = null;
        }

        private void OnServerConnectedCallback()
        {
            try
            {
                this.OnServerConnected(this);
            }
            catch (Exception e)
            {
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, "Exception caught at OnServerConnected delegate call.");
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, e.Message);
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, e.StackTrace);
            }
        }

        /// <summary>
        /// Runs on the I/O callback thread, not the caller's thread. It drains every complete
        /// message, and a partial one stays queued for the next read. An exception in a handler
        /// stops the draining until more data arrives.
        /// </summary>
        private void OnDataReceived(int pAmount)
        {
            try
            {
                while (this.MessageProcessor.HasMessage(this.receiveBuffer))
                {
                IMessage msg = this.MessageProcessor.ReadMessageFromQueue(this.receiveBuffer);

                    if (msg != null)
                    {
                        this.OnMessageReceived(msg, this);
                    }
                }
            }
            catch (Exception e)
            {
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, "Exception caught at OnDataReceived delegate call.");
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, e.Message);
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, e.StackTrace);
            }
        }

        /// <summary>
        /// Only queues the bytes; the send/receive thread writes them on its next pass.
        /// </summary>
        public void SendMessage(IMessage pMessage)
        {
            if (NetworkSettings.Logger.IsLoggable(DebugTag.NET_INFO))
            {
                NetworkSettings.Logger.Log(DebugTag.NET_INFO, COMPONENT_NAME, "Message with ID ", pMessage.GetTypeId().ToString(), " was written to the queue.");
            }
            pMessage.WriteToByteQueue(this.sendBuffer);
        }

        #endregion = = = = = = = = = = = = = = = = = = = = = =
    }
}
