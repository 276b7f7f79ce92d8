/*
 * Runs one asynchronous TCP client connection and moves bytes between it and two ByteQueues.
 * Connect starts BeginConnect and a timeout timer; ConnectCallback finishes setup and starts a
 * worker thread that, every ReadWriteSleepTime ms, starts a read when data is available, starts a
 * write when the write queue has bytes, and polls the socket for a broken link. The connection
 * record (StateData) and the lock (clientMutex) are static, so all instances share them and only
 * one connection can be open at a time. Every failure goes through CleanUp, which invalidates and
 * closes the connection, and then HandleException, which raises OnErrorCallback.
 */
using System;

using System.Net.Sockets;

using System.Timers;
using Timer = System.Timers.Timer;

using System.Threading;

namespace JALVEDOR.Network
{
    using JALVEDOR.Log;

    public class SocketConnection
    {

        #region Events and Delegates

        public delegate void ConnectionErrorDelegate(ErrorInfo pErrorInfo, System.Object pExtra);
        /// <summary>
        /// The extra argument carries the exception behind the error, chosen in HandleException.
        /// </summary>
        public event ConnectionErrorDelegate OnErrorCallback = new ConnectionErrorDelegate((pErrorInfo, pExtra) => { });

        public delegate void ConnectionEstablishedDelegate();

        public delegate void DataTransferDelegate(int pDataAmount);
        public event DataTransferDelegate OnDataReceivedCallback = new DataTransferDelegate(pDataAmount => { });
        /// <summary>
        /// OnDataSentCallback receives -1 rather than a byte count.
        /// </summary>
        public event DataTransferDelegate OnDataSentCallback = new DataTransferDelegate(pDataAmount => { });
        public event ConnectionEstablishedDelegate OnConnectionEstablishedCallback = new ConnectionEstablishedDelegate(()=>{ });

        #endregion = = = = = = = = = = = = = = = = = = = = = =

        #region Public Enums

        public enum ErrorType
        {
            Unkown,
            OnConnectError,
            StreamError
        }

        public enum ErrorSubType
        {
            NotApplicable,
            ConnectionTimeout,
            ConnectionError,
            AlreadyConnected,

            ReadError,
            WriteError
        }

        /// <summary>
        /// Connect moves Invalid, Disconnected, DisconnectedWithError or ConnectionTimeout to ConnectionStarted, and
        /// ConnectCallback moves that to Connected. Disconnect gives Disconnected, the timer gives
        /// ConnectionTimeout, and any other failure gives DisconnectedWithError.
        /// </summary>
        public enum State
        {
            Invalid,
            ConnectionStarted,
            Connected,
            Disconnected,
            DisconnectedWithError,
            ConnectionTimeout
        }

        /// <summary>
        /// Built by GetErrorTypeFromLocation from the internal location where the failure happened.
        /// </summary>
        public struct ErrorInfo
        {
            public ErrorSubType SubType { get; internal set; }
            public ErrorType Type { get; internal set; }
        }

        #endregion = = = = = = = = = = = = = = = = = = = = = =

        #region Private Enums

        /// <summary>
        /// Only used to pick the ErrorInfo reported for a failure; ConnectionPolling and
        /// CheckIfConnected fall to the default Unkown / NotApplicable pair.
        /// </summary>
        private enum ErrorInternalLocation
        {
            BeginRead,
            EndRead,
            BeginWrite,
            EndWrite,
            BeginConnect,
            EndConnect,
            TimeoutConnect,
            ConnectionPolling,
            CheckIfConnected
        }
        #endregion = = = = = = = = = = = = = = = = = = = = = =
        #region Private Classes
        /// <summary>
        /// Record of one connection attempt. Connect makes a new one each time, and CleanUp sets
        /// its isValid to false, so the worker thread and async callbacks of an earlier attempt,
        /// which keep their own record, stop touching the socket once it is dropped.
        /// </summary>
        private class ThreadConnectionStateData
        {
            // Threads
            public Thread sendReceiveThread;

            // Writing Stream control
            private volatile bool _readDone;
            /// <summary>
            /// Each flag is false while a BeginRead or BeginWrite is outstanding; the worker thread
            /// starts a new operation only when its flag is true, so at most one read and one write
            /// are in flight. Both start true so the first loop pass can begin.
            /// </summary>
            private volatile bool _writeDone;

