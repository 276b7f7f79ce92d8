/*
 * Runs the login to the game server in three stages. It asks the authentication singleton for
 * credentials, then connects to the server address those credentials name, then sends a login
 * message and, once the server accepts it, asks for the player's info. AuthData is the state the
 * stages share: it is set just before connecting, read by the connect and login handlers, and set
 * back to null when the game server fails. InitConnection starts the chain, and each later step
 * runs from a callback that the constructor registers for the StateGame state. A failed stage
 * posts a disconnect notification and, for the known causes, a connection-failed notification that
 * names the stage.
 */
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.Network;

namespace JALVEDOR.CCMafia.Network
{
    public class NetworkManager
    {
        /// <summary>
        /// Built on the first read of Instance, which is also when the constructor registers the
        /// connection and message handlers.
        /// </summary>
        private static NetworkManager instance = null;

        public static NetworkManager Instance
        {
            get
            {
                if(null == instance)
                {
                    instance = new NetworkManager();
                }
                return instance;
            }
        }

        private string COMPONENT_NAME = "NetworkManager";
        private CCMafiaServerConnection serverConnection;
        private NotificationCenter notificationsCenter;

        /// <summary>
        /// Holds the credentials of the current attempt. It is null until the first successful
        /// authentication and becomes null again after a game-server failure.
        /// </summary>
        public JALVEDOR.CCMafia.Authentication.AuthManager.AuthData AuthData { get; private set; }
        private AuthManager authManager;

        /// <summary>
        /// Returns long.MinValue as a no-user value while AuthData is null.
        /// </summary>
        public long UserId
        {
            get
            {
                if(null != AuthData)
                {
                    return AuthData.UserId;
                }
                else
                {
                    return long.MinValue;
                }
            }
        }

        private NetworkManager()
        {
            authManager = AuthManager.Instance;
            serverConnection = CCMafiaServerConnection.Instance;
            notificationsCenter = NotificationCenter.Instance;

            //Register for network actions
            serverConnection.RegisterOnConnectDelegate(OnServerConnected, CCMafiaServerConnection.StateGame);
            serverConnection.RegisterOnConnectionFailedDelegate(OnConnectionFail, CCMafiaServerConnection.StateGame);

            serverConnection.RegisterOnMessageReceivedDelegate<MSG_GAMESERVER_LOGINRESP>(OnMessageReceived_MSG_GAMESERVER_LOGINRESP, CCMafiaServerConnection.StateGame);
        }

        /// <summary>
        /// Returns at once; the outcome arrives in OnPlayerAuthenticatedCallback.
        /// </summary>
        public void InitConnection()
        {
            authManager.AuthenticatePlayer(OnPlayerAuthenticatedCallback);
        }

        /// <summary>
        /// Any error code other than the two handled below gets only the disconnect notification.
        /// </summary>
        private void OnPlayerAuthenticatedCallback(AuthManager.AuthData pAuthData, AuthManager.ErrorCode pError)
        {
            if(AuthManager.ErrorCode.None == pError)
            {
                ConnectToGameServer(pAuthData);
            }
            else
            {
                notificationsCenter.Notify(GameConnectManagerNotification.MSG_GAME_DISCONNECT);
                switch(pError)
                {
                case AuthManager.ErrorCode.LoginServerError:
                    notificationsCenter.Notify("JALVEDOR.NC.Manager.Network.CONNECTION_FAILED", NetworkManagerNotification.ConnectionFailedInfo.OnLoginServer);
                    break;
                    
                case AuthManager.ErrorCode.SOPServerError:
                    notificationsCenter.Notify("JALVEDOR.NC.Manager.Network.CONNECTION_FAILED", NetworkManagerNotification.ConnectionFailedInfo.OnSOPServer);
                    break;
                }
            }
        }

