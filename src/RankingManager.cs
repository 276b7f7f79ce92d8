/*
 * Keeps ranking pages for the UI and tracks whether the local player owns an Arena building. A
 * lazily created singleton registers network handlers and two notification listeners, and
 * publishes a RankingData object through DataCenter. UI requests, given either as a page kind or
 * as typed page text, become rank info requests with a type code and a zero-based page. Rank
 * replies update the data and notify listeners. Building lists and build confirmations are watched
 * until an Arena is seen, after which both of those handlers unregister themselves.
 */
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.Log;
using JALVEDOR.NC;
using JALVEDOR.Network;
using UnityEngine;

public class RankingManager
{
    /// <summary>
    /// Component name given to the logger.
    /// </summary>
    private const string COMPONENT_NAME = "RankingtManager";
    private static RankingManager instance = null;
    private RankingData pRankingData { get; set; }
    //Data
    private DataContainer<RankingData> rankingDataContainer;

    private ILogger Logger;

    //####singleton
    private RankingManager()
    {
        this.Logger = new DummyLogger(uint.MaxValue, COMPONENT_NAME);

        CCMafiaServerConnection conn = CCMafiaServerConnection.Instance;
        conn.RegisterOnMessageReceivedDelegate<MSG_RESP_RANKINFO>(OnMessageReceived_MSG_RESP_RANKINFO, CCMafiaServerConnection.StateGame);
        conn.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO, CCMafiaServerConnection.StateGame);
        conn.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD, CCMafiaServerConnection.StateGame);
        // Each listener receives either a page kind or page text, together with the ranking type
        // from the UI.
        NotificationCenter.Instance.AddListener<RankingDataPageType, RankingDataType>("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO", OnRequestRankingInfo);
        NotificationCenter.Instance.AddListener<string, RankingDataType>("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO_NUMBER", OnRequestRankingInfoPage);

        pRankingData = new RankingData();
        rankingDataContainer = DataCenter.Instance.CreateData("JALVEDOR.SharedData.RankingData", pRankingData);
    }

    public static RankingManager Instance
    {
        get
        {
            // Instance and Create both build the singleton on first use, so the constructor's
            // registrations happen once.
            if (instance == null)
            {
                instance = new RankingManager();
            }
            return instance;
        }
    }

    public static void Create()
    {
        if (instance == null)
        {
            instance = new RankingManager();
        }
    }

    /// <summary>
    /// Empties the ranking data through its own Clear and notifies listeners; the handlers stay
    /// registered.
    /// </summary>
    public void Clear()
    {
        pRankingData.Clear();
        rankingDataContainer.NotifyChange();
    }

    #region Responses
    private void OnMessageReceived_MSG_RESP_CREATEBUILD(IMessage pMessage)
    {
        MSG_RESP_CREATEBUILD message = NetMsg.Cast<MSG_RESP_CREATEBUILD>(pMessage);
        int buildingId = message.BuildingId;
        // Only the building type is checked; this reply is not filtered by user id.
        if (BuildingDataBag.GetBuildingType(buildingId) == BuildingDataBag.BuildingType.Arena)
        {
            pRankingData.SetFightClubBuildingAvailable();
            rankingDataContainer.NotifyChange();
        }
        // Once an Arena is known, neither this handler nor the building list handler is needed, so
        // both unregister.
        if (pRankingData.IsFightClubBuildingAvailable)
        {
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD);
        }
    }

    private void OnMessageReceived_MSG_RESP_BUILDINFO(IMessage pMessage)
    {
        MSG_RESP_BUILDINFO message = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);

        int length = message.DataLen;
        int buildingId = -1;
        // Only the local player's building list counts; lists for viewed players also arrive on
        // this message type and are ignored here.
        if (message.UserId == AuthManager.Instance.UserID)
        {
            for (int i = 0; i < length; i++)
            {
                buildingId = message.Data[i].BuildingId;
                if (BuildingDataBag.GetBuildingType(buildingId) == BuildingDataBag.BuildingType.Arena)
                {
                    pRankingData.SetFightClubBuildingAvailable();
                    rankingDataContainer.NotifyChange();
                    // One Arena is enough, so the scan stops.
                    break;
                }
            }
        }
        if (pRankingData.IsFightClubBuildingAvailable)
        {
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD);
        }
    }

    private void OnMessageReceived_MSG_RESP_RANKINFO(IMessage pMessage)
    {
        MSG_RESP_RANKINFO message = NetMsg.Cast<MSG_RESP_RANKINFO>(pMessage);
        // The reply is stored in the shared data before listeners are notified.
        pRankingData.UpdateData(message);
        rankingDataContainer.NotifyChange();
    }

    /// <summary>
    /// Reads the leading digits of text such as "3/10", up to the first slash. The page number is
    /// one-based in the text and zero-based in the request. Any other character before the slash,
    /// or no digits at all, shows text id 153 and sends nothing.
    /// </summary>
    private void OnRequestRankingInfoPage(string strPage, RankingDataType pType)
    {
        string strPageNumber = string.Empty;
        for (int i = 0; i < strPage.Length; i++)
        {
            if (string.Equals(strPage[i].ToString(), "/"))
            {
                break;
            }
            else
            {
                if (char.IsNumber(strPage[i]))
                {
                    strPageNumber = strPageNumber + strPage[i].ToString();
                }
                else
                {
                    string szError = TextHelper.GetText(153);
                    OverScreenText.Push(szError, false, false);
                    return;
                }
            }
        }
        if (string.IsNullOrEmpty(strPageNumber))
        {
            string szError = TextHelper.GetText(153);
            OverScreenText.Push(szError, false, false);
            return;
        }

        SopDebugLog.Log("on button search get click");
        int typeNumberPage = 0;
        int pPageNumber = -1;

        pPageNumber = System.Convert.ToInt32(strPageNumber);
        // Example: "3/10" gives "3", which becomes page index 2.
        pPageNumber -= 1;

        // Ranking type code sent to the server: Arena is 1, Guild is 2, anything else is 0.
        if (pType == RankingDataType.Arena)
        {
            typeNumberPage = 1;
        }
        else if (pType == RankingDataType.Guild)
        {
            typeNumberPage = 2;
        }
        // Clamped into 0..nSumPage-1; with nSumPage 10, "12" becomes 11 and then 9. If nSumPage is
        // 0, the upper clamp yields -1 and the lower clamp then gives 0.
        if (pPageNumber > pRankingData.nSumPage - 1)
        {
            pPageNumber = pRankingData.nSumPage - 1;
        }
        if (pPageNumber < 0)
        {
            pPageNumber = 0;
        }
        // For the same page and type as the one shown, listeners are only notified again so the UI
        // refreshes without a request.
        if (pPageNumber == pRankingData.nCurPage && pType == pRankingData.DataType)
        {
            rankingDataContainer.NotifyChange();
            return;
        }
        Logger.Log("######## _RankingRequestRankInfo:page:" + pPageNumber + "type;" + typeNumberPage);
        RankingRequestRankInfo(pPageNumber, typeNumberPage);
        return;
    }

    private void OnRequestRankingInfo(RankingDataPageType pPage, RankingDataType pType)
    {
        int typeNumberPage = 0;
        int _page = -1;
        if (pType == RankingDataType.Arena)
        {
            typeNumberPage = 1;
        }
        else if (pType == RankingDataType.Guild)
        {
            typeNumberPage = 2;
        }
        // Current and unknown kinds send page -1; First sends 0 and Last sends nSumPage-1.
        switch (pPage)
        {
            case RankingDataPageType.Current:
                {
                    _page = -1;
                    break;
                }
            case RankingDataPageType.First:
                {
                    _page = 0;
                    break;
                }
            case RankingDataPageType.Next:
                {
                    // Moving past either end sends nothing and only notifies listeners again, for
                    // example Next on page index 9 of 10.
                    _page = pRankingData.nCurPage + 1;
                    if (_page > pRankingData.nSumPage - 1)
                    {
                        rankingDataContainer.NotifyChange();
                        return;
                    }
                    break;
                }
            case RankingDataPageType.Previous:
                {
                    _page = pRankingData.nCurPage - 1;
                    if (_page < 0)
                    {
                        rankingDataContainer.NotifyChange();
                        return;
                    }
                    break;
                }
            case RankingDataPageType.Last:
                {
                    _page = pRankingData.nSumPage - 1;
                    break;
                }
            default:
                {
                    _page = -1;
                    break;
                }
        }
        // Unlike the typed-page path, a request for the page already shown returns without
        // notifying.
        if (_page == pRankingData.nCurPage && pType == pRankingData.DataType)
        {
            return;
        }
        RankingRequestRankInfo(_page, typeNumberPage);

        return;
    }

    #endregion

    #region Requests
    /// <summary>
    /// pType is the numeric type code, and the request is always made for the logged-in user.
    /// </summary>
    private void RankingRequestRankInfo(int pPage, int pType)
    {
        MSG_REQUEST_RANKINFO RankingRequestRankInfoMessage = MsgFactory.Create<MSG_REQUEST_RANKINFO>();
        RankingRequestRankInfoMessage.Type = pType;
        RankingRequestRankInfoMessage.PageId = pPage;
        RankingRequestRankInfoMessage.UserId = AuthManager.Instance.UserID;
        CCMafiaServerConnection.Instance.SendMessage(RankingRequestRankInfoMessage);
    }
    #endregion
}
