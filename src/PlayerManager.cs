/*
 * Holds the local player's name, id and resources, keeps them in step with server messages and
 * publishes them to the UI through the DataCenter. One PlayerData instance is registered under
 * three keys, and each handler announces its change on the key its listeners watch. UI
 * notifications for buying resources, protection or workers and for creating a role become server
 * requests; PlayerData changes only when the matching responses arrive. The role info message
 * fills the whole record, then tells the server that client init is over and signals the loading
 * manager. The instance is built lazily on first access to Instance, which is also when all
 * handlers get registered.
 */
using UnityEngine;
using JALVEDOR;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.Authentication;

public class PlayerManager
{
	private static PlayerManager instance;
    
    private JALVEDOR.DC.DataContainer<JALVEDOR.CCMafia.SharedData.PlayerData> playerDataContainer;
    
    private PlayerManager()
    {
        CCMafiaServerConnection networkConnection = CCMafiaServerConnection.Instance;
        networkConnection.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, CCMafiaServerConnection.StateGame);
		networkConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_UPDATE_MONEY>(OnMessageReceived_MSG_RESP_UPDATE_MONEY, CCMafiaServerConnection.StateGame);
		networkConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_ADDBUILDINGQUEUE>(OnMessageReceived_MSG_RESP_ADDBUILDINGQUEUE, CCMafiaServerConnection.StateGame);
        networkConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINGSHOPING>(OnMessageReceived_MSG_RESP_BUILDINGSHOPING, CCMafiaServerConnection.StateGame);
        networkConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATEROLE>(OnMessageReceived_MSG_RESP_CREATEROLE, CCMafiaServerConnection.StateGame);
        // Registered without the StateGame argument that every other handler here passes.
        networkConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATEHERO>(OnMessageReceived_MSG_RESP_CREATEHERO);

        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.DO_INCREASE_WORKERS", IncreaseWorkers);
        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Player.DO_BUY_GOLD_WITH_GEMS", BuyGoldWithGems);
		NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Player.DO_BUY_MANA_WITH_GEMS", BuyManaWithGems);
        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Player.DO_BUY_PROTECTION", BuyProtection);
        NotificationCenter.Instance.AddListener<string>("JALVEDOR.NC.Manager.Player.CREATE_ROLE", CreateRole);

        // Created before the containers so all three keys wrap this one PlayerData.
        PlayerData = new PlayerData();
        