            public TcpClient tcpClient;
            public bool isValid;
            public SocketConnection connection;

            public ThreadConnectionStateData()
            {
                this.ReadDone = true;
                this.WriteDone = true;
                this.isValid = true;
            }

            #region public Accessors

            public bool ReadDone
            {
                get { return this._readDone; }
                set { _readDone = value; }
            }

            public bool WriteDone
            {
                get { return this._writeDone; }
                set { _writeDone = value; }
            }

            #endregion = = = = = = = = = = = = = = = = = = = = = =

            #region public Methods

            public void StartThread()
            {
                // One thread per connection; it ends on its own once isValid goes false.
                this.sendReceiveThread = new Thread(SendReceiveThread);
                this.sendReceiveThread.Start();
            }

            /// <summary>
            /// The lock covers only starting operations; the sleep runs outside it so completion
            /// callbacks and the timer can take the lock meanwhile. isValid is checked again under
            /// the lock because CleanUp may clear it during the sleep.
            /// </summary>
            public void SendReceiveThread()
            {
                while (this.isValid)
                {
                    lock (clientMutex) { 
                    if (!this.isValid)
                        break;

                    if (ReadDone)
                    {
                        StartReceivingData(this);
                    }
                    if (WriteDone)
                    {
                        StartWritingData(this);
                    }
                    }
                    Thread.Sleep(NetworkSettings.ReadWriteSleepTime);
                    PollServer();
                }
            }

            private static void StartReceivingData(ThreadConnectionStateData pState)
            {
                lock (clientMutex)
                {

                // Reading only when DataAvailable keeps a BeginRead from sitting pending on an
                // idle socket with ReadDone false. Each read takes at most readBuffer.Length bytes
                // (512 by default).
                if (pState.isValid && pState.tcpClient.GetStream().DataAvailable)
                {
                    try
                    {
                        // Cleared before the call, which may complete at once and set it again.
                        pState.ReadDone = false;
                        pState.tcpClient.GetStream().BeginRead(
                                pState.connection.readBuffer,
                                0,
                            pState.connection.readBuffer.Length,
                                OnDataReceived,
                                pState);
                    }
                    catch (Exception e)
                    {
                        pState.connection.CleanUp(pState);
                        pState.connection.HandleException(e, ErrorInternalLocation.BeginRead);
                    }
                }
                }
            }

            /// <summary>
            /// Completes a read. EndRead runs under the lock; despite its name, bytesSent holds the
            /// bytes read. A result of zero, from a closed stream or a failed EndRead, marks the
            /// read done and enqueues nothing, leaving the polling to notice a closed peer.
            /// </summary>
            private static void OnDataReceived(IAsyncResult pAsynResult)
            {
                int bytesSent = 0;
                var state = pAsynResult.AsyncState as ThreadConnectionStateData;

                lock (clientMutex)    // Lock needed, maybe other events can read again
                {
                    if (state.isValid)
                    {
                        try
                        {
                            bytesSent = state.tcpClient.GetStream().EndRead(
                                            pAsynResult);
                        }
                        catch (Exception e)
                        {
                            state.connection.CleanUp(state);
                            state.connection.HandleException(e, ErrorInternalLocation.EndRead);
                            bytesSent = 0;  // Because the socket is closed we just report that is enqueue zero bytes
                        }
                    }
                    if (bytesSent <= 0)
                        state.ReadDone = true;
                }

                if (bytesSent > 0)
                {
                    // ReadDone is set only after this copy, since the worker thread reuses
                    // readBuffer for its next BeginRead and would overwrite bytes not yet
                    // enqueued.
                    state.connection.ReadByteQueue.Enqueue(state.connection.readBuffer, 0, bytesSent);
                    if (NetworkSettings.Logger.IsLoggable(DebugTag.NET_DATA))
                    {
                        NetworkSettings.Logger.Log(DebugTag.NET_DATA, COMPONENT_NAME, "Data Received\n", BitConverter.ToString(state.connection.readBuffer, 0, bytesSent));
                    }
                    state.ReadDone = true;

                    // Raised outside the lock, so message handling does not hold up the worker
                    // thread or other callbacks.
                    state.connection.OnDataReceivedCallback(bytesSent);
                }
            }

