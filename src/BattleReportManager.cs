/*
 * Singleton that carries battle-report email traffic between the game's notification system and
 * the server connection. Int-carrying notifications send page or read requests to the server.
 * EMAILINFO and NEWEMAILNOTICE responses update one BattleReportData object, and each update is
 * followed by NotifyChange on its DataCenter container. READEMAIL responses are forwarded as a
 * notification and leave the data alone. All handlers are registered in the constructor, so the
 * instance must exist, through Instance or Init, before any of these messages arrive or requests
 * are posted.
 */
using JALVEDOR.NC;
using JALVEDOR.Log;
using JALVEDOR.Network;

using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;

using UnityEngine;
using JALVEDOR.DC;

public class BattleReportManager
{
    #region Constant values
    private const string COMPONENT_NAME = "BattleReportManager";
    #endregion

    #region Member variables
  
    private DummyLogger Logger;

    /// <summary>
    /// Created on first access through Instance or by Init; both paths build at most one manager
    /// while this field is non-null.
    /// </summary>
    private static BattleReportManager instance = null;
    private BattleReportData battleReportData
    {
        get;
        set;
    }
    /// <summary>
    /// Wraps battleReportData so that calling NotifyChange after each change lets shared-data
    /// listeners refresh.
    /// </summary>
    private DataContainer<BattleReportData > battleReportDataContainer;
    #endregion

    #region Constructor
    private BattleReportManager()
    {
        Logger = new DummyLogger( uint.MaxValue, COMPONENT_NAME, 1 );
        CCMafiaServerConnection serverConnection = CCMafiaServerConnection.Instance;

        // Each response handler is registered only for the StateGame connection state.
        serverConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_EMAILINFO>( this.OnMessageReceived_MSG_RESP_EMAILINFO, CCMafiaServerConnection.StateGame );
        serverConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_NEWEMAILNOTICE>( this.OnMessageReceived_MSG_RESP_NEWEMAILNOTICE, CCMafiaServerConnection.StateGame );
        serverConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_READEMAIL>(this.OnMessageReceived_MSG_RESP_READEMAIL, CCMafiaServerConnection.StateGame);

        JALVEDOR.NC.NotificationCenter.Instance.AddListener<int>( "JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_EMAILINFO", this.RequestEmailInfo );
        JALVEDOR.NC.NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_READEMAIL", this.RequestReadEmail);
      
        battleReportData = new BattleReportData();
        // Published under a fixed shared-data key so other components can read the same object
        // this manager changes.
        battleReportDataContainer = DataCenter.Instance.CreateData<BattleReportData>( "JALVEDOR.SharedData.BattleReportData", battleReportData );
    }

    public static BattleReportManager Instance
    {
        get
        {
            if (instance == null)
                instance = new BattleReportManager();

            return instance;
        }
    }
    public static void Init()
    {
        if (instance == null)
            instance = new BattleReportManager();
    }

    #endregion

    /// <summary>
    /// Empties the stored report data and notifies listeners so views drop what they showed.
    /// </summary>
    public void Clear()
    {

        battleReportData.Clear();
        battleReportDataContainer.NotifyChange();
    }
   

    private void RequestReadEmail(int EmailID)
    {
        Logger.Log(new string[] { " --------------------------RequestReadEmail-----------EmailID:"+ EmailID.ToString() });


        MSG_REQUEST_READEMAIL message = MsgFactory.Create<MSG_REQUEST_READEMAIL>();
        message.AutoId = EmailID;
        CCMafiaServerConnection.Instance.SendMessage(message);
    }


    private void RequestEmailInfo(int nPageId)
    {
        Logger.Log(new string[] { " --------------------------RequestEmailInfo-----------pageid:"+ nPageId.ToString() });


        MSG_REQUEST_EMAILINFO message = MsgFactory.Create<MSG_REQUEST_EMAILINFO>();
        message.PageId = nPageId;
        // The page id is recorded before sending so the EMAILINFO handler can reject replies for
        // any other page.
        battleReportData.SetCurrentEmailPageID(nPageId); 
        CCMafiaServerConnection.Instance.SendMessage(message);
    }

    private void OnMessageReceived_MSG_RESP_READEMAIL(IMessage pMessage)
    {
        MSG_RESP_READEMAIL message = NetMsg.Cast<MSG_RESP_READEMAIL>(pMessage);
        Logger.Log(new string[] { "######## MSG_RESP_READEMAIL Received in BattleReportManager! msg current EmailCount:" + message.AutoId.ToString() });

        // The whole response message is passed on as the notification payload; battleReportData is
        // not changed here.
        JALVEDOR.NC.NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_READEMAIL", message);
    }

    private void OnMessageReceived_MSG_RESP_NEWEMAILNOTICE(IMessage pMessage)
    {
        MSG_RESP_NEWEMAILNOTICE message = NetMsg.Cast<MSG_RESP_NEWEMAILNOTICE>(pMessage);

        Logger.Log(new string[] { "######## MSG_RESP_NEWEMAILNOTICE Received in BattleReportManager! msg current EmailCount:"+message.NewEmailCount.ToString() });


        // Only the count from the notice is stored, and listeners are notified right away.
        battleReportData.SetNewMailCount(message.NewEmailCount);
        battleReportDataContainer.NotifyChange();
    }

    private void OnMessageReceived_MSG_RESP_EMAILINFO(IMessage pMessage)
    {
        MSG_RESP_EMAILINFO message = NetMsg.Cast<MSG_RESP_EMAILINFO>(pMessage);
        Logger.Log(new string[] { "######## _MSG_RESP_EMAILINFO Received in BattleReportManager! msg current EmailCount:" + message.EmailCount.ToString()+ "PageId:" + message.PageId.ToString() });


        // Drops stale replies: if page 2 is requested and then page 3, a late reply for page 2
        // fails this check and adds nothing.
        if (battleReportData.GetCurrentEmailPage() != message.PageId)
            return;


        // DataLen bounds the loop, so only that many entries of Data are passed to AddEmailData.
        for (int i = 0; i < message.DataLen; ++i)
        {
            battleReportData.AddEmailData(message.Data[i]);
        }


        // Listeners are notified once, after the whole page has been added.
        battleReportDataContainer.NotifyChange();
    }
}