        this.playerDataContainer = DataCenter.Instance.CreateData<PlayerData>("JALVEDOR.SharedData.PlayerData", PlayerData);
        // The protection and honor-hire keys get their own containers, so their listeners are
        // notified separately from playerDataContainer.
        DataCenter.Instance.CreateData<PlayerData>("JALVEDOR.SharedData.PLAYER_PROTECTION", playerDataContainer.Data);
        DataCenter.Instance.CreateData<PlayerData>("JALVEDOR.SharedData.PPLAYER_HONOR_HIRE", playerDataContainer.Data);
    }
    /// <summary>
    /// Declaration order sets the wire values read from btMoneyType: Gold 0, Honor 1, Mana 2, Gems
    /// 3, Might 4, Shards 5, GuildWealth 6; reordering changes which field an update writes.
    /// </summary>
    enum MoneyType { Gold, Honor, Mana, Gems, Might, Shards, GuildWealth};
    
    public string PlayerName { get; private set; }
    private PlayerData PlayerData { get; set; }
    public long PlayerId { get; private set; }

    public bool IsPlayerRoleValid
    {
        // True once a non-empty name has arrived from role info or a successful role creation.
        get { return PlayerName.Length > 0; }
    }

    public static PlayerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerManager();
            }
            
            return instance;
        }
    }

    public void Clear()
    {
        // Resets the record, then notifies all three keys so every listener sees the cleared
        // values.
        PlayerData.Clear();

        playerDataContainer.NotifyChange();

        DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_PROTECTION").NotifyChange();
        DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PPLAYER_HONOR_HIRE").NotifyChange();
    }

	/// <summary>
	/// Writes the label, the length and each byte; e.g. "x" with {1, 2} logs "xByte[] 2, 1, 2".
	/// </summary>
	private void logBa(string lbl, byte[] b)
	{
		string msg = string.Empty;

		msg += "Byte[] " + b.Length;
		for(int i = 0;	i < b.Length; i++)
		{
			msg += ", " + b[i];
		}
		Debug.Log(lbl + msg);
	}


    public void CreateRole(string name)
    {
        MSG_REQUEST_CREATEROLE request = new MSG_REQUEST_CREATEROLE();

		byte[] nameBytes = System.Text.Encoding.UTF8.GetBytes(name);
		// Copies at most the fixed Name buffer length; a 25-byte name into a 20-byte buffer keeps
		// the first 20 bytes, which can split a multi-byte UTF-8 character.
		System.Array.Copy(nameBytes, request.Name, System.Math.Min(request.Name.Length, nameBytes.Length));

        CCMafiaServerConnection.Instance.SendMessage(request);
    }

    public void RemoveProtectionClientSide()
    {
        // A timestamp of 0 is before now, so the attack flow's protection check treats the player
        // as unprotected; only playerDataContainer is notified, not the protection key.
        PlayerData.ProtectTimeStamp = 0;
        playerDataContainer.NotifyChange();
    }

	private void OnMessageReceived_MSG_RESP_CREATEROLE(JALVEDOR.Network.IMessage pMessage)
	{
		MSG_RESP_CREATEROLE msg = NetMsg.Cast<MSG_RESP_CREATEROLE>(pMessage);

        string errorMsg = string.Empty;
        // Codes 5 and 4 each map to their own text and any other nonzero code to text 71; the
        // early return means CREATE_ROLE_RESPONSE is only sent with code 0.
        if (msg.ErrorCode != 0)
        {
            if (msg.ErrorCode == 5)
            {
                errorMsg = JALVEDOR.CCMafia.UI.TextHelper.GetText(553);
            }
            else if (msg.ErrorCode == 4)
            {
                errorMsg = JALVEDOR.CCMafia.UI.TextHelper.GetText(552);
            }
            else
            {
                errorMsg = JALVEDOR.CCMafia.UI.TextHelper.GetText(71);
            }
            OverScreenText.Push(errorMsg);

            return;
        }


		// Decodes only the first GetCStringSize(msg.Name) bytes of the returned name.
		string playerName = System.Text.Encoding.UTF8.GetString(msg.Name, 0, JALVEDOR.Text.GetCStringSize(msg.Name));
		PlayerName = playerName;
        playerDataContainer.NotifyChange();

        NotificationCenter.Instance.Notify<byte>("JALVEDOR.NC.Manager.Player.CREATE_ROLE_RESPONSE", (byte)msg.ErrorCode);
	}

	private void IncreaseWorkers()
	{
        // WorkersMax is updated only when MSG_RESP_ADDBUILDINGQUEUE arrives.
        CCMafiaServerConnection.Instance.SendMessage(new MSG_REQUEST_ADDBUILDINGQUEUE());
	}

	private void BuyGoldWithGems(int pAmount)
	{
		// BuyResourceWithGems sends type 0 here and type 1 for mana.
		BuyResourceWithGems(0, pAmount);
	}

	private void BuyManaWithGems(int pAmount)
	{
		BuyResourceWithGems(1, pAmount);
	}

	private void BuyResourceWithGems(int pType, int pAmount)
	{
		MSG_REQUEST_FILLSTORAGECREDIT request = MsgFactory.Create<MSG_REQUEST_FILLSTORAGECREDIT>();

		request.Type = pType;
		request.Value = pAmount;
        CCMafiaServerConnection.Instance.SendMessage(request);
	}

    private void BuyProtection(int pID)
	{
        MSG_REQUEST_BUILDINGSHOPING request = MsgFactory.Create<MSG_REQUEST_BUILDINGSHOPING>();
        // Sent with type 0 and the given id; the protection end time comes back in
        // MSG_RESP_BUILDINGSHOPING.
        request.Type = 0;
        request.Id = pID;
        CCMafiaServerConnection.Instance.SendMessage(request);
	}

	private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(JALVEDOR.Network.IMessage pMessage)
	{
		MSG_DBSERVER_ROLEINFO msg = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);

        // Role info for any other user id is ignored.
        if (msg.UserId != AuthManager.Instance.UserID)
        {
            return;
        }

		PlayerName = System.Text.Encoding.UTF8.GetString(msg.Name, 0, JALVEDOR.Text.GetCStringSize(msg.Name));
		PlayerId = msg.UserId;

		PlayerData.Gems = msg.Credit;
		PlayerData.Gold = msg.Money;
		PlayerData.Honor = msg.HonorPoint;
		PlayerData.Mana = msg.Crystal;
		PlayerData.Might = msg.BattlePower;
		PlayerData.Shards = msg.HeroChip;
        // Remaining seconds become an absolute time: 7200 at now 1,000,000 gives 1,007,200.
        PlayerData.ProtectTimeStamp = (int)msg.ProtectEndTime + JALVEDOR.Time.GetCurrentTimeStampSec();
		PlayerData.GuildWealth = msg.ConsortiaWealth;
		PlayerData.WorkersMax = msg.BuildingQueue;
        PlayerData.ChargeHeroNumber = msg.ChargeHeroNum;
        PlayerData.CashRewardInfo = msg.CashRewardInfo;
		PlayerData.HonorHeroHireCount = msg.HonorHeroNum;
        // The honor-hire timestamp is derived from the server's time, not the local clock.
        PlayerData.UpdateHireWithHonorTimeStamp(msg.ServerTime);
		
        Debug.LogWarning("UserId:" + msg.UserId + " " +PlayerData);
        playerDataContainer.NotifyChange();

		// Sent only after PlayerData has been filled and its change notified.
		CCMafiaServerConnection.Instance.SendMessage( new MSG_REQUEST_CLIENTINITOVER() );

        // LoadingManager may not exist yet, so the loading signal is skipped when it is null.
        if (JALVEDOR.GameContext.LoadingManager.Instance != null)
        {
            JALVEDOR.GameContext.LoadingManager.Instance.SetAllInfoReceived();
        }
	}

	private void OnMessageReceived_MSG_RESP_UPDATE_MONEY(JALVEDOR.Network.IMessage pMessage)
	{
		MSG_RESP_UPDATE_MONEY msg = NetMsg.Cast<MSG_RESP_UPDATE_MONEY>(pMessage);

		// An unrecognised type hits the default case and returns without notifying.
		MoneyType type = (MoneyType)msg.btMoneyType;
		switch( type )
		{
		    case MoneyType.Gold: 	        
                PlayerData.Gold = (int)msg.dwMoney;
		        break;
		    case MoneyType.Honor: 	
                PlayerData.Honor = (int)msg.dwMoney;
		        break;
		    case MoneyType.Mana: 	
                PlayerData.Mana = (int)msg.dwMoney;
		        break;
		    case MoneyType.Gems: 	
                PlayerData.Gems = (int)msg.dwMoney;
		        break;
		    case MoneyType.Might: 	
                // Might is assigned without the int cast the other fields use.
                PlayerData.Might = msg.dwMoney;
		        break;
		    case MoneyType.Shards: 	
                PlayerData.Shards = (int)msg.dwMoney;
		        break;
		    case MoneyType.GuildWealth: 	
                PlayerData.GuildWealth = (int)msg.dwMoney;
		        break;
		    default: return;
		}

        Debug.LogWarning( "PlayerName: " + PlayerName + ", PlayerId: " + PlayerId + "  " + PlayerData);
		
        playerDataContainer.NotifyChange();
	
	}

    private void OnMessageReceived_MSG_RESP_ADDBUILDINGQUEUE(JALVEDOR.Network.IMessage pMessage)
    {
        MSG_RESP_ADDBUILDINGQUEUE msg = NetMsg.Cast<MSG_RESP_ADDBUILDINGQUEUE>(pMessage);

        PlayerData.WorkersMax = msg.QueueCount;
        // Notifies only the container under the workers key, not playerDataContainer.
        var playerWorkerContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_WORKERS_ID");
        playerWorkerContainer.NotifyChange();
    }

    private void OnMessageReceived_MSG_RESP_CREATEHERO(JALVEDOR.Network.IMessage pMessage)
    {
        MSG_RESP_CREATEHERO msg = NetMsg.Cast<MSG_RESP_CREATEHERO>(pMessage);
        // Types 3 and 4 add DataLen hires; the honor-hire key is notified for every type.
        if (msg.Type == 3 || msg.Type == 4) // is honor the currency that we payed with
        {
            PlayerData.HonorHeroHireCount += msg.DataLen;
        }

        var playerHireDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PPLAYER_HONOR_HIRE");
        playerHireDataContainer.NotifyChange();
    }

    private void OnMessageReceived_MSG_RESP_BUILDINGSHOPING(JALVEDOR.Network.IMessage pMessage)
    {
        MSG_RESP_BUILDINGSHOPING msg = NetMsg.Cast<MSG_RESP_BUILDINGSHOPING>(pMessage);
        
        // Same conversion as role info: ProtectTime 3600 at now 1,000,000 gives 1,003,600; only
        // the protection key is notified.
        PlayerData.ProtectTimeStamp = msg.ProtectTime + JALVEDOR.Time.GetCurrentTimeStampSec(); 

        var protectionData = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_PROTECTION");
        protectionData.NotifyChange();
    }
}