            private static void StartWritingData(ThreadConnectionStateData pState)
            {
                lock (clientMutex)
                {

                if (pState.isValid)
                {
                    ByteQueue writeByteQueue = pState.connection.WriteByteQueue;
                    // Takes at most writeBuffer.Length bytes per write: with 1300 bytes queued and
                    // a 512-byte buffer, writes of 512, 512 and 276 bytes go out on three loop
                    // passes, each once the previous write has completed. When nothing is dequeued
                    // no write starts and WriteDone stays true.
                    int bytesDequeued = writeByteQueue.Dequeue(pState.connection.writeBuffer, 0, pState.connection.writeBuffer.Length);

                    if (bytesDequeued > 0)
                    {
                        try
                        {
                            // Cleared before the call, which may complete at once and set it again.
                            pState.WriteDone = false;
                            // Sends only the dequeued count, not the whole buffer.
                            pState.tcpClient.GetStream().BeginWrite(
                                pState.connection.writeBuffer,
                                    0,
                                bytesDequeued,
                                    OnDataWritten,
                                    pState);
                        }
                        catch (Exception e)
                        {
                            pState.connection.CleanUp(pState);
                            pState.connection.HandleException(e, ErrorInternalLocation.BeginWrite);
                        }

                        // Logs the dequeued bytes even when BeginWrite threw.
                        if (NetworkSettings.Logger.IsLoggable(DebugTag.NET_DATA))
                        {
                            NetworkSettings.Logger.Log(DebugTag.NET_DATA, COMPONENT_NAME, "Data Sent\n", BitConverter.ToString(pState.connection.writeBuffer, 0, bytesDequeued));
                        }
                    }
                }
                }
            }

            private static void OnDataWritten(IAsyncResult pAsynResult)
            {
                var state = pAsynResult.AsyncState as ThreadConnectionStateData;

                lock (clientMutex) // Lock needed, maybe other events can write again
                {
                    if (state.isValid)
                    {
                        try
                        {
                            state.tcpClient.GetStream().EndWrite(
                                pAsynResult);
                        }
                        catch (Exception e)
                        {
                            state.connection.CleanUp(state);
                            state.connection.HandleException(e, ErrorInternalLocation.EndWrite);
                        }
                    }
                    // Set even for an invalid record, so the flag never stays false after a
                    // completion.
                    state.WriteDone = true;
                }

                // Prevents the callback being called when not valid
                if (state.isValid)
                    state.connection.OnDataSentCallback(-1);
            }

            /// Whenever we receive a connection we need to make sure that is not broke, if there is nothing to send and
            /// recieve.
            /// 
            public void PollServer()
            {
                // Runs on every worker-loop pass after the sleep; a link judged broken is cleaned
                // up and then reported with the ConnectionPolling location, which maps to
                // ErrorType.Unkown. The finally block reports it even if CleanUp throws.
                lock (clientMutex)
                {

                if (isValid && !IsConnectedByPolling())
                {
                    try
                    {
                        connection.CleanUp(this);
                    }
                    finally
                    {
                        connection.HandleException(new System.IO.IOException("Connection broken verified by Polling"), ErrorInternalLocation.ConnectionPolling);
                    }
                }
                }
            }

            /// <summary>
            /// Zero-timeout polls return at once. A socket that is readable but has no bytes
            /// available has been closed by the peer, so it reports false; readable with bytes
            /// pending, or not readable, reports true. An error state or a SocketException also
            /// reports false.
            /// </summary>
            public bool IsConnectedByPolling()
            {
                try
                {
                    // Detect if client disconnected                    
                    if (this.tcpClient.Client.Poll(0, SelectMode.SelectError))
                    {
                        return false;
                    }
                    bool part1 = this.tcpClient.Client.Poll(0, SelectMode.SelectRead);
                    bool part2 = (this.tcpClient.Client.Available == 0);
                    bool connected = !(part1 && part2);
                    return connected;
                }
                catch (SocketException)
                {
                    return false;
                }
            }

            #endregion = = = = = = = = = = = = = = = = = = = =
        }
        #endregion = = = = = = = = = = = = = = = = = = = = = =

        #region private Fields and Accessors

        private const string COMPONENT_NAME = "SocketConnection";

