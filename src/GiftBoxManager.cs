/*
 * Builds the gift box list of one-time cash rewards and achievement tasks from the game's config
 * tables, and keeps it current from server messages and player-data changes. One lazily created
 * instance holds a GiftBoxData object published through a DataCenter container, and each change
 * ends with NotifyChange so observers see it. Cash reward progress arrives as one packed uint: the
 * low 16 bits mark completed rewards and the high 16 bits mark claimed ones, and
 * GetCashRewardStatus turns it into a status. The UI asks for a reward by posting
 * GIFTBOX_REQUEST_REWARD with an id. OnRequestReward then sends a complete or claim request to the
 * server, or posts a further notification for a UI flow. The server's replies flow back through
 * the message handlers, which rewrite statuses and recount the entries waiting to be claimed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVEDOR;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.Network;
using JALVEDOR.CCMafia;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.Config;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.UI;

public class GiftBoxManager
{
    /// <summary>
    /// Set on first use of Instance or Create; nothing shown here resets it.
    /// </summary>
    private static GiftBoxManager instance;

    /// <summary>
    /// Created by this class in the constructor around giftBoxData. The methods below read and
    /// write both through this container's Data and through the giftBoxData property.
    /// </summary>
    private JALVEDOR.DC.DataContainer<GiftBoxData> giftBoxDataContainer;
    private JALVEDOR.DC.DataContainer<PlayerData> playerDataContainer;
    private JALVEDOR.DC.DataContainer<PlayerHeroData> playerDataHeroContainer;  

    GiftBoxData giftBoxData
    {
        get; set;
    }

    /// <summary>
    /// Order matters here: playerDataContainer must be fetched and the gift box container created
    /// before InitGiftBoxData runs. InitCashRewardData reads
    /// playerDataContainer.Data.CashRewardInfo and writes into giftBoxDataContainer.Data.
    /// </summary>
    private GiftBoxManager()
    {
        playerDataHeroContainer = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
        playerDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
        playerDataContainer.OnDataChanged += OnPlayerDataChanged;
        giftBoxData = new GiftBoxData();
        giftBoxDataContainer = JALVEDOR.DC.DataCenter.Instance.CreateData<GiftBoxData>("JALVEDOR.SharedData.GiftBoxData", giftBoxData);
        //init data
        InitGiftBoxData();

        // Handlers are registered for the StateGame connection state, so they receive messages
        // only in that state.
        CCMafiaServerConnection serverConn = CCMafiaServerConnection.Instance;
        serverConn.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, CCMafiaServerConnection.StateGame);
        serverConn.RegisterOnMessageReceivedDelegate<MSG_RESP_GAINCASHAWARD>(OnMessageReceived_MSG_RESP_GAINCASHAWARD, CCMafiaServerConnection.StateGame);
        serverConn.RegisterOnMessageReceivedDelegate<MSG_RESP_ACHIEVEMENTINFO>(OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO, CCMafiaServerConnection.StateGame);
        serverConn.RegisterOnMessageReceivedDelegate<MSG_RESP_UPDATEACHIEVEMENT>(OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT, CCMafiaServerConnection.StateGame);

        // Reward requests from the UI carry the entry id. The bind result carries success, and the
        // five-star response carries no payload.
        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD", OnRequestReward);
        NotificationCenter.Instance.AddListener<bool>("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", OnAccountBindResult);
        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_RESPONSE_REWARD_FIVE_STAR", OnCashRewardFiveStarResponse);
    }

    /// <summary>
    /// Creates the manager on first access, which runs the constructor's data setup and
    /// registrations exactly once.
    /// </summary>
    public static GiftBoxManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GiftBoxManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Builds the instance ahead of time without returning it, so its handlers are in place before
    /// any UI asks for it.
    /// </summary>
    public static void Create()
    {
        if (instance == null)
        {
            instance = new GiftBoxManager();
        }
    }

    /// <summary>
    /// Runs only when the garbage collector finalizes the object. It detaches the player-data
    /// handler, the server message handlers and the request and bind listeners set up in the
    /// constructor.
    /// </summary>
    ~GiftBoxManager()
    {       
        if (playerDataContainer != null)
        {
            playerDataContainer.OnDataChanged -= OnPlayerDataChanged;
            playerDataContainer = null;
        }

        CCMafiaServerConnection serverConn = CCMafiaServerConnection.Instance;
        serverConn.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO);
        serverConn.UnregisterOnMessageReceivedDelegate<MSG_RESP_GAINCASHAWARD>(OnMessageReceived_MSG_RESP_GAINCASHAWARD);
        serverConn.UnregisterOnMessageReceivedDelegate<MSG_RESP_ACHIEVEMENTINFO>(OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO);
        serverConn.UnregisterOnMessageReceivedDelegate<MSG_RESP_UPDATEACHIEVEMENT>(OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT);

        NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD", OnRequestReward);
        NotificationCenter.Instance.RemoveListener<bool>("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", OnAccountBindResult);
    }

    /// <summary>
    /// A failed bind changes nothing. A successful one tells the server the Google account reward
    /// is completed, and the server answers with MSG_RESP_GAINCASHAWARD.
    /// </summary>
    private void OnAccountBindResult(bool pSuccessful)
    {
        if (!pSuccessful)
        {
            return;
        }
        int id = (int)ItemProductId.GoogleAccountId;
        this.CompletedCashReward(id);
    }

    /// <summary>
    /// Empties the gift box data and rebuilds it from the config tables. Cash reward statuses
    /// return to whatever the player's stored CashRewardInfo word says until the server sends a
    /// newer one.
    /// </summary>
    public void Clear()
    {
        giftBoxData.Clear();
        InitGiftBoxData();
    }

    /// <summary>
    /// Sent after the rating flow finishes, and reports the FiveStar reward as completed so the
    /// server can mark it claimable.
    /// </summary>
    private void OnCashRewardFiveStarResponse()
    {
        DebugLog("######## OnCashRewardFiveStarResponse");
        int id = (int)ItemProductId.FiveStar;
        this.CompletedCashReward(id);
    }

    #region MsgReceived

    /// <summary>
    /// Ignores its argument and reads Might from the container instead. Might rescales the
    /// might-based task targets and may reveal the FiveStar reward.
    /// </summary>
    private void OnPlayerDataChanged(PlayerData playerData)
    {       
        UpdateMightBasedTasks(playerDataContainer.Data.Might);
        UpdateMightBasedCashReward(playerDataContainer.Data.Might);
    }

    /// <summary>
    /// Role info for any other user is dropped. For this player the packed reward word is applied
    /// first, then task targets are scaled by the server's battle power, and finally the claimable
    /// count is recomputed so it sees both updates.
    /// </summary>
    private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(JALVEDOR.Network.IMessage pMessage)
    {
        MSG_DBSERVER_ROLEINFO msg = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
        if (msg.UserId != AuthManager.Instance.UserID)
        {
            return;
        }
        uint battlePower = msg.BattlePower;
        uint rewardinfo = msg.CashRewardInfo;

        this.InitRewardDataFromServer(rewardinfo);

        UpdateMightBasedTasks(battlePower);
        CheckNewGiftBoxDataCanGain();
    }

    private void InitRewardDataFromServer(uint pRwardValue)
    {
        UpdateCashReward(pRwardValue);
    }

    /// <summary>
    /// The FiveStar entry becomes visible once might reaches 500, and only while the rating flag is
    /// on. InitCashRewardData checks the same flag before it creates that entry.
    /// </summary>
    private void UpdateMightBasedCashReward(uint pMightValue)
    {  
        if (pMightValue >= 500 && SopGameProperty.Instance.IsRateShowFlag)
        {
            CashRewardSharedData data = giftBoxData.GetCashRewardSharedDataById((int)ItemProductId.FiveStar);
            data.IsVisible = true;
            giftBoxData.UpdateCashRewardSharedData(data);
            giftBoxDataContainer.NotifyChange();
        }
    }

    /// <summary>
    /// Only OutAttackWin and DefenseSuccessfullBoutAmount scale with might. Every level's MaxNum
    /// becomes Num times might, e.g. Num 3 at might 200 gives MaxNum 600. The keys are copied to a
    /// list first so writes back through UpdateExtendTaskSharedData cannot disturb enumeration of
    /// the map.
    /// </summary>
    private void UpdateMightBasedTasks(uint pMightValue)
    {
        Dictionary<int, ExtendTaskSharedData> dication = giftBoxDataContainer.Data.GetExtendTaskSharedDataMap();
        List<int> keys = new List<int>(dication.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            int id = keys[i];
            // The two might-based ids fall through to break and get processed; every other id
            // skips to the next key.
            switch (id)
            {
                //this is might
                case (int)AchievementTaskId.OutAttackWin:
                case (int)AchievementTaskId.DefenseSuccessfullBoutAmount:
                    break;
                default:
                    continue;
            }           
            ExtendTaskSharedData data = giftBoxData.GetExtendTaskSharedDataById(id);            
            List<TaskLevelInfo> levelInfos = data.GetTaskLevelInfoList();
            for (int index = 0; index < levelInfos.Count; ++index)
            {
                TaskLevelInfo info = levelInfos[index];
                if (info != null)
                {
                    // Might is cast to int and multiplied without a checked context, so a very
                    // large might value wraps instead of throwing.
                    info.MaxNum = info.Num * (int)pMightValue;
                }
            }
            giftBoxData.UpdateExtendTaskSharedData(data);
        }
        giftBoxDataContainer.NotifyChange();
    }

    /// <summary>
    /// The claimable count is the number of enabled tasks plus the number of cash rewards in
    /// UnClaimed status. For example, 2 enabled tasks and 1 unclaimed reward give 3. Null reward
    /// entries are skipped.
    /// </summary>
    private void CheckNewGiftBoxDataCanGain()
    {
        Dictionary<int, ExtendTaskSharedData> dication = giftBoxDataContainer.Data.GetExtendTaskSharedDataMap();
        List<int> keys = new List<int>(dication.Keys);
        int count = 0;
        for (int i = 0; i < keys.Count; ++i)
        {
            int id = keys[i];
            ExtendTaskSharedData data = giftBoxData.GetExtendTaskSharedDataById(id);
            if (data.IsEnable)
                count++;
        }
        
        Dictionary<int, CashRewardSharedData> cashmap = giftBoxDataContainer.Data.GetCashRewardSharedDataMap();
        keys = new List<int>(cashmap.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            int id = keys[i];
            CashRewardSharedData data = cashmap[id];
            if (data == null)
            {
                continue;
            }
            if (data.Status == GiftBoxDataStatus.UnClaimed)
            {
                count++;
            }
        }         
       
        giftBoxData.UpdateNewDataNeedClaim(count);

        giftBoxDataContainer.NotifyChange();
    }

    /// <summary>
    /// Updates a single task. Ids this list does not hold are ignored, but the count is still
    /// recomputed. A task is enabled only when complete and not yet gained. Unlike the batch
    /// handler, an incomplete task keeps its previous status here.
    /// </summary>
    private void OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT(JALVEDOR.Network.IMessage pMsg)
    {
        MSG_RESP_UPDATEACHIEVEMENT msg = NetMsg.Cast<MSG_RESP_UPDATEACHIEVEMENT>(pMsg);       

        if (giftBoxData.CheckHasTask(msg.Data.TaskId))
        {
            ExtendTaskSharedData data = giftBoxData.GetExtendTaskSharedDataById(msg.Data.TaskId);
            data.Num = (int)msg.Data.Num;
            data.LevelId = msg.Data.LevelId;
            data.CompleteFlag = msg.Data.CompleteFlag;
            data.GainFlag = msg.Data.GainFlag;
            // Flags are compared to 1 and 0 as the server sends them: CompleteFlag 1 with GainFlag
            // 0 means ready to claim.
            data.IsEnable = (data.CompleteFlag == 1 && data.GainFlag == 0) ? true : false;
            if (data.CompleteFlag == 1)
            {
                data.Status = data.GainFlag == 1 ? GiftBoxDataStatus.Claimed : GiftBoxDataStatus.Completely;
            }
            giftBoxData.UpdateExtendTaskSharedData(data);
        }
        this.CheckNewGiftBoxDataCanGain();
        giftBoxDataContainer.NotifyChange();
    }

    /// <summary>
    /// Applies a batch of DataLen task entries from the server, using the same rules as the single
    /// update. It also refreshes the current level's target, clamps progress and marks hero
    /// rewards.
    /// </summary>
    private void OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO(JALVEDOR.Network.IMessage pMessage)
    {
        MSG_RESP_ACHIEVEMENTINFO msg = NetMsg.Cast<MSG_RESP_ACHIEVEMENTINFO>(pMessage);
        DebugLog("######## OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO Received in giftboxManager!  :" + msg.DataLen);
        for (int i = 0; i < msg.DataLen; i++)
        {
            if (giftBoxData.CheckHasTask(msg.Data[i].TaskId))
            {
                ExtendTaskSharedData data = giftBoxData.GetExtendTaskSharedDataById(msg.Data[i].TaskId);
                data.Num = (int)msg.Data[i].Num;
                data.LevelId = msg.Data[i].LevelId;
                data.CompleteFlag = msg.Data[i].CompleteFlag;
                data.GainFlag = msg.Data[i].GainFlag;
                TaskLevelInfo levelInfo = data.GetCurrentLevelInfo();
                if (levelInfo != null)
                {
                    if (data.Id == (int)AchievementTaskId.OutAttackWin
                        || data.Id == (int)AchievementTaskId.DefenseSuccessfullBoutAmount)
                    {
                        // The current level's target is rescaled with the player's present might,
                        // matching UpdateMightBasedTasks.
                        levelInfo.MaxNum = levelInfo.Num * (int)playerDataContainer.Data.Might;
                    }
                    // Progress is clamped to the target unless the target is 0, e.g. Num 750
                    // against MaxNum 600 shows 600. A MaxNum of 0 leaves Num unchanged.
                    if (data.Num > levelInfo.MaxNum && levelInfo.MaxNum != 0)
                    {
                        data.Num = levelInfo.MaxNum;
                    }
                    // A nonzero SkillID means the level rewards a hero, so the UI shows the hero.
                    if (levelInfo.SkillID != 0)
                    {
                        levelInfo.IsShowHero = true;
                    }
                    data.UpdateCurrentLevelInfo(levelInfo);
                }
                data.IsEnable = (data.CompleteFlag == 1 && data.GainFlag == 0) ? true : false;
                if (data.CompleteFlag == 1)
                {
                    data.Status = data.GainFlag == 1 ? GiftBoxDataStatus.Claimed : GiftBoxDataStatus.Completely;
                }
                else
                {
                    // An incomplete task gets the status from CheckTaskStatus.
                    data.Status = CheckTaskStatus(data);
                }
                giftBoxData.UpdateExtendTaskSharedData(data);
                giftBoxData.UpdateExtendTaskSharedData(data);
            }
        }
        this.CheckNewGiftBoxDataCanGain();
        giftBoxDataContainer.NotifyChange();
    }

    /// <summary>
    /// Returns UnCompletely whatever task it is given.
    /// </summary>
    private GiftBoxDataStatus CheckTaskStatus(ExtendTaskSharedData pData)
    {
        GiftBoxDataStatus lStatus = GiftBoxDataStatus.UnCompletely;
        return lStatus;
    }

    /// <summary>
    /// The server replies with the whole updated reward word, so every cash reward is re-derived
    /// from it before the claimable count is recomputed.
    /// </summary>
    private void OnMessageReceived_MSG_RESP_GAINCASHAWARD(JALVEDOR.Network.IMessage pMessage)
    {        
        MSG_RESP_GAINCASHAWARD msg = NetMsg.Cast<MSG_RESP_GAINCASHAWARD>(pMessage);
        DebugLog("######## OnMessageReceived_MSG_RESP_GAINCASHAWARD Received in giftboxManager!  :" + msg.CashRewardInfo);
        this.UpdateCashReward(msg.CashRewardInfo);
        this.CheckNewGiftBoxDataCanGain();
    }

    #endregion

    #region SendMsg

    private void GainAchievementAward(int taskId)
    {
        RequestGainAchievementAward(taskId);
    }

    /// <summary>
    /// Asks the server to pay out the achievement with this task id; the reply comes back as
    /// achievement updates.
    /// </summary>
    private void RequestGainAchievementAward(int pId)
    {
        MSG_REQUEST_GAINACHIEVEMENTAWARD request = MsgFactory.Create<MSG_REQUEST_GAINACHIEVEMENTAWARD>();
        request.TaskId = pId;
        CCMafiaServerConnection.Instance.SendMessage(request);
    }

    /// <summary>
    /// Ids and types travel as bytes, and callers cast from int, so an id above 255 keeps only its
    /// low 8 bits, e.g. 300 becomes 44.
    /// </summary>
    private void RequesGainCashAward(byte pId,byte pType)
    {
        DebugLog("RequesGainCashAward:" + pId + " type;" + pType);
        MSG_REQUEST_GAINCASHAWARD request = MsgFactory.Create<MSG_REQUEST_GAINCASHAWARD>();
        request.Id = pId;
        request.Type = pType;
        CCMafiaServerConnection.Instance.SendMessage(request);
    }

    /// <summary>
    /// HasGained asks the server to claim a reward that is already completed.
    /// </summary>
    private void GainCashReward(int pId)
    {
        this.RequesGainCashAward((byte)pId,(byte)CashAwardgainType.HasGained);
    }

    /// <summary>
    /// Completed tells the server the reward's condition has been met, so it becomes claimable.
    /// </summary>
    private void CompletedCashReward(int pId)
    {
        this.RequesGainCashAward((byte)pId, (byte)CashAwardgainType.Completed);
    }

    #endregion

    #region fuctions

    /// <summary>
    /// An id may name a cash reward, a task, or both. Unknown ids are ignored. The cash reward
    /// branch acts only on UnClaimed, UnCompletely or the enum's default status. With any other
    /// status, or when that branch does not return, control reaches the task branch below.
    /// </summary>
    private void OnRequestReward(int pId)
    {
        int id = pId;       
        if (!(giftBoxDataContainer.Data.CheckHasTask(id) || giftBoxDataContainer.Data.CheckHasReward(id)))
            return;
        if (giftBoxDataContainer.Data.CheckHasReward(id))
        {
            CashRewardSharedData data = giftBoxDataContainer.Data.GetCashRewardSharedDataById(id);
            GiftBoxDataStatus status = data.Status;
            if (status == GiftBoxDataStatus.UnClaimed
                || (status == default(GiftBoxDataStatus))
                || (status == GiftBoxDataStatus.UnCompletely))
            {
                // The Google account reward sends a claim request at this point for any of the
                // three accepted statuses, before the checks below run.
                if (id == (int)ItemProductId.GoogleAccountId)
                {
                    GainCashReward(id);
                }
                // Any UnCompletely reward other than Email, Facebook and FiveStar is claimed
                // directly.
                if (status == GiftBoxDataStatus.UnCompletely
                    && id != (int)ItemProductId.Email
                    && id != (int)ItemProductId.Facebook
                    && id != (int)ItemProductId.FiveStar)
                {
                    GainCashReward(id);
                }
                else
                {
                    // What is left here is UnClaimed or default-status rewards, plus UnCompletely
                    // Email, Facebook and FiveStar. Each known id has its own handling, and ids
                    // not matched below are reported completed.
                    if (id == (int)ItemProductId.ErrorId)
                    {
                        return;
                    }
                    else if (id == (int)ItemProductId.Login)
                    {
                        CompletedCashReward(id);
                        return;
                    }
                    else if (id == (int)ItemProductId.FiveStar)
                    {                    
                        // A FiveStar reward that is not yet done starts the rating flow through
                        // the UI. An UnClaimed one is claimed.
                        if (status == default(GiftBoxDataStatus) || status == GiftBoxDataStatus.UnCompletely)
                        {
                            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FIVE_STAR");
                        }
                        else
                        {
                            this.GainCashReward(id);
                        }
                        return;
                    }
                    else if (id == (int)ItemProductId.Email)
                    {
                        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FREE_GOLD");
                        return;
                    }
                    else if (id == (int)ItemProductId.Facebook)
                    {
                        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_MORE_EVENTS");
                        return;
                    }
                    else if (id == (int)ItemProductId.GoogleAccountId)
                    {
                        // Only the default status opens the account-linking flow; the other
                        // accepted statuses claim the reward.
                        if (status == default(GiftBoxDataStatus))
                        {
                            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_LINK_GOOGLEACCOUNT");
                        }
                        else
                        {
                            this.GainCashReward(id);
                        }
                        return;
                    }
                    else if (id ==(int)ItemProductId.DownloadApp)
                    {
                        CompletedCashReward(id);
                        return;
                    }
                    else if (id == (int)ItemProductId.SpeendUpTour)
                    {
                        return;
                    }

                    CompletedCashReward(id);
                }
            }
        }
        // The task branch runs for task ids, including ids that also matched a reward and did not
        // return above.
        if (giftBoxDataContainer.Data.CheckHasTask(id))
        {
            // This achievement pays out a hero, so it needs the hero building and one free hero
            // slot. Otherwise it shows a message and sends nothing.
            if (id == (int)AchievementTaskId.OutAttackWinRivalNo1)
            {
                if (!HasBarBuilding())
                {
                    string errMsg = TextHelper.GetText(1874);
                    OverScreenText.Push(errMsg, false, true);
                    return;
                }
                if (!HasRoomFor(1))
                {
                    int textid = JALVEDOR.UI.UIUtil.GetTextIndexForNotEnoughHeroSlots();
                    string errMsg = TextHelper.GetText(textid);
                    OverScreenText.Push(errMsg, false, false);
                    return;
                }
            }
            GainAchievementAward(id);
        }
    }

    /// <summary>
    /// A maximum hero grid number of 0 is read as "no bar building built".
    /// </summary>
    bool HasBarBuilding()
    {
        return (playerDataHeroContainer.Data.GetMaxHeroGridNumber() == 0 ? false : true);
    }

    /// <summary>
    /// True when the hero count plus pAdd fits the grid, e.g. 4 heroes, grid 5, pAdd 1 gives 5
    /// &lt;= 5, so true.
    /// </summary>
    bool HasRoomFor(int pAdd)
    {
        int count = playerDataHeroContainer.Data.GetHeroCount();
        int max = playerDataHeroContainer.Data.GetMaxHeroGridNumber();

        return (count + pAdd <= max);
    }

    /// <summary>
    /// Re-derives every cash reward's status and labels from the packed word, then applies per-id
    /// overrides. The labels are computed before the overrides, so Facebook and Email labels follow
    /// their bit-derived status even though their status is then forced to None.
    /// </summary>
    private void UpdateCashReward(uint pReward)
    {
        Dictionary<int, CashRewardSharedData> dication = giftBoxDataContainer.Data.GetCashRewardSharedDataMap();
        List<int> keys = new List<int>(dication.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            CashRewardSharedData data = dication[keys[i]];
            if (data == null)
            {
                continue;
            }
            data.Status = GetCashRewardStatus((byte)data.Id, pReward);

            GetCashRewardTextContext(data.RewardAmount, 
                data.Status, 
                data.Id, 
                out data.CompletedLabel, 
                out data.RewardImage, 
                out data.RewardLabel);  
            data.ButtonTitle = data.RewardLabel;     

            // Only UnClaimed enables a generic reward. A reward that leaves UnClaimed keeps
            // whatever IsEnable it already had.
            if (data.Status == GiftBoxDataStatus.UnClaimed)
            {
                data.IsEnable = true;
            }
            else if (data.Status == GiftBoxDataStatus.UnCompletely && data.Id == (int)ItemProductId.GoogleAccountId)
            {
                // If the account is already bound, the server is told the Google reward is
                // complete. If not, the button stays enabled and its status becomes None, since
                // UnCompletely passes the inner check.
                if (AuthManager.Instance.IsBinded)
                {
                    this.CompletedCashReward(data.Id);
                }
                else
                {
                    data.IsEnable = true;
                    if (data.Status != GiftBoxDataStatus.UnClaimed
                        && data.Status != GiftBoxDataStatus.Claimed)
                    {
                        data.Status = GiftBoxDataStatus.None;
                    }
                }
            }
            // Facebook and Email stay enabled with status None whatever their bits say. Facebook's
            // visibility follows the carnival event flag.
            if (data.Id == (int)ItemProductId.Facebook)
            {
                data.IsEnable = true;
                data.Status = GiftBoxDataStatus.None;
                data.IsVisible = SopGameProperty.Instance.IsEventCarnivalOpen;
            }
            if (data.Id == (int)ItemProductId.Email)
            {
                data.IsEnable = true;
                data.Status = GiftBoxDataStatus.None;
            }
             
            giftBoxDataContainer.Data.UpdateCashRewardSharedData(data);
        }
        giftBoxDataContainer.NotifyChange();
    }

    /// <summary>
    /// Creates one entry per cash reward row in the config table, with its status taken from the
    /// player's stored reward word. The FiveStar row is skipped entirely while the rating flag is
    /// off. Otherwise it starts hidden and enabled until UpdateMightBasedCashReward reveals it.
    /// </summary>
    private void InitCashRewardData()
    {
        uint cashRewardInfo = playerDataContainer.Data.CashRewardInfo;
        Dictionary<int, CashRewardData> dict = GameData.Instance.CashRewardData.GetDataMap();
        foreach (CashRewardData data in dict.Values)
        {
            CashRewardSharedData itemData = new CashRewardSharedData();            
            if (data.ID == (int)ItemProductId.FiveStar)
            {
                if (!SopGameProperty.Instance.IsRateShowFlag)
                {
                    continue;
                }
                itemData.IsVisible = false;
                itemData.IsEnable = true;
            }
            itemData.ButtonTitle = GetTextContext(34048);
            itemData.Id = data.ID;
            itemData.NameID = data.NameId;
            itemData.Comment = GetTextContext(data.NameId);
            itemData.RewardAmount = data.Cash;
            itemData.ImageIcon = data.ImageIcon;
            itemData.Status = GetCashRewardStatus((byte)itemData.Id, cashRewardInfo);
            itemData.Type = GiftBoxDataType.CashReward;

            GetCashRewardTextContext(itemData.RewardAmount, 
                itemData.Status, 
                itemData.Id, 
                out itemData.CompletedLabel, 
                out itemData.RewardImage, 
                out itemData.RewardLabel);

            giftBoxDataContainer.Data.UpdateCashRewardSharedData(itemData);
        }
    }

    private string GetTextContext(int pId)
    {
        return TextHelper.GetText(pId);
    }

    /// <summary>
    /// Only achievements whose Hide field is exactly "1" become gift box tasks. Each task's levels
    /// are the building-level rows followed by the value-level rows, and MaxLevel counts them.
    /// </summary>
    private void InitExtendTaskData()
    {
        Dictionary<int, BaseAchievementData> dication = GameData.Instance.AchievementData.GetAchievementDataMap();
        foreach (BaseAchievementData data in dication.Values)
        {
            if (data.Hide != "1")
            {
                continue;
            }
            ExtendTaskSharedData taskData = new ExtendTaskSharedData();
            taskData.ButtonTitle = GetTextContext(34049);
            taskData.NameID = (uint)data.NameId;
            taskData.Name = GetTextContext(data.NameId);
            taskData.MaxLevel = 0;
            taskData.HideID = data.Hide;
            taskData.Icon = data.ImageIcon;
            taskData.Id = data.KindId;
            List<BuildingAchievementLevelData> buildinglevelinfo = GameData.Instance.AchievementData.GetBuildingAchievementLevelDataList(data);
            if (buildinglevelinfo.Count > 0)
            {
                for (int i = 0; i < buildinglevelinfo.Count; ++i)
                {
                    TaskLevelInfo levelInfo = new TaskLevelInfo();
                    levelInfo.BuildID = buildinglevelinfo[i].BuildId;
                    levelInfo.BuildLevel = buildinglevelinfo[i].BuildLevel;
                    levelInfo.SkillID = 0;
                    levelInfo.RewardAmount = buildinglevelinfo[i].Reward.Amount;
                    // A building level shows the star icon when its currency is the enum's default
                    // value, and the gold icon otherwise.
                    if (buildinglevelinfo[i].Reward.Currency == default(AchievementReward.CurrencyType))
                    {
                        levelInfo.RewardIcon = "icon_star_full";
                    }
                    else
                    {
                        levelInfo.RewardIcon = "icon_gold";
                    }
                    levelInfo.FightingPower = 0;
                    levelInfo.MaxNum = 0;
                    levelInfo.CommentID = buildinglevelinfo[i].TextId;
                    levelInfo.Comment = GetTextContext(levelInfo.CommentID);
                    taskData.MaxLevel++;
                    taskData.AddLevelInfoItem(levelInfo);
                }

            }
            List<ValueAchievementLevelData> valuelevelinfo = GameData.Instance.AchievementData.GetValueAchievementLevelDataList(data);
            if (valuelevelinfo.Count > 0)
            {
                for (int i = 0; i < valuelevelinfo.Count; ++i)
                {
                    TaskLevelInfo levelInfo = new TaskLevelInfo();
                    levelInfo.BuildID = 0;
                    levelInfo.BuildLevel = 0;
                    levelInfo.SkillID = valuelevelinfo[i].SkillId;
                    levelInfo.RewardAmount = valuelevelinfo[i].Reward.Amount;
                    // A value level shows the star icon only for Honor rewards.
                    if (valuelevelinfo[i].Reward.Currency == AchievementReward.CurrencyType.Honor)
                    {
                        levelInfo.RewardIcon = "icon_star_full";
                    }
                    else
                    {
                        levelInfo.RewardIcon = "icon_gold";
                    }
                    levelInfo.FightingPower = 0;
                    levelInfo.Num =(int) valuelevelinfo[i].AchievedValue;
                    // MaxNum starts equal to the achieved value. The might-based tasks are
                    // rescaled later when might or role info arrives.
                    levelInfo.MaxNum = levelInfo.Num;
                    levelInfo.CommentID = valuelevelinfo[i].TextId;
                    levelInfo.Comment = GetTextContext(levelInfo.CommentID);
                    levelInfo.Icon = String.Empty;
                    taskData.MaxLevel++;
                    // The hero icon is set only when the skill id finds hero data, so an unknown
                    // id leaves the icon empty and the hero hidden.
                    if (levelInfo.SkillID != 0)
                    {

                        HeroData hd = GameData.Instance.HeroData.GetHeroData(levelInfo.SkillID);
                        if (hd != null)
                        {
                            levelInfo.Icon = hd.IconS;
                            levelInfo.IsShowHero = true;
                        }
                    }
                    taskData.AddLevelInfoItem(levelInfo);
                }
            }
            taskData.Type = GiftBoxDataType.AchievementTask;
            giftBoxDataContainer.Data.UpdateExtendTaskSharedData(taskData);
        }       
    }
    
    /// <summary>
    /// Runs from the constructor and from Clear. Cash rewards are built before tasks, and both
    /// write into the container's Data.
    /// </summary>
    private void InitGiftBoxData()
    {
        InitCashRewardData();
        InitExtendTaskData();
    }

    /// <summary>
    /// RewardLabel uses text 34049 only for a positive amount on the Google account or FiveStar
    /// reward in UnClaimed status; every other case uses 34048. The completed label is "0/1" for
    /// UnCompletely, or for the default status on any id but Email. It is empty for other Email and
    /// Facebook cases, and "1/1" for everything else. Every branch picks the same button image.
    /// </summary>
    private void GetCashRewardTextContext(int pMoney, 
        GiftBoxDataStatus cashRewardStatus, 
        int pId, out  string pCompletedLabel, out string pRewardImage, out string RewardLabel)
    {
        if (pMoney > 0)
        {
            if (pId == (int)ItemProductId.GoogleAccountId || pId == (int)ItemProductId.FiveStar)
            {
                if (cashRewardStatus == GiftBoxDataStatus.UnClaimed)
                {
                    RewardLabel = TextHelper.GetText(34049);
                }
                else
                {
                    RewardLabel = TextHelper.GetText(34048);
                }
            }
            else
            {
                RewardLabel = TextHelper.GetText(34048);                 
            }
        }
        else
        {
            RewardLabel = TextHelper.GetText(34048);          
        }

        

        // Tracing Email with the default status: the outer test passes, neither inner test does,
        // so the label is empty. Facebook with the default status gets "0/1".
        if (pId == (int)ItemProductId.Email
            || pId == (int)ItemProductId.Facebook
            || cashRewardStatus == default(GiftBoxDataStatus)
            || cashRewardStatus == GiftBoxDataStatus.UnCompletely)
        {
            if (cashRewardStatus == GiftBoxDataStatus.UnCompletely
                || (cashRewardStatus == default(GiftBoxDataStatus) && pId != (int)ItemProductId.Email))
            {
                pCompletedLabel = "0/1";
            }
            else
            {
                pCompletedLabel = string.Empty;
            }
            pRewardImage = "btn_orange_m.png";
        }
        else if(pId == (int)ItemProductId.DownloadApp && cashRewardStatus == GiftBoxDataStatus.Completely)
        {
            pCompletedLabel = "1/1";
            pRewardImage = "btn_orange_m.png";
        }
        else
        {
            pCompletedLabel = "1/1";
            pRewardImage = "btn_orange_m.png";
        }
    }  

    /// <summary>
    /// Ids above 15 have no bits in the word and get None. For id 3, a word with bit 19 set
    /// (0x00080008) gives Claimed. Bit 3 alone (0x00000008) gives UnClaimed, and 0 gives
    /// UnCompletely. The claimed bit is checked first, so it wins when both bits are set.
    /// </summary>
    private GiftBoxDataStatus GetCashRewardStatus(byte pId,uint cashRewardInfo)
    {
        GiftBoxDataStatus state = GiftBoxDataStatus.None;
              
        if (pId > 15)
        {
            return state;
        }
        if ((cashRewardInfo & (1 << (pId + 16))) != 0)
        {
            state = GiftBoxDataStatus.Claimed;
        }
        else
        {
            uint tmp = (uint)(1 << pId);            
            if ((cashRewardInfo & (uint)tmp) != 0)
            {
                state = GiftBoxDataStatus.UnClaimed;
            }
            else
            {
                state = GiftBoxDataStatus.UnCompletely;
            }
        }        
        return state;
    }

    /// <summary>
    /// Asks the server for one page of the given ranking type, tagged with the current user's id.
    /// </summary>
    private void RankingRequestRankInfo(int pPage,int pType)
    {
        MSG_REQUEST_RANKINFO request = MsgFactory.Create<MSG_REQUEST_RANKINFO>();
        request.Type = pType;
        request.PageId = pPage;
        request.UserId = JALVEDOR.CCMafia.Authentication.AuthManager.Instance.UserID;
        CCMafiaServerConnection.Instance.SendMessage(request);
    }

    /// <summary>
    /// Routes this class's log lines through the game's debug logger.
    /// </summary>
    private void DebugLog(string pString)
    {
        SopDebugLog.Log(pString);
    }

    #endregion
}
