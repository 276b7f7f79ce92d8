/*
 * Shows another player's base by asking the server for a chosen user and building the view from
 * the replies. Role info fills the shared player data and ends loading. Soldier levels and hero
 * entries are cached in two maps. Building info places buildings through the building manager and
 * spawns heroes at hero bases, and soldier info spawns soldiers at registered barracks. The caches
 * must be filled before the building and soldier replies that read them, or heroes are skipped and
 * soldiers get level 1. Dispose undoes the registrations and removes the shared data.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.Network;
using UnityEngine;

namespace JALVEDOR.CCMafia.PlayerView
{
    public class PlayerViewManager
    {
        //Data
        private PlayerViewData playerViewData;
        /// <summary>
        /// Shared container for playerViewData, registered in DataCenter under a fixed key;
        /// listeners see an update only when NotifyChange is called on it.
        /// </summary>
        private DataContainer<PlayerViewData> playerViewedDataContainer;
        /// <summary>
        /// Soldier id to level as the server sends it, zero-based; rebuilt on each soldier level
        /// reply and read when soldiers are spawned.
        /// </summary>
        private Dictionary<int, int> soldierLevelMap;

        /// <summary>
        /// Hero entries keyed by their index id; a hero base building looks up its Storage value
        /// here to find the hero to spawn.
        /// </summary>
        private Dictionary<int, MSG_RESP_HEROINFO_TEMP> heroIndexMap;

        //Properties
        public Grid GroundGrid { get; private set; }
        /// <summary>
        /// Parent object for the buildings and, through each building entity's manager, for spawned
        /// units.
        /// </summary>
        public GameObject ParentObject { get; private set; }
        public PlayerViewBuildingManager BuildingManager { get; private set; }
        public PlayerViewUnitSpawner UnitSpawner { get; private set; }

        //Method
        public PlayerViewManager(long pViewedUserId, GameObject pParentObject)
        {
            this.ParentObject = pParentObject;
            this.playerViewData = new PlayerViewData(pViewedUserId);
            // Registers the view data under the same key that Dispose removes, so a second manager
            // created before the first is disposed uses the same key.
            playerViewedDataContainer = DataCenter.Instance.CreateData("JALVEDOR.SharedData.PLAYER_VIEWED_DATA_ID", playerViewData);

            CCMafiaServerConnection conn = CCMafiaServerConnection.Instance;
            // Handlers are registered before the request goes out so that no reply is missed; each
            // handler ignores replies whose user id is not the viewed one.
            conn.RegisterOnMessageReceivedDelegate<MSG_RESP_HEROINFO>(OnMessageReceived_MSG_RESP_HEROINFO, CCMafiaServerConnection.StateGame);
            conn.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO, CCMafiaServerConnection.StateGame);
            conn.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(OnMessageReceived_MSG_RESP_SOLDIERINFO, CCMafiaServerConnection.StateGame);
            conn.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL, CCMafiaServerConnection.StateGame);
            conn.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, CCMafiaServerConnection.StateGame);

            GroundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), Vector3.zero);
            // The building manager places buildings on this grid.
            BuildingManager = new PlayerViewBuildingManager(GroundGrid, ParentObject);
            UnitSpawner = new PlayerViewUnitSpawner();
            soldierLevelMap = new Dictionary<int, int>();
            heroIndexMap = new Dictionary<int, MSG_RESP_HEROINFO_TEMP>();
            // Sent last, once the maps and managers that the handlers use exist.
            RequestChoosePlayer(pViewedUserId);
        }

        /// <summary>
        /// Unregisters every handler the constructor added, removes the shared data and disposes
        /// the building manager and unit spawner; BuildingManager is null afterwards, so the
        /// manager cannot be used again.
        /// </summary>
        public void Dispose()
        {
            CCMafiaServerConnection conn = CCMafiaServerConnection.Instance;
            conn.UnregisterOnMessageReceivedDelegate<MSG_RESP_HEROINFO>(OnMessageReceived_MSG_RESP_HEROINFO);
            conn.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO);
            conn.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(OnMessageReceived_MSG_RESP_SOLDIERINFO);
            conn.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL);
            conn.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO);
            DataCenter.Instance.Remove("JALVEDOR.SharedData.PLAYER_VIEWED_DATA_ID");
            playerViewedDataContainer = null;

            BuildingManager.Dispose();
            BuildingManager = null;
            UnitSpawner.Dispose();

            soldierLevelMap.Clear();
            heroIndexMap.Clear();
        }

        #region Requests
        private void RequestChoosePlayer(long pUserId)
        {
            MSG_REQUEST_CHOOSEPLAYER requestChoosePlayerMessage = MsgFactory.Create<MSG_REQUEST_CHOOSEPLAYER>();
            requestChoosePlayerMessage.UserId = pUserId;
            CCMafiaServerConnection.Instance.SendMessage(requestChoosePlayerMessage);
        }
        #endregion

        #region Responses

        private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMessage)
        {
            MSG_DBSERVER_ROLEINFO message = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
            if (message.UserId == playerViewData.ViewedUserId)
            {
                // The name arrives as a byte buffer; only the bytes up to the length returned by
                // Text.GetCStringSize are decoded as UTF-8.
                string name = System.Text.Encoding.UTF8.GetString(message.Name, 0, Text.GetCStringSize(message.Name));
                playerViewedDataContainer.Data.UpdatePlayerInfo(name
                                                              , message.Money
                                                              , message.Crystal
                                                              , message.HonorPoint);
                // Listeners are told only after all four fields have been set.
                playerViewedDataContainer.NotifyChange();

                //We should finish the loading process here.
                LoadingManager.Instance.SetAllInfoReceived();
            }
        }

        private void OnMessageReceived_MSG_RESP_SOLDIERLEVEL(IMessage pMessage)
        {
            MSG_RESP_SOLDIERLEVEL message = NetMsg.Cast<MSG_RESP_SOLDIERLEVEL>(pMessage);

            //Set dictionary from message.
            soldierLevelMap.Clear();
            // The map was cleared before this check, so any reply replaces the earlier levels,
            // even a reply for a different user.
            if (message.UserId == playerViewData.ViewedUserId)
            {
                for (int i = 0; i < message.DataLen; ++i)
                {
                    MSG_RESP_SOLDIERLEVEL_TEMP temp = message.Data[i];
                    int soldierId = (int)temp.SoldierId;
                    // If a soldier id repeats, the first level is kept.
                    if (!soldierLevelMap.ContainsKey(soldierId))
                    {
                        soldierLevelMap.Add(soldierId, (int)temp.Level);
                    }
                }
            }
        }

        private void OnMessageReceived_MSG_RESP_SOLDIERINFO(IMessage pMessage)
        {
            MSG_RESP_SOLDIERINFO message = NetMsg.Cast<MSG_RESP_SOLDIERINFO>(pMessage);
            if (message.UserId == playerViewData.ViewedUserId)
            {
                for (int i = 0; i < message.DataLen; ++i)
                {
                    // Default used when no level is cached, for example when the level reply has
                    // not arrived yet.
                    int soldierLevel = 1;
                    int soldierId = message.Data[i].Id;
                    if(soldierLevelMap.ContainsKey(soldierId))
                    {
                        // Example: a cached level of 2 spawns a level 3 soldier.
                        soldierLevel = soldierLevelMap[soldierId] + 1; //LVL = proto: 0 --> data: 1
                    }

                    //Soldiers are spawned once the barrack is known.
                    BuildingEntity register = BuildingManager.GetRegisteredBuildingEntity(message.BuildingIndexId);
                    // A soldier whose building is not registered yet, or is not a barrack, is
                    // skipped and is not retried later.
                    if (register != null && BuildingDataBag.GetBuildingType(register.EntityData.ID) == BuildingDataBag.BuildingType.Barrack)
                    {
                        // Num is the soldier count, and the spawner creates that many units.
                        UnitSpawner.SpawnNewSoldier(register, soldierId, soldierLevel, message.Data[i].Num);
                    }
                }
            }
        }

        public void OnMessageReceived_MSG_RESP_BUILDINFO(IMessage pMessage)
        {
            MSG_RESP_BUILDINFO message = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);

            if (message.UserId == playerViewData.ViewedUserId)
            {
                // The building manager is prepared with this batch's count before any building is
                // created.
                BuildingManager.PrepareToLoadBuildings(message.DataLen);
                // When EndFlag is above zero, FinishBuildingLoading is called before this batch's
                // buildings are instantiated.
                if (message.EndFlag > 0)
                {
                    BuildingManager.FinishBuildingLoading();
                }

                for (int i = 0; i < message.DataLen; ++i)
                {
                    MSG_RESP_BUILDINFO_TEMP temp = message.Data[i];
					
                    // Level, index, storage and position come straight from the reply entry.
                    BuildingEntity newBuilding = BuildingManager.InstantiateBuilding(temp.BuildingId,
                                                                        temp.LevelId,
                                                                        temp.IndexId,
                                                                        temp.Storage,
                                                                        temp.PosX,
                                                                        temp.PosY);
                    //For a hero base, Storage holds the index of the hero to spawn from it.
                    if (BuildingDataBag.GetBuildingType(temp.BuildingId) == BuildingDataBag.BuildingType.HeroBase)
                    {
                        // Storage is the key into heroIndexMap; if the hero info has not arrived
                        // before this reply, no hero is spawned for this base.
                        int barrackIndexId = temp.Storage;
                        if (heroIndexMap.ContainsKey(barrackIndexId))
                        {
                           MSG_RESP_HEROINFO_TEMP heroData = heroIndexMap[barrackIndexId];
                           UnitSpawner.SpawnNewHero(newBuilding, heroData.HeroId);
                        }
                    }
                }
            }
        }

        private void OnMessageReceived_MSG_RESP_HEROINFO(IMessage pMessage)
        {
            MSG_RESP_HEROINFO message = NetMsg.Cast<MSG_RESP_HEROINFO>(pMessage);
            // Cleared before the user check, so each reply replaces all earlier entries.
            heroIndexMap.Clear();
            if (message.UserId == playerViewData.ViewedUserId)
            {
                for (int i = 0; i < message.DataLen; ++i)
                {
                    MSG_RESP_HEROINFO_TEMP tmpData = message.Data[i];
                    // An entry whose hero type is unknown locally is logged and left out, so its
                    // base spawns no hero.
                    bool doesExist = HeroManager.Instance.DoesHeroTypeExist(tmpData.HeroId);
                    if (doesExist)
                    {
                        // If an index id repeats, only the first entry is kept.
                        if (!heroIndexMap.ContainsKey((int)tmpData.IndexId))
                        {
                            heroIndexMap.Add((int)tmpData.IndexId, tmpData);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("The hero type does not exist. HeroId " + tmpData.HeroId);
                    }
                }
            }
        }
        #endregion
    }
}