        // Internal Client state members
        private Timer connectionTimer;
        /// <summary>
        /// Static, so shared by every instance; null means no connection attempt is active, which
        /// Connect requires.
        /// </summary>
        private static ThreadConnectionStateData StateData { get; set; }
        public string ServerIp { get; private set; }
        public int ServerPort { get; private set; }

        // Buffers
        private byte[] readBuffer, writeBuffer;
        /// <summary>
        /// Filled by completed reads and drained by the owner; the write queue is filled by the
        /// owner and drained by the worker thread.
        /// </summary>
        public ByteQueue ReadByteQueue { get; private set; }

        public ByteQueue WriteByteQueue { get; private set; }

        // Flags & Safety variables
        public State ConnectionState { get; private set; }

        /// <summary>
        /// Static lock used by instance methods, the timer and all socket callbacks. Monitor locks
        /// are reentrant, so CleanUp may take it again from code already holding it.
        /// </summary>
        private static object clientMutex = new object();

        #endregion = = = = = = = = = = = = = = = = = = = = = =

        /// <summary>
        /// Initializes a new instance of the <see cref="SocketConnection"/> class.
        /// </summary>
        /// <param name="pReadByteQueue">The p read byte queue.</param>
        /// <param name="pWriteByteQueue">The p write byte queue.</param>
        public SocketConnection(ByteQueue pReadByteQueue, ByteQueue pWriteByteQueue)
        {
            // Interval is NetworkSettings.ConnectionTimeout in milliseconds (10000, i.e. 10 s, by
            // default); it runs only between Connect and ConnectCallback or CleanUp.
            this.connectionTimer = new Timer(NetworkSettings.ConnectionTimeout);
            this.connectionTimer.Stop();
            this.connectionTimer.Elapsed += this.OnConnectionTimedOut;

            this.readBuffer = new byte[NetworkSettings.ReadBufferSize];
            this.writeBuffer = new byte[NetworkSettings.WriteBufferSize];

            this.ReadByteQueue = pReadByteQueue;
            this.WriteByteQueue = pWriteByteQueue;

            this.ConnectionState = State.Invalid;
            // Clearing the shared static here also drops the record of any connection opened by
            // another instance.
            StateData = null;
        }

        #region public Methods
        /// <summary>
        /// Reconnect the socket to the currently configured <see cref="ServerIp"/> and <see cref="ServerPort"/>.
        /// </summary>
        /// <returns></returns>
        public bool Reconnect()
        {
            // Reuses the address saved by the last Connect; before any Connect these are null and
            // 0.
            return Connect(this.ServerIp, this.ServerPort);
        }

        /// <summary>
        /// Connect the specified server IP and port.
        /// </summary>
        /// <param name="pIpAddress">The server ip.</param>
        /// <param name="pPort">The server port.</param>
        /// <returns></returns>
        public bool Connect(string pIpAddress, int pPort)
        {
            // Returns true once BeginConnect has started; success then arrives through
            // OnConnectionEstablishedCallback and failure through OnErrorCallback, from
            // ConnectCallback or the timeout timer.
            lock (clientMutex)
            {
                if (StateData == null)
                {
                    if (this.ConnectionState == State.Invalid
                        || this.ConnectionState == State.Disconnected
                        || this.ConnectionState == State.DisconnectedWithError
                        || this.ConnectionState == State.ConnectionTimeout)
                    {
                        // Save the server IP and port
                        this.ServerPort = pPort;
                        this.ServerIp = pIpAddress;

                        // A fresh record per attempt, so callbacks of an earlier attempt keep
                        // their own, already invalid, record.
                        StateData = new ThreadConnectionStateData();

                        try
                        {
                            StateData.connection = this;

                            StateData.tcpClient = new TcpClient();
                            // Makes sure it does not buffer the data
                            StateData.tcpClient.NoDelay = true;

                            // Set before the call, which may complete at once.
                            this.ConnectionState = State.ConnectionStarted;

                            // No need for the thread sleeping
                            this.connectionTimer.Start();

                            // Start The Connection (Asynchronous)
                            StateData.tcpClient.BeginConnect(this.ServerIp, this.ServerPort, ConnectCallback, StateData);

                            return true;

                        }
                        catch (Exception e)
                        {
                            // CleanUp leaves DisconnectedWithError, and the BeginConnect location
                            // reports OnConnectError / ConnectionError, which ServerConnection
                            // raises as OnConnectionFailed.
                            CleanUp(StateData);
                            this.HandleException(e, ErrorInternalLocation.BeginConnect);
                        }

                        return false;
                    }
                }

                // Reached when a connection exists or the state is not one of the four above. The
                // current connection is closed and reported as an error mapped to
                // ErrorType.Unkown.
                this.CleanUp(StateData);
                this.HandleException(new System.IO.IOException("Socket is already Connected."), ErrorInternalLocation.CheckIfConnected);
                return false;
            } // end lock
        }