        /// <summary>
        /// AuthData is stored before Connect because OnServerConnected reads it to build the login
        /// message.
        /// </summary>
        private void ConnectToGameServer(AuthManager.AuthData pAuthData)
        {
            if(serverConnection.IsConnected())
            {
                serverConnection.Disconnect();
            }

            AuthData = pAuthData;
            SopDebugLog.Log("playeriggid:" + AuthData.UserId + " will login game server");
            serverConnection.Connect(AuthData.GameServerIp, AuthData.GameServerPort, CCMafiaServerConnection.StateGame);
        }

        private void OnServerConnected()
        {
            SopDebugLog.Log("player connect game server successful!");
            SopDebugLog.Log("player will login game server now!");
            MSG_CLIENT_LOGINTOG msgLoginTog = MsgFactory.Create<MSG_CLIENT_LOGINTOG>();
            msgLoginTog.UserId = AuthData.UserId;
            msgLoginTog.Version = AuthData.Version;
            msgLoginTog.WebFlag = 1;
            byte[] accessKeyBytes = System.Text.Encoding.UTF8.GetBytes(AuthData.AccessKey);
            // SessionKey must be at least as long as the key's UTF-8 bytes, or Array.Copy throws.
            // The bytes are written from index 0, and any later bytes of SessionKey keep their old
            // values.
            System.Array.Copy(accessKeyBytes, msgLoginTog.SessionKey, accessKeyBytes.Length); // Copy the access key into the login message
            serverConnection.SendMessage(msgLoginTog);
            // Pinging starts only after the login message has been sent.
            serverConnection.StartPingingServer();
        }

        private void OnConnectionFail()
        {
            SopDebugLog.Log("player connect game server failed!");
            notificationsCenter.Notify(GameConnectManagerNotification.MSG_GAME_DISCONNECT);
            NetworkSettings.Logger.Log(32, COMPONENT_NAME, "NetworkManager.OnConnectionFail\n");
            // AuthData is logged before the next line clears it; in the other order, ToString
            // would be called on null.
            NetworkSettings.Logger.Log(32, COMPONENT_NAME, AuthData.ToString());
            AuthData = null;
            notificationsCenter.Notify("JALVEDOR.NC.Manager.Network.CONNECTION_FAILED", NetworkManagerNotification.ConnectionFailedInfo.OnGameServer);
        }

        private void OnMessageReceived_MSG_GAMESERVER_LOGINRESP(IMessage pMessage)
        {
            MSG_GAMESERVER_LOGINRESP msgGameLoginResp = NetMsg.Cast<MSG_GAMESERVER_LOGINRESP>(pMessage);
            // A LoginResult of 0 counts as success; every other value goes to the failure branch.
            if(0 == msgGameLoginResp.LoginResult)
            {
                SopDebugLog.Log("player login game server successful!");
                notificationsCenter.Notify("JALVEDOR.NC.Manager.Network.CONNECTION_ESTABLISHED");

                MSG_REQUEST_PLAYERINFO msgPlayerInfoRequest = MsgFactory.Create<MSG_REQUEST_PLAYERINFO>();
                // UserId still reads the AuthData set in ConnectToGameServer.
                msgPlayerInfoRequest.UserId = UserId;
                serverConnection.SendMessage(msgPlayerInfoRequest);
            }
            else
            {
                SopDebugLog.Log("player login game server failed!");
                notificationsCenter.Notify(GameConnectManagerNotification.MSG_GAME_DISCONNECT);
                NetworkSettings.Logger.Log(32, COMPONENT_NAME, "NetworkManager.OnMessageReceived_MSG_GAMESERVER_LOGINRESP. Login Result is ", msgGameLoginResp.LoginResult.ToString());
                NetworkSettings.Logger.Log(32, COMPONENT_NAME, AuthData.ToString());
                notificationsCenter.Notify("JALVEDOR.NC.Manager.Network.CONNECTION_FAILED", NetworkManagerNotification.ConnectionFailedInfo.OnGameServer);
                AuthData = null;
            }
        }
    }
}
