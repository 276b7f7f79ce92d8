/*
 * Keeps the player's army camp buildings in a dictionary and keeps their soldier state in step
 * with the game server. Camps arrive through the building manager's registration event, which also
 * rebuilds a shared list of camp ids. Server responses update each camp's creating and completed
 * soldiers, then push that state to shared data. UI notifications turn into create, cancel,
 * speed-up and delete requests. A counter of camps that still have soldiers to load, plus a flag,
 * decides when the "army camps loaded" notification fires. Dispose removes every listener and the
 * shared data entry that the constructor set up.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.Network;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.Authentication;

namespace JALVEDOR.CCMafia.Buildings
{
    /// <summary>
    /// Manager of all the Army Camp buildings in player base.
    /// </summary>
	public class PlayerBaseArmyCampManager
	{
        /// <summary>
        /// Tutorial's temporal army camp building index id.
        /// </summary>
		public const int TUTORIAL_FAKE_ARMYCAMP_ID = -1;

		/// <summary>
		/// Keyed by each camp's IndexId cast to int, so request handlers and response handlers find
		/// the same entity for one building id.
		/// </summary>
		private Dictionary<int, PlayerArmyCampBuildingEntity> armyCampCollection;
        /// <summary>
        /// Shared-data wrapper around armyCampColectionIds. Observers learn of changes only when
        /// NotifyChange is called after a rebuild.
        /// </summary>
        private JALVEDOR.DC.DataContainer<ICollection<int>> armyCampCollectionIdsContainer;
        //this counter is used to see how many armycamp with soldiers are still there to loaded and inited
        //when all the armycamp has been inited (meaning that the soldierinfo message has been received for each armycamp
        //the playerbasearadymanager will know that he must send the soldierlevel message to the server
        private int armyCampsWithSoldiersToLoad;
        /// <summary>
        /// Set once any soldier-info message with data raises the counter. When it is still false
        /// at the soldier-level message, the loaded notification is sent at once, because no
        /// SoldiersLoaded event will come.
        /// </summary>
        private bool isThereArmyCampsToLoad;

        /// <summary>
        /// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.Buildings.PlayerBaseArmyCampManager"/> class.
        /// </summary>
        /// <param name="pManager">P manager.</param>
		public PlayerBaseArmyCampManager(PlayerBaseBuildingManager pManager)
		{
			// The manager is subscribed before any other setup, so each camp registered afterwards
			// reaches BuildingRegisteredEventHandler.
			this.BuildingManager = pManager;
			this.BuildingManager.BuildingRegisteredEvent += BuildingRegisteredEventHandler;

            // Starts empty. It is filled only through BuildingRegisteredEventHandler.
            armyCampCollection = new Dictionary<int, PlayerArmyCampBuildingEntity>();

            // Starts false. AddCompletedSoldiersToArmyCamp sets it, and Clear resets it.
            isThereArmyCampsToLoad = false;

            // The list must exist before the next line, because it is handed to the data container
            // as its value. Later updates refill this same list instead of assigning a new one.
            armyCampColectionIds = new List<int>();
            armyCampCollectionIdsContainer = DataCenter.Instance.CreateData<ICollection<int>>("JALVEDOR.CCMafia.SharedData.BuildingManagerData.PLAYERS_ARMY_CAMP_IDS", armyCampColectionIds);

			//register network listeners
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(OnMessageReceived_MSG_RESP_SOLDIERINFO, CCMafiaServerConnection.StateGame);
            // Each server response type is bound to a handler for the game connection state.
            // Dispose unregisters this same set.
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDSOLDIERINFO>(OnMessageReceived_MSG_RESP_BUILDSOLDIERINFO, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATESOLDIER>(OnMessageReceived_MSG_RESP_CREATESOLDIER, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CANCELSOLDIER>(OnMessageReceived_MSG_RESP_CANCELSOLDIER, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERCOMPLETE>(OnMessageReceived_MSG_RESP_SOLDIERCOMPLETE, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_DELETESOLDIER>(OnMessageReceived_MSG_RESP_DELETESOLDIER, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL, CCMafiaServerConnection.StateGame);
			
			//register notification listeners
			NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER", CreateSoldierNotificationHandler);
            // Gem and non-gem variants use separate notification names but end in the same request
            // builder. Only the credit flag differs.
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS", CreateSoldierWithGemsNotificationHandler);
			NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CANCEL_SOLDIER", CancelSoldierNotificationHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_SPEED_SOLDIERS", SpeedUpSoldiersNotificationHandler);
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_DELETE_SOLDIER", DeleteSoldierNotificationHandler);
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", UpdateKilledSoldier);
            // The multiple-soldier notifications carry a third int, the amount, which
            // single-soldier handlers fix at 1.
            NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS", CreateMulitpleSoldiersNotificationHandler);
            NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS_WITH_GEMS", CreateMulitpleSoldiersWithGemsNotificationHandler);

		}

		/// <summary>
		/// Gets the building manager.
		/// </summary>
		/// <value>The building manager.</value>
		public PlayerBaseBuildingManager BuildingManager { get; private set; }

		/// <summary>
		/// Releases all resources used by this <see cref="JALVEDOR.CCMafia.Buildings.PlayerBaseArmyCampManager"/> instance.
		/// </summary>
        public void Dispose()
        {
            //unregister this class from listening to the building manager events
            this.BuildingManager.BuildingRegisteredEvent -= BuildingRegisteredEventHandler;

            //unregister network listeners
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(OnMessageReceived_MSG_RESP_SOLDIERINFO);
            // Each unregistration mirrors a registration in the constructor. A handler left out
            // here would keep running after disposal.
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDSOLDIERINFO>(OnMessageReceived_MSG_RESP_BUILDSOLDIERINFO);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_CREATESOLDIER>(OnMessageReceived_MSG_RESP_CREATESOLDIER);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_CANCELSOLDIER>(OnMessageReceived_MSG_RESP_CANCELSOLDIER);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERCOMPLETE>(OnMessageReceived_MSG_RESP_SOLDIERCOMPLETE);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_DELETESOLDIER>(OnMessageReceived_MSG_RESP_DELETESOLDIER);
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL);

            //remove listeners to notifications
            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER", CreateSoldierNotificationHandler);
            // Notification names and type arguments must match the AddListener calls exactly for
            // the removal to take effect.
            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS", CreateSoldierWithGemsNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CANCEL_SOLDIER", CancelSoldierNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_SPEED_SOLDIERS", SpeedUpSoldiersNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_DELETE_SOLDIER", DeleteSoldierNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", UpdateKilledSoldier);
            NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS", CreateMulitpleSoldiersNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS_WITH_GEMS", CreateMulitpleSoldiersWithGemsNotificationHandler);

            //remove data container
            DataCenter.Instance.Remove("JALVEDOR.CCMafia.SharedData.BuildingManagerData.PLAYERS_ARMY_CAMP_IDS");
        }

		//Callback method handling the soldier info of an army camp from the server.
		private void OnMessageReceived_MSG_RESP_SOLDIERINFO(IMessage pMessage)
		{
			MSG_RESP_SOLDIERINFO msgSoldierInfo = NetMsg.Cast<MSG_RESP_SOLDIERINFO>(pMessage);
			// The message is ignored unless it belongs to the logged-in user and names a
			// registered camp. This is the only response handler that checks the user id.
			if( msgSoldierInfo.UserId == AuthManager.Instance.UserID && armyCampCollection.ContainsKey((int)msgSoldierInfo.BuildingIndexId) )
			{
				PlayerArmyCampBuildingEntity entity = armyCampCollection[(int) msgSoldierInfo.BuildingIndexId];
				// Type 0 replaces the completed soldiers: the list is cleared, then refilled from
				// the message. Type 1 applies each entry as a speed-up. Any other Type value is
				// ignored.
				if(msgSoldierInfo.Type == 0)
				{
					entity.ResetCompletedSoldiers();
					AddCompletedSoldiersToArmyCamp(entity, msgSoldierInfo);
					entity.UpdateCompletedSoldiersSharedData();
				}
				else if(msgSoldierInfo.Type == 1)
				{
					SpeedUpSoldiersInArmyCamp(entity, msgSoldierInfo);

					// After a speed-up, both the creating and completed shared data are refreshed.
					entity.UpdateCreatingSoldiersSharedData();
					entity.UpdateCompletedSoldiersSharedData();
				}
			}
		}

		//Given an army camp entity and the msg soldier info message it processes the data
		//and adds the soldiers to the given armycamp
		private void AddCompletedSoldiersToArmyCamp(PlayerArmyCampBuildingEntity pArmyCampEntity, MSG_RESP_SOLDIERINFO pMsgSoldierInfo)
        {
            // The counter goes up once per message that has data, not once per soldier entry. For
            // example, camp A with 3 entries and camp B with 0 gives a counter of 1 and sets the
            // flag.
            if (pMsgSoldierInfo.DataLen > 0)
            {
                ++armyCampsWithSoldiersToLoad;
                isThereArmyCampsToLoad = true;
            }

			// Reads DataLen entries from Data, so Data must hold at least that many. With DataLen
			// 0 the camp stays reset and empty.
			for(int i = 0; i < pMsgSoldierInfo.DataLen; i ++)
			{
				MSG_RESP_SOLDIERINFO_TEMP soldierInfo = pMsgSoldierInfo.Data[i];
				pArmyCampEntity.AddCompleteSoldier(soldierInfo.Id, soldierInfo.Num);
			}
		}

		//Given an army camp entity and the msg soldier info message it processes the data
		//and speeds up the soldiers in the given armycamp
		private void SpeedUpSoldiersInArmyCamp(PlayerArmyCampBuildingEntity pArmyCampEntity, MSG_RESP_SOLDIERINFO pMsgSoldierInfo)
		{
			// Passes each entry's Id and Num to the entity's SpeedUpSoldier in message order.
			for(int i = 0; i < pMsgSoldierInfo.DataLen; i ++)
			{
				MSG_RESP_SOLDIERINFO_TEMP soldierInfo = pMsgSoldierInfo.Data[i];
				pArmyCampEntity.SpeedUpSoldier(soldierInfo.Id, soldierInfo.Num);
			}
		}

		//Callback method handling the creation of soldiers being created insde an armycamp
		private void OnMessageReceived_MSG_RESP_BUILDSOLDIERINFO(IMessage pMessage)
		{
			MSG_RESP_BUILDSOLDIERINFO msgBuildSoldierInfo = NetMsg.Cast<MSG_RESP_BUILDSOLDIERINFO>(pMessage);
			// Messages for unregistered camps are dropped without error. The handlers below it
			// have no such check.
			if(!armyCampCollection.ContainsKey(msgBuildSoldierInfo.BuildingIndexId) )
			{
				return;
			}
			PlayerArmyCampBuildingEntity entity = armyCampCollection[msgBuildSoldierInfo.BuildingIndexId];
			// The creation queue is rebuilt from scratch, so entries missing from this message are
			// gone afterwards.
			entity.ResetSoldiersBeingCreated();
			for(int i = 0; i < msgBuildSoldierInfo.DataLen; i ++)
			{
				MSG_RESP_BUILDSOLDIERINFO_TEMP soldierInfo = msgBuildSoldierInfo.Data[i];
				entity.UpdateSoldiersBeingCreated(soldierInfo.Id, soldierInfo.Num, soldierInfo.NeedTime);
			}
			// Shared data is pushed once, after the whole queue is rebuilt, not once per entry.
			entity.UpdateCreatingSoldiersSharedData();
		}

		//Callback method for a new soldier being added to the creation queue
		private void OnMessageReceived_MSG_RESP_CREATESOLDIER(IMessage pMessage)
		{
			MSG_RESP_CREATESOLDIER msgCreateSoldier = NetMsg.Cast<MSG_RESP_CREATESOLDIER>(pMessage);
			// Direct indexing throws KeyNotFoundException if the building id is not registered.
			// Creating, cancelling, completing and deleting all assume the camp is known.
			PlayerArmyCampBuildingEntity entity = armyCampCollection[msgCreateSoldier.BuildingIndexId];
			entity.UpdateSoldiersBeingCreated(msgCreateSoldier.SoldierId, msgCreateSoldier.SoldierNum, msgCreateSoldier.NeedTime);
			entity.UpdateCreatingSoldiersSharedData();
		}

		//Callback method for soldiers cancel
		private void OnMessageReceived_MSG_RESP_CANCELSOLDIER(IMessage pMessage)
		{
			MSG_RESP_CANCELSOLDIER msgCancelSoldier = NetMsg.Cast<MSG_RESP_CANCELSOLDIER>(pMessage);
			PlayerArmyCampBuildingEntity entity = armyCampCollection[msgCancelSoldier.BuildingIndexId];
			// Cancelling passes the soldier id and the NeedTime from the server. Only the
			// creating-soldiers shared data is refreshed.
			entity.CancelSoldiersBeingCreated(msgCancelSoldier.SoldierId, msgCancelSoldier.NeedTime);
			entity.UpdateCreatingSoldiersSharedData();
		}

		//Callback method for soldiers completion
		private void OnMessageReceived_MSG_RESP_SOLDIERCOMPLETE(IMessage pMessage)
		{
			MSG_RESP_SOLDIERCOMPLETE msgSoldierComplete = NetMsg.Cast<MSG_RESP_SOLDIERCOMPLETE>(pMessage);
			PlayerArmyCampBuildingEntity entity = armyCampCollection[msgSoldierComplete.BuildingIndexId];
			// Completing a soldier touches the entity's creation and completed state, so both
			// shared data sets are pushed.
			entity.ProcessSoldierCreated(msgSoldierComplete.SoldierId);
			entity.UpdateCreatingSoldiersSharedData();
			entity.UpdateCompletedSoldiersSharedData();
		}
		
		//Callback method for soldiers deletion
		private void OnMessageReceived_MSG_RESP_DELETESOLDIER(IMessage pMessage)
		{
			MSG_RESP_DELETESOLDIER msgDeleteSoldier = NetMsg.Cast<MSG_RESP_DELETESOLDIER>(pMessage);
			PlayerArmyCampBuildingEntity entity = armyCampCollection[msgDeleteSoldier.BuildingIndexId];
			// Deleting affects only completed soldiers, so only that shared data is refreshed.
			entity.DeleteExistingSoldier(msgDeleteSoldier.SoldierId);
			entity.UpdateCompletedSoldiersSharedData();
		}
		
		//notifies that the army camps are loaded when none of them has soldiers to load
		private void OnMessageReceived_MSG_RESP_SOLDIERLEVEL(IMessage pMessage)
		{
            // If any camp reported soldiers, nothing happens here. The notification comes later
            // from ArmyCampSoldiersLoadedEventHandler once the counter reaches 0.
            if (!isThereArmyCampsToLoad)
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED");
            }
		}

        //UPDATES KILLED SOLDIER IN ARMY CAMP
        private void UpdateKilledSoldier(int pArmyCampId, int pSoldierId)
        {
            //ignore if the id is the one of the tutorial
            if (pArmyCampId == TUTORIAL_FAKE_ARMYCAMP_ID)
            {
                // The tutorial id is checked before the dictionary lookup, so it never reaches the
                // indexer below.
                return;
            }

            // A kill is applied locally without a server request. The same path is used as for a
            // server-confirmed deletion.
            PlayerArmyCampBuildingEntity entity = armyCampCollection[pArmyCampId];
            entity.DeleteExistingSoldier(pSoldierId);
            entity.UpdateCompletedSoldiersSharedData();
        }

        #region Module Messages Sender

        private void CreateSoldierWithGemsNotificationHandler(int pArmyCampId, int pSoldierId)
        {
            // The single-soldier gem handler sends amount 1 with the gem flag set.
            CreateSoldierServerRequest(pArmyCampId, pSoldierId, 1, true);
        }

		private void CreateSoldierNotificationHandler(int pArmyCampId, int pSoldierId)
		{
			// Same as the gem variant but with the flag cleared. No local state changes until
			// MSG_RESP_CREATESOLDIER arrives.
			CreateSoldierServerRequest(pArmyCampId, pSoldierId, 1, false);
		}

        private void CreateMulitpleSoldiersNotificationHandler(int pArmyCampId, int pSoldierId, int pAmount)
        {
            // Passes the notified amount through unchanged to the shared request builder.
            CreateSoldierServerRequest(pArmyCampId, pSoldierId, pAmount, false);
        }

        private void CreateMulitpleSoldiersWithGemsNotificationHandler(int pArmyCampId, int pSoldierId, int pAmount)
        {
            // Gem variant of the multiple-soldier request.
            CreateSoldierServerRequest(pArmyCampId, pSoldierId, pAmount, true);
        }

        /// <summary>
        /// Request handlers only build and send messages. The camp state is updated later by the
        /// matching response handler.
        /// </summary>
        private void CreateSoldierServerRequest(int pArmyCampId, int pSoldierId, int pSoldierNum, bool pUseGems)
        {
            // The entity is looked up first, so an unknown camp id throws before any message is
            // built or sent.
            PlayerArmyCampBuildingEntity entity = armyCampCollection[pArmyCampId];
            MSG_REQUEST_CREATESOLDIER msgCreateSoldier = MsgFactory.Create<MSG_REQUEST_CREATESOLDIER>();
            // Uses the entity's IndexId, which equals the dictionary key after the int cast in
            // BuildingRegisteredEventHandler.
            msgCreateSoldier.BuildingIndexId = entity.IndexId;
            msgCreateSoldier.SoldierId = pSoldierId;
            // The amount is narrowed to sbyte, so it must lie between -128 and 127 to reach the
            // server as given.
            msgCreateSoldier.SoldierNum = (sbyte)pSoldierNum;
            // Sets CreditFlag to 1 when gems are used and 0 otherwise.
            msgCreateSoldier.CreditFlag = (sbyte)(pUseGems ? 1 : 0);
            CCMafiaServerConnection.Instance.SendMessage(msgCreateSoldier);
        }

		private void CancelSoldierNotificationHandler(int pArmyCampId, int pSoldierId)
		{
			// Cancelling needs only the building and soldier ids. The server's
			// MSG_RESP_CANCELSOLDIER supplies the new NeedTime.
			PlayerArmyCampBuildingEntity entity = armyCampCollection[pArmyCampId];
			MSG_REQUEST_CANCELSOLDIER msgCancelSoldier = MsgFactory.Create<MSG_REQUEST_CANCELSOLDIER>();
			msgCancelSoldier.BuildingIndexId = entity.IndexId;
			msgCancelSoldier.SoldierId = pSoldierId;
			CCMafiaServerConnection.Instance.SendMessage(msgCancelSoldier);
		}

        private void DeleteSoldierNotificationHandler(int pArmyCampId, int pSoldierId)
        {
            // The delete request mirrors the cancel request. The completed list changes only when
            // MSG_RESP_DELETESOLDIER arrives.
            PlayerArmyCampBuildingEntity entity = armyCampCollection[pArmyCampId];
            MSG_REQUEST_DELETESOLDIER msgDeleteSoldier = MsgFactory.Create<MSG_REQUEST_DELETESOLDIER>();
            msgDeleteSoldier.BuildingIndexId = entity.IndexId;
            msgDeleteSoldier.SoldierId = pSoldierId;
            CCMafiaServerConnection.Instance.SendMessage(msgDeleteSoldier);
        }

		private void SpeedUpSoldiersNotificationHandler(int pArmyCampId)
		{	
			// Speed-up applies to the whole camp, so only the building id is sent.
			PlayerArmyCampBuildingEntity entity = armyCampCollection[pArmyCampId];
			MSG_REQUEST_SPEEDSOLDIER msgSpeedSoldier = MsgFactory.Create<MSG_REQUEST_SPEEDSOLDIER>();
			msgSpeedSoldier.BuildingIndexId = entity.IndexId;
			CCMafiaServerConnection.Instance.SendMessage(msgSpeedSoldier);
		}

        #endregion

        private void BuildingRegisteredEventHandler(object pSender, BuildingManagerEventArgs pEventArgs)
		{
			// Buildings that are not army camps fail the as-cast and are ignored.
			PlayerArmyCampBuildingEntity armyCampEntity = pEventArgs.Entity as PlayerArmyCampBuildingEntity;
			if( armyCampEntity != null)
			{
				// Registering an IndexId that is already present replaces the stored entity
				// instead of throwing.
				armyCampCollection[(int) armyCampEntity.IndexId] = armyCampEntity;

                // The id list is rebuilt from all keys on every registration, then observers are
                // notified. Its order follows the dictionary's key enumeration.
                armyCampColectionIds.Clear();
                armyCampColectionIds.AddRange(armyCampCollection.Keys);
                armyCampCollectionIdsContainer.NotifyChange();

				//listening to SoldiersLoaded. This event will be called by the army camp entity when its init method has been finished
                armyCampEntity.SoldiersLoaded += ArmyCampSoldiersLoadedEventHandler;

			}
		}

        /// <summary>
        /// Each loaded camp lowers the counter. For example, a counter of 2 drops to 1 and then to
        /// 0, and only the second event sends the loaded notification.
        /// </summary>
        private void ArmyCampSoldiersLoadedEventHandler(PlayerArmyCampBuildingEntity pBuilding)
        {
            //reduce the amount of army camp left to load
            --armyCampsWithSoldiersToLoad;
            //the last armycamp is loaded, the manager has received all the solider info and has been fully inited
            if (armyCampsWithSoldiersToLoad == 0)
            {
                // This is the same notification that OnMessageReceived_MSG_RESP_SOLDIERLEVEL sends
                // when no camp had soldiers.
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED");
            }
        }

		/// <summary>
		/// The list handed to the shared data container. It is refilled in place by
		/// BuildingRegisteredEventHandler and emptied by Clear.
		/// </summary>
		private List<int> armyCampColectionIds;

		public void Clear()
		{
			// Resetting the flag and counter lets the next load cycle start from zero.
			isThereArmyCampsToLoad = false;
			armyCampsWithSoldiersToLoad = 0;
			foreach (PlayerArmyCampBuildingEntity armyCampBuildingEntity in armyCampCollection.Values)
			{
				// Each camp entity is disposed before the dictionary drops it.
				armyCampBuildingEntity.Dispose();
			}
			armyCampColectionIds.Clear();
			// Observers are notified of the now-empty id list before the dictionary itself is
			// cleared.
			armyCampCollectionIdsContainer.NotifyChange();
			// Network and notification listeners stay registered, so the manager can take new
			// camps after Clear. Only Dispose removes them.
			armyCampCollection.Clear();
		}
	}
}