        /// <summary>
        /// Acts only in the Connected state; during ConnectionStarted it just logs a warning and
        /// the attempt goes on. A disconnect made here sets Disconnected without raising
        /// OnErrorCallback.
        /// </summary>
        public void Disconnect()
        {
            lock (clientMutex)
            {
                if (StateData != null && this.ConnectionState == State.Connected)
                {
                    // The explicit Disconnected state keeps a requested close apart from
                    // DisconnectedWithError, so a later Connect still accepts it.
                    CleanUp(StateData, SocketConnection.State.Disconnected);
                } else {
                    NetworkSettings.Logger.Log(DebugTag.WARNING, COMPONENT_NAME, "Disconnected function called when already disconected.");
                    NetworkSettings.Logger.Log(DebugTag.WARNING, COMPONENT_NAME, Environment.StackTrace);
                }
            }
        }
        #endregion = = = = = = = = = = = = = = = = = = = =

        #region event Callbacks

        /// <summary>
        /// Called when The Time elapsed for connection, it basically kills the connection.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs"/> instance containing the event data.</param>
        private void OnConnectionTimedOut(System.Object source, ElapsedEventArgs e)
        {
            // Runs on a timer thread after ConnectionTimeout ms. Only an attempt still in
            // ConnectionStarted is dropped: closing the client ends the pending BeginConnect, and
            // its ConnectCallback then finds the record invalid and returns.
            lock (clientMutex)
            {

                if (this.ConnectionState == State.ConnectionStarted)
                {
                    CleanUp(StateData, SocketConnection.State.ConnectionTimeout);
                    HandleException(new System.IO.IOException("Connection Timed Out"), ErrorInternalLocation.TimeoutConnect);
                }

            }
        }

        /// <summary>
        /// Runs on the thread that completes BeginConnect.
        /// </summary>
        private static void ConnectCallback(IAsyncResult pAsynResult)
        {
            var state = pAsynResult.AsyncState as ThreadConnectionStateData;



            lock (clientMutex)
            {
                try
                {
                    // A record invalidated by the timeout or a failure means this completion
                    // belongs to a dropped attempt.
                    if (!state.isValid)
                        return;

                    state.tcpClient.EndConnect(pAsynResult);

                    ///> If everything goes OK we should Finish the setup of the connection
                    if (state.connection.ConnectionState == State.ConnectionStarted)
                    {
                        // Has effect only when NetworkSettings.SetKeepAlive is true, which is
                        // false by default.
                        SetKeepAlive(state.tcpClient.Client);
                        // Stopping the timer before entering Connected keeps a late tick from
                        // dropping a connected socket; the timer handler also ignores any state
                        // but ConnectionStarted.
                        state.connection.connectionTimer.Stop();
                        state.connection.ConnectionState = State.Connected;
                        state.StartThread();
                    }
                }
                catch (Exception e)
                {
                    state.connection.CleanUp(state);
                    state.connection.HandleException(e, ErrorInternalLocation.EndConnect);
                }

                // Checked after the try so the event fires only for a completed setup, still
                // inside the lock.
                if (state.isValid && state.connection.ConnectionState == State.Connected)
                {
                    state.connection.OnConnectionEstablishedCallback();
                }
            }
        }
        #endregion = = = = = = = = = = = = = = = = = = = =

        #region private Methods

