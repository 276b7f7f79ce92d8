namespace JALVEDOR.Network {
    using JALVEDOR.Log;

    /// <summary>
    /// Process-wide settings; the setters are internal. Buffer sizes and ConnectionTimeout are read
    /// when a SocketConnection is built, so later changes only affect new instances.
    /// ReadWriteSleepTime is read on every pass of the send/receive loop.
    /// </summary>
    public static class NetworkSettings {

        static NetworkSettings()
        {
            ConnectionTimeout = 10000;    // 10 seconds
            ReadBufferSize = 512;           // 0.5 KB
            WriteBufferSize = 512;          // 0.5 KB
            Logger = new JALVEDOR.Log.DummyLogger(3u, null, 1);
            ReadWriteSleepTime = 100;     // 100 milliseconds
             // Both keep-alive values are in milliseconds and are applied only when SetKeepAlive
             // is true.
             KeepAliveInactivity = 1 * 1000;    // Inactivity time before keep alive packets (in milisseconds)
             KeepAliveInterval = 1 * 1000;  // Interval between keep alive packets (in milisseconds)
            SetKeepAlive = false; // Socket keep alive feature is disabled by default
            PingerInterval = 10f;
            PingerResponseWait = 8f;
        }

        public static int ConnectionTimeout { get; internal set; }

        public static int ReadBufferSize { get; internal set; }

        public static int WriteBufferSize { get; internal set; }

        public static int ReadWriteSleepTime { get; internal set; }

        public static uint KeepAliveInterval { get; internal set; }

        public static uint KeepAliveInactivity { get; internal set; }

        public static bool SetKeepAlive { get; internal set; }

        public static float PingerInterval { get; internal set; }

        public static float PingerResponseWait { get; internal set; }

        public static ILogger Logger { get; internal set; }
    }
}
