/*
 * Holds the player's daily login award state, as reported by the game server, in a lazily created
 * singleton. Init registers the award response handler on the server connection and sets both
 * flags to -1. RequestGainDailyAward sends the request, and the handler later copies the
 * consecutive login day and the award flag from the reply. Readers therefore see -1 until a reply
 * has arrived.
 */
using UnityEngine;

using JALVEDOR.Network;
using JALVEDOR.CCMafia.Soldier;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.CCMafia;

public class DailyLoginManager
{
    private const string COMPONENT_NAME = "DailyLoginManager";

    private static DailyLoginManager instance;

    private JALVEDOR.Log.DummyLogger Logger;

    // flags
    public int ContinueLoginDay;
    public int CurDayLoginGainAwardFlag;

    /// <summary>
    /// Private, so instances come only from Create or Instance, and each new instance gets its Init
    /// call there.
    /// </summary>
    private DailyLoginManager()
    {}

    public static void Create()
    {
        if(instance == null)
        {
            instance = new DailyLoginManager();
            instance.Init();
        }
    }

    public static DailyLoginManager Instance
    {
        get
        {
            // Same lazy creation as Create, so reading Instance before Create still registers the
            // server handler.
            if(instance == null)
            {
                instance = new DailyLoginManager();
                instance.Init();
            }
            return instance;
        }

    }

    public void Init()
    {
        Logger = new JALVEDOR.Log.DummyLogger(uint.MaxValue, COMPONENT_NAME, 1);

        CCMafiaServerConnection connection = CCMafiaServerConnection.Instance;

        Logger.Log("Initializing Hero Manager Server message callbacks!");
        connection.RegisterOnGameServer<MSG_RESP_GAINDAILYAWARD>(OnMessageReceived_MSG_RESP_GAINDAILYAWARD);
        // -1 marks that no server reply has been received yet.
        ContinueLoginDay = -1;
        CurDayLoginGainAwardFlag = -1;  
    }

    public void RequestGainDailyAward()
    {
        var message = MsgFactory.Create<MSG_REQUEST_GAINDAILYAWARD>();
        CCMafiaServerConnection.Instance.SendMessage(message);
    }

    // Network Msg Callback Functions
    private void OnMessageReceived_MSG_RESP_GAINDAILYAWARD(JALVEDOR.Network.IMessage pMessage)
    {
        Logger.Log("######## MSG_RESP_GAINDAILYAWARD Received in Hero Manager!");
        // Casts the generic message to the reply type registered in Init before its fields are
        // read.
        MSG_RESP_GAINDAILYAWARD msg = NetMsg.Cast<MSG_RESP_GAINDAILYAWARD>(pMessage);
        ContinueLoginDay = msg.ContinueLoginDay;
        CurDayLoginGainAwardFlag = msg.LoginGainAward;
    }
}