        /// <summary>
        /// After logging, picks the ErrorInfo from the location and raises OnErrorCallback once.
        /// The extra argument is the inner SocketException when the exception is an IOException
        /// wrapping one, and otherwise the exception itself.
        /// </summary>
        private void HandleException(Exception pException, ErrorInternalLocation pErrLocation)
        {
            NetworkSettings.Logger.Log(DebugTag.ERROR, COMPONENT_NAME, "Main Exception = ", pException.GetType().Name);
            NetworkSettings.Logger.Log(DebugTag.ERROR, COMPONENT_NAME, "Error Internal Location = ", pErrLocation.ToString());
            // Generic / High level type erros types throwns.
            ErrorInfo errInfo = GetErrorTypeFromLocation(pErrLocation);

            // Low level type error handling
            if (pException is System.IO.IOException)
            {
                var currentSocketException = (pException as System.IO.IOException);

                if (currentSocketException.InnerException is SocketException)
                {
                    var socketException = (currentSocketException.InnerException as SocketException);

                    NetworkSettings.Logger.Log(DebugTag.ERROR, COMPONENT_NAME, "Socket Error Type = ", socketException.SocketErrorCode.ToString());
                    NetworkSettings.Logger.Log(DebugTag.ERROR, COMPONENT_NAME, "Socket Message = ", socketException.Message);

                    this.OnErrorCallback(errInfo, socketException);
                }
                else
                {
                    this.OnErrorCallback(errInfo, pException);
                }
            }
            else if (pException is SocketException)
            {
                this.OnErrorCallback(errInfo, pException);
            }
            else
            {
                this.OnErrorCallback(errInfo, pException);
            }

            NetworkSettings.Logger.Log(DebugTag.ERROR, COMPONENT_NAME, pException.Message);
            NetworkSettings.Logger.Log(DebugTag.ERROR, COMPONENT_NAME, "\n", pException.StackTrace + "\n");
        }

        /// <summary>
        /// Example: EndRead gives StreamError / ReadError, TimeoutConnect gives OnConnectError /
        /// ConnectionTimeout, and any location without a case gives Unkown / NotApplicable.
        /// </summary>
        private ErrorInfo GetErrorTypeFromLocation(ErrorInternalLocation pErrLocation)
        {
            #region locals
            ErrorInfo r;
            r = new ErrorInfo();
            #endregion = = = = = = = = = = = = = = = = = = = = = =

            switch (pErrLocation)
            {

                case ErrorInternalLocation.BeginRead:
                case ErrorInternalLocation.EndRead:
                    r.Type = ErrorType.StreamError;
                    r.SubType = ErrorSubType.ReadError;

                    break;
                case ErrorInternalLocation.BeginWrite:
                case ErrorInternalLocation.EndWrite:
                    r.Type = ErrorType.StreamError;
                    r.SubType = ErrorSubType.WriteError;

                    break;
                case ErrorInternalLocation.BeginConnect:
                case ErrorInternalLocation.EndConnect:
                    r.Type = ErrorType.OnConnectError;
                    r.SubType = ErrorSubType.ConnectionError;

                    break;
                case ErrorInternalLocation.TimeoutConnect:
                    r.Type = ErrorType.OnConnectError;
                    r.SubType = ErrorSubType.ConnectionTimeout;

                    break;

                default:
                    r.Type = ErrorType.Unkown;
                    r.SubType = ErrorSubType.NotApplicable;

                    break;

            }

            return r;
        }

        /// <summary>
        /// Marks the record invalid first so the worker thread and pending callbacks stop, then
        /// closes the client and clears StateData so a new Connect is accepted. It raises no event;
        /// callers that report an error call HandleException afterwards. Disconnect and the timeout
        /// pass their own state instead of DisconnectedWithError.
        /// </summary>
        private void CleanUp(ThreadConnectionStateData pData, State pNewState = State.DisconnectedWithError)
        {
            lock (clientMutex)
            {
                this.ConnectionState = pNewState;
                this.connectionTimer.Stop();
                pData.isValid = false;

                if (pData.tcpClient != null)
                    pData.tcpClient.Close();

                StateData = null;
            }
        }

        /// <summary>
        /// Values come from NetworkSettings in milliseconds, 1000 each by default.
        /// </summary>
        private static void SetKeepAlive(Socket pSocket)
        {
            if (NetworkSettings.SetKeepAlive)
            {
                StateData.tcpClient.Client.SetKeepAlive(NetworkSettings.KeepAliveInactivity, NetworkSettings.KeepAliveInterval);
            }
        }
        #endregion = = = = = = = = = = = = = = = = = = = = = =
    }
}
