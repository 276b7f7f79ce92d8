/*
 * Keeps the client-side list of the player's heroes in step with the game server, and turns UI
 * requests into server messages. A single lazily created instance registers, in Init, a handler
 * for each hero-related server response and a listener for each hero request notification.
 * Response handlers build or update HeroEntity records in the shared PlayerHeroData and
 * BuildingBindHeroesData objects, then call NotifyChange on their data containers so observers
 * refresh. Request methods only fill and send messages; local state changes when the matching
 * response arrives, except for hero locking, which is purely local. Hero levels are derived from
 * experience through the level table, and grid capacity is the altar's slot count plus the charged
 * grid count.
 */
using System;
using System.Collections.Generic;

using JALVEDOR.Log;
using JALVEDOR.NC;
using JALVEDOR.DC;

using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Authentication;

namespace JALVEDOR.CCMafia.Hero
{
    /// <summary>
    /// Singleton that owns hero state and its server traffic; the private constructor means
    /// instances come only from Create or Instance, both of which run Init once on first creation.
    /// </summary>
    public class HeroManager
    { 
        private const string COMPONENT_NAME = "HeroManager";

        #region Private Members

        /// <summary>
        /// Container wrapping PlayerHeroData, registered in the DataCenter so other components can
        /// observe hero list changes.
        /// </summary>
        private DataContainer<PlayerHeroData> playerHeroDataContainer;
       	/// <summary>
       	/// Container for the building-to-heroes binding table, notified after bind responses and
       	/// Clear.
       	/// </summary>
       	private DataContainer<BuildingBindHeroesData> buildingBindHeroesDataContainer;
       	/// <summary>
       	/// Player data container fetched, not created, in Init; it holds ChargeHeroNumber, the
       	/// count of extra charged hero grids.
       	/// </summary>
       	private DataContainer<PlayerData> playerDataContainer;

        private static HeroManager instance;

        private DummyLogger Logger;

        private DataContainer<HeroData> heroDataContainer;

        /// <summary>
        /// Local count of unlocked charged grids, set from ADDHEROGRID responses and reset to 0 by
        /// Clear.
        /// </summary>
        private int UnlockedHeroGridNum;

        #endregion Private Members

        private HeroManager()
        {
        }

        #region Class Properties

        /// <summary>
        /// The hero list object handed to the data container in Init; handlers write to it directly
        /// and then call NotifyChange on the container.
        /// </summary>
        private PlayerHeroData PlayerHeroData { get; set; }

        private BuildingBindHeroesData pBuildingBindHeroesData { get; set; }

		/// <summary>
		/// Static hero type table cached from GameData at Init; used to reject hero type ids the
		/// client does not know.
		/// </summary>
		private HeroDataBag HeroBag { get; set; }
        #endregion Class Properties

        /// <summary>
		/// Create this instance.
		/// </summary>
		public static void Create()
		{
			// Same lazy creation as Instance, for callers that want the manager built ahead of
			// first use.
			if(instance == null)
			{
				instance = new HeroManager();
				instance.Init();
			}
		}

        /// <summary>
        /// Lazily creates the manager on first access, so the first caller also triggers all server
        /// and notification registrations in Init.
        /// </summary>
        public static HeroManager Instance
        {
            get
            {
                if (instance == null)
                {
					instance = new HeroManager();
					instance.Init();
                }
                return instance;
            }
        }
        public void Init()
        {
            Logger = new JALVEDOR.Log.DummyLogger(
                   0,
                   COMPONENT_NAME,
                   1
           );

			// GameData must already hold the hero table here, since HeroBag is read by almost
			// every response handler.
			HeroBag = GameData.Instance.HeroData;

            //Init PlayerHeroData.
            PlayerHeroData = new JALVEDOR.CCMafia.SharedData.PlayerHeroData();
        	// The hero list is created under a string key that other components use to look it up,
        	// so the key text must stay in step with them.
        	playerHeroDataContainer = DataCenter.Instance.CreateData<JALVEDOR.CCMafia.SharedData.PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST", PlayerHeroData);
        	pBuildingBindHeroesData = new BuildingBindHeroesData();
        	buildingBindHeroesDataContainer = DataCenter.Instance.CreateData<BuildingBindHeroesData>("JALVEDOR.CCMafia.SharedData.BuildingBindHerosData.BUILDING_BIND_HERO", pBuildingBindHeroesData );
        	// Player data is looked up by key rather than created, so it is shared with whatever
        	// registered it.
        	playerDataContainer = DataCenter.Instance.GetData<JALVEDOR.CCMafia.SharedData.PlayerData>("JALVEDOR.SharedData.PlayerData");

            // Starts the unlocked charged grid count at zero; the first ADDHEROGRID response sets
            // its real value.
            UnlockedHeroGridNum = 0;
            //Init Callbacks 

			CCMafiaServerConnection connection = CCMafiaServerConnection.Instance;
			// Each registration routes one response type to its handler below; a response type
			// left out here is never applied to local state.
			Logger.Log("Initializing Hero Manager Server message callbacks!");
			//MSG_RESP_CREATEBUILD
			connection.RegisterOnGameServer<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD);
           
			//MSG_RESP_BUILDINFO
			connection.RegisterOnGameServer<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO);

            //MSG_RESP_HEROINFO
			connection.RegisterOnGameServer<MSG_RESP_HEROINFO>(OnMessageReceived_MSG_RESP_HEROINFO);

            //MSG_RESP_CREATEHERO
			connection.RegisterOnGameServer<MSG_RESP_CREATEHERO>(OnMessageReceived_MSG_RESP_CREATEHERO);

            //MSG_RESP_SETHEROBASE
			connection.RegisterOnGameServer<MSG_RESP_SETHEROBASE>(OnMessageReceived_MSG_RESP_SETHEROBASE);

            //MSG_RESP_UPGRADEHERO
			connection.RegisterOnGameServer<MSG_RESP_UPGRADEHERO>(OnMessageReceived_MSG_RESP_UPGRADEHERO);

            //MSG_RESP_UPGRADEHEROSTAR
			connection.RegisterOnGameServer<MSG_RESP_UPGRADEHEROSTAR>(OnMessageReceived_MSG_RESP_UPGRADEHEROSTAR);

            //MSG_RESP_EXCHANGEHEROCHIP
			connection.RegisterOnGameServer<MSG_RESP_EXCHANGEHEROCHIP>(OnMessageReceived_MSG_RESP_EXCHANGEHEROCHIP);

            //MSG_RESP_ADDHEROGRID
			connection.RegisterOnGameServer<MSG_RESP_ADDHEROGRID>(OnMessageReceived_MSG_RESP_ADDHEROGRID);

            //MSG_RESP_REFRESHHEROTALENT2
			connection.RegisterOnGameServer<MSG_RESP_REFRESHHEROTALENT2>(OnMessageReceived_MSG_RESP_REFRESHHEROTALENT2);

            //MSG_RESP_TAKEHERO
			connection.RegisterOnGameServer<MSG_RESP_TAKEHERO>(OnMessageReceived_MSG_RESP_TAKEHERO);

            //MSG_RESP_RELIVEHERO
			connection.RegisterOnGameServer<MSG_RESP_RELIVEHERO>(OnMessageReceived_MSG_RESP_RELIVEHERO);

            //MSG_RESP_BUILDINGBINDHERO
			connection.RegisterOnGameServer<MSG_RESP_BUILDINGBINDHERO>(OnMessageReceived_MSG_RESP_BUILDINGBINDHERO);

            //MSG_RESP_FINISHBATTLE
			connection.RegisterOnGameServer<MSG_RESP_FINISHBATTLE>(OnMessageReceived_MSG_RESP_FINISHBATTLE);
            
            //Setup other notifications
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", RequestRefreshHeroTalent);
            // Both reroll and confirm notifications go to the same method; the nType argument sent
            // to the server is what tells the two apart.
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONFIRM_REROLL_TALENT", RequestRefreshHeroTalent);
            // Lock changes go straight to local data without a server round trip.
            NotificationCenter.Instance.AddListener<int, bool>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ISLOCK_HERO", RequestLockHero);
            NotificationCenter.Instance.AddListener<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", RequestCreateHero);
            NotificationCenter.Instance.AddListener<int, int[], int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONSUME_HERO", RequestUpgradeHero);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_UPGRADESTAR_HERO", RequestUpgradeHeroStar);
            NotificationCenter.Instance.AddListener<int, int[], int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_BUILDING_BIND_HERO", RequestBuildingBindHero);
            // Takes no arguments; RequestAddHeroGrid itself checks whether another charged grid is
            // allowed.
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ADD_NEW_HERO_GRID", RequestAddHeroGrid);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REVIVE_HERO", RequestReviveHero);
            // On a game reload the altar grid count is zeroed so it is rebuilt from the next altar
            // building response.
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnReloadGame);
        }

        private void OnReloadGame()
        {
            playerHeroDataContainer.Data.SetMaxHeroGridNumber(0);
        }

        //Server message receive handlers

        private void OnMessageReceived_MSG_RESP_CREATEBUILD(JALVEDOR.Network.IMessage pMessage)
        {
            // Only hero altar builds matter here; other building types leave hero data untouched.
            MSG_RESP_CREATEBUILD pMsg = NetMsg.Cast<MSG_RESP_CREATEBUILD>(pMessage);
			var buildingType = BuildingDataBag.GetBuildingType(pMsg.BuildingId);

			if (buildingType == BuildingDataBag.BuildingType.HeroAltar)
            {
                // A negative level is clamped to 0 so that the first level's altar data is looked
                // up.
                if(pMsg.LevelId < 0)
                {
                    pMsg.LevelId = 0;
                }

                var heroBuildingData = GameData.Instance.BuildingData.GetBuildingLevelData(pMsg.BuildingId, pMsg.LevelId);
                if (heroBuildingData != null)
                {
                    // Only altar level data carries hero slot and resurrection values; any other
                    // level data type ends the handler without changes.
                    var heroAltarBuildingData = heroBuildingData as HeroAltarBuildingLevelData;

                    if (heroAltarBuildingData == null)
                    {
                        return;
                    }

                    // Base grid count comes from the altar level, while the charged grid cap comes
                    // from the global hero table, so total capacity grows as the altar levels up.
                    playerHeroDataContainer.Data.SetMaxHeroGridNumber(heroAltarBuildingData.HeroMaxNumber);
					playerHeroDataContainer.Data.SetHeroChargedGridMaxNumber (GameData.Instance.HeroData.MaxChargeHeroNum);
                    playerHeroDataContainer.Data.SetHeroRessurrection(heroAltarBuildingData.Resurrection);
                    playerHeroDataContainer.NotifyChange();
                }
            }
        }
        
        /// <summary>
        /// Checks if hero heroId is a valid Hero, returns true if so, otherwise false.
        /// </summary>
        /// 
        /// <returns>
        /// Returns true if heroId is valid, otherwise false.
        /// </returns>
        /// 
        /// <param name='pHeroTypeId'>heroId to be checked.</param>
        public bool DoesHeroTypeExist (int pHeroTypeId)
        {
			// Checks the static hero type table, not the player's owned heroes.
			return HeroBag.HeroExists (pHeroTypeId);
        }
        
        private void OnMessageReceived_MSG_RESP_BUILDINFO(JALVEDOR.Network.IMessage pMessage)
        {
            // Handles the building list: hero base entries give a hero its site id, and altar
            // entries set grid capacity just as a new altar build does.
            Logger.Log("######## _MSG_RESP_BUILDINFO Received in Hero Manager!");
            MSG_RESP_BUILDINFO pMsg = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);
            int buildInfosLen = pMsg.DataLen;
            int buildingId = -1;
            int indexId = -1;
            // Building info for any other user id is ignored, so only the logged-in player's
            // buildings change hero data.
            if (pMsg.UserId == AuthManager.Instance.UserID)
            {
                
            	for (int i = 0; i < buildInfosLen; i ++)
            	{
            		buildingId = pMsg.Data[i].BuildingId;
            		if (BuildingDataBag.GetBuildingType(buildingId) == BuildingDataBag.BuildingType.HeroBase)
              		{
						// For hero base buildings the Storage field holds the server index of the
						// stationed hero, while the building's IndexId becomes that hero's site
						// id.
						indexId = pMsg.Data[i].Storage;
						HeroEntity temHeroEntity = playerHeroDataContainer.Data.GetHeroInfoByID(indexId);
						if(temHeroEntity != null)
						{
							temHeroEntity.HeroSiteID = pMsg.Data[i].IndexId;
							playerHeroDataContainer.Data.ModifyHeroEntity(indexId,temHeroEntity);
							playerHeroDataContainer.NotifyChange();
						}
						else
						{
							// A missing hero is only logged, since hero info may not have arrived
							// yet for this index.
							Logger.Log("don't find the hero entity,the hero id:",indexId.ToString(), " ,the hero site id:",buildingId.ToString());
						}
               	 	}
            		else if (BuildingDataBag.GetBuildingType(buildingId) == BuildingDataBag.BuildingType.HeroAltar)
            		{

                        // An altar still being built (level -1) gives the slots of its first level.
                        var heroBuildingData = GameData.Instance.BuildingData.GetBuildingLevelData(pMsg.Data[i].BuildingId, Math.Max(0, (int)pMsg.Data[i].LevelId));
                        if (heroBuildingData != null)
                        {
                            var heroAltarBuildingData = heroBuildingData as HeroAltarBuildingLevelData;

                            if (heroAltarBuildingData == null)
                            {
                                return;
                            }
                            Logger.Log(" ChargeHeroNumber:", playerDataContainer.Data.ChargeHeroNumber.ToString());

                            playerHeroDataContainer.Data.SetMaxHeroGridNumber(heroAltarBuildingData.HeroMaxNumber);
							playerHeroDataContainer.Data.SetHeroChargedGridMaxNumber (GameData.Instance.HeroData.MaxChargeHeroNum);
                            playerHeroDataContainer.Data.SetHeroRessurrection(heroAltarBuildingData.Resurrection);
                            playerHeroDataContainer.NotifyChange();
                        }
                            
                    }
            	}
			}
        }
         
        /// <summary>
        /// Rebuilds hero entities from the full hero info list for the logged-in user; entries with
        /// unknown hero type ids are logged and skipped.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_HEROINFO(JALVEDOR.Network.IMessage pMessage)
        {
			Logger.Log("######## _MSG_RESP_HEROINFO Received!");
			MSG_RESP_HEROINFO pMsg = NetMsg.Cast<MSG_RESP_HEROINFO>(pMessage);

			if (pMsg.UserId == AuthManager.Instance.UserID)
			{
				for (int i = 0; i < pMsg.DataLen; i ++)
				{
					int heroServerDataIndex = pMsg.Data[i].HeroId;

                    bool heroExists = HeroBag.HeroExists (heroServerDataIndex);

					if (heroExists)
					{ 
						HeroEntity temHeroEntity = new HeroEntity();
                        temHeroEntity.ServerIndexId = pMsg.Data[i].IndexId;
                        temHeroEntity.Exp = (int)pMsg.Data[i].Exp;
						temHeroEntity.SkillExp = (int) pMsg.Data[i].SkillExp;						
						temHeroEntity.TalentId = pMsg.Data[i].TalentId;
                        // The server value is added to the current timestamp to make an absolute
                        // end time; for example 120 sent at time 1000 stores 1120.
                        temHeroEntity.DeathEndTime = pMsg.Data[i].DeathEndTime +Time.GetCurrentTimeStampSec();
                        temHeroEntity.HeroID = heroServerDataIndex;
						// Level is derived from experience, not sent by the server; HeroID must be
						// set first because the level cap depends on hero type.
						temHeroEntity.Lvl = GetHeroLevel(temHeroEntity.HeroID, temHeroEntity.Exp);
                        // Lock state exists only on the client, so it is read back from the
                        // existing data by server index before the entry is replaced.
                        temHeroEntity.Lock = PlayerHeroData.CheckHeroLocked(temHeroEntity.ServerIndexId);
						
						PlayerHeroData.AddHeroEntity(temHeroEntity.ServerIndexId,temHeroEntity);
					}
					else
					{
						UnityEngine.Debug.LogError( "The hero type does not exist. HeroId " 
								        + pMsg.Data[i].HeroId  );
						continue;
					}
				}
				
				// One notification after the whole list is applied, rather than once per hero.
				playerHeroDataContainer.NotifyChange ();
			}
        }
                 
        /// <summary>
        /// Turns a hire response into new hero entities and reports their server index ids to
        /// listeners.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_CREATEHERO(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## _MSG_RESP_CREATEHERO Received!");
            MSG_RESP_CREATEHERO pMsg = NetMsg.Cast<MSG_RESP_CREATEHERO>(pMessage);
			// Caps handling at five entries; anything past the fifth element of Data is not read.
			if(pMsg.DataLen > 5)
			{
				pMsg.DataLen = 5;
			}
			// Collects the server index ids of heroes actually added, so skipped unknown types are
			// not reported to listeners.
			List<int> targetList = new List<int>();
            for (int i = 0; i < pMsg.DataLen; i ++)
            {
				int heroSeverDataIndex = pMsg.Data[i].HeroId;

                bool heroExists = HeroBag.HeroExists (heroSeverDataIndex);

				if (heroExists)
				{ 
					HeroEntity temHeroEntity = new HeroEntity();
                    temHeroEntity.ServerIndexId = pMsg.Data[i].IndexId;
                    temHeroEntity.HeroID = heroSeverDataIndex;
					temHeroEntity.Exp = (int)pMsg.Data[i].Exp;
					temHeroEntity.Lvl = GetHeroLevel(temHeroEntity.HeroID, temHeroEntity.Exp);
					temHeroEntity.SkillExp = (int) pMsg.Data[i].SkillExp;
					temHeroEntity.TalentId = pMsg.Data[i].TalentId;
                    temHeroEntity.DeathEndTime = pMsg.Data[i].DeathEndTime +Time.GetCurrentTimeStampSec();
                    PlayerHeroData.AddHeroEntity(temHeroEntity.ServerIndexId,temHeroEntity);
					targetList.Add(temHeroEntity.ServerIndexId);
				}
				else
				{
					UnityEngine.Debug.LogError( "The hero type does not exist. HeroId " 
									+ pMsg.Data[i].HeroId);
					continue;
				}
            }
            
			// DataLen counts all entries, so this fires even if every entry was skipped as
			// unknown.
			if(pMsg.DataLen > 0)
			{
				
				playerHeroDataContainer.NotifyChange();

			}

			// Listeners get a hire model along with the new index list; the model defaults to Gold
			// unless a later check sets Cred.
			HeroConsts.Hero_Hire_Model newHeroHireModel = HeroConsts.Hero_Hire_Model.Gold;
			if(pMsg.Type == 1 || pMsg.typeId == 2)
			{
				newHeroHireModel = HeroConsts.Hero_Hire_Model.Gold;
			}
			if(pMsg.Type == 3 || pMsg.typeId == 4)
			{
				newHeroHireModel = HeroConsts.Hero_Hire_Model.Cred;
			}
			NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, List<int>>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CREATEHERO", newHeroHireModel, targetList);
        }
        
        private void OnMessageReceived_MSG_RESP_SETHEROBASE(JALVEDOR.Network.IMessage pMessage)
        {
		}

        /// <summary>
        /// Consumed heroes are removed first, then the upgraded hero's experience, death time, type
        /// and derived level are overwritten from the response.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_UPGRADEHERO(JALVEDOR.Network.IMessage pMessage)
        {
			Logger.Log("######## MSG_RESP_UPGRADEHERO Received!");
			MSG_RESP_UPGRADEHERO pMsg = NetMsg.Cast<MSG_RESP_UPGRADEHERO>(pMessage);

			// DelHeroLen sets how many entries of DelHeroIndexId are read, so a zero length
			// removes nothing.
			for(uint i = 0; i < pMsg.DelHeroLen; i ++)
			{
				
				PlayerHeroData.RemoveHeroEntity(pMsg.DelHeroIndexId[i]);
			}
			
			HeroEntity temHeroEntity = PlayerHeroData.GetHeroInfoByID(pMsg.Data.IndexId);
			if(temHeroEntity != null)
			{	
				HeroEntity temEntity = PlayerHeroData.GetHeroInfoByID(pMsg.Data.IndexId);
				
				temEntity.Exp = (int)pMsg.Data.Exp;
				temEntity.SkillExp = (int) pMsg.Data.SkillExp;
                // Same relative to absolute death time conversion as the hero info handler.
                temEntity.DeathEndTime = pMsg.Data.DeathEndTime + Time.GetCurrentTimeStampSec();
                temEntity.HeroID = pMsg.Data.HeroId;
				temEntity.Lvl = GetHeroLevel(temEntity.HeroID, temEntity.Exp);
			}
			
			// Listeners get the upgraded hero's index, the consumed ids and their count.
			NotificationCenter.Instance.Notify<int, int[], int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_CONSUME_HERO", (int)pMsg.Data.IndexId, pMsg.DelHeroIndexId, (int)pMsg.DelHeroLen);
			playerHeroDataContainer.NotifyChange();
        }

        private void OnMessageReceived_MSG_RESP_UPGRADEHEROSTAR(JALVEDOR.Network.IMessage pMessage)
        {
			Logger.Log("######## MSG_RESP_UPGRADEHEROSTAR Received!");
			MSG_RESP_UPGRADEHEROSTAR pMsg = NetMsg.Cast<MSG_RESP_UPGRADEHEROSTAR>(pMessage);
			
			// A star upgrade keeps the server index and only swaps the hero type id.
			HeroEntity temHeroEntity = PlayerHeroData.GetHeroInfoByID(pMsg.HeroIndexId);
			if(temHeroEntity != null)
			{
				temHeroEntity.HeroID = pMsg.HeroId;
				PlayerHeroData.ModifyHeroEntity(temHeroEntity.ServerIndexId, temHeroEntity);
			}
			playerHeroDataContainer.NotifyChange();
        }

        /// <summary>
        /// An exchanged hero starts at level 1 with no experience and is announced through the
        /// create-hero notification with the Coin model, so hire listeners also handle exchanges.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_EXCHANGEHEROCHIP(JALVEDOR.Network.IMessage pMessage)
        {
			Logger.Log("######## MSG_RESP_EXCHANGEHEROCHIP Received!");
			MSG_RESP_EXCHANGEHEROCHIP pMsg = NetMsg.Cast<MSG_RESP_EXCHANGEHEROCHIP>(pMessage);
			
			HeroEntity temHeroEntity = new HeroEntity();
            temHeroEntity.ServerIndexId = pMsg.HeroIndexId;
            temHeroEntity.HeroID = pMsg.HeroId;
			temHeroEntity.Lvl = 1;
			temHeroEntity.Exp = 0;
			temHeroEntity.TalentId = (ushort)pMsg.TalentId;
            PlayerHeroData.AddHeroEntity(temHeroEntity.ServerIndexId, temHeroEntity);
			playerHeroDataContainer.NotifyChange();
			List<int> targetList = new List<int>();
			targetList.Add(temHeroEntity.ServerIndexId);
			HeroConsts.Hero_Hire_Model newHeroHireModel = HeroConsts.Hero_Hire_Model.Coin;
			NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, List<int>>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CREATEHERO", newHeroHireModel, targetList);
        }
        
        /// <summary>
        /// Adds a signed delta and clamps at zero; for example 2 with a delta of -5 gives 0.
        /// </summary>
        private void ModifyUnlockedHeroGridNum(int value)
        {
            UnlockedHeroGridNum += value;
            if (UnlockedHeroGridNum < 0)
                UnlockedHeroGridNum = 0;
        }
        private void OnMessageReceived_MSG_RESP_ADDHEROGRID(JALVEDOR.Network.IMessage pMessage)
        {
			Logger.Log("######## MSG_RESP_ADDHEROGRID Received!");
			MSG_RESP_ADDHEROGRID pMsg = NetMsg.Cast<MSG_RESP_ADDHEROGRID>(pMessage);

			// ChargeHeroNumber feeds GetHeroGridNumber, so the total grid count changes once
			// observers are notified.
			playerDataContainer.Data.ChargeHeroNumber = pMsg.ChargeHeroNum;
			playerDataContainer.NotifyChange();

            // Passing the difference sets the count to the server value; with 2 stored and 5
            // received, the delta 3 gives 5, and a negative server value gives 0.
            ModifyUnlockedHeroGridNum(pMsg.ChargeHeroNum - UnlockedHeroGridNum);

        }

        private void OnMessageReceived_MSG_RESP_REFRESHHEROTALENT2(JALVEDOR.Network.IMessage pMessage)
        {
			Logger.Log("######## MSG_RESP_REFRESHHEROTALENT2 Received!");
			MSG_RESP_REFRESHHEROTALENT2 pMsg = NetMsg.Cast<MSG_RESP_REFRESHHEROTALENT2>(pMessage);
			if(pMsg.Type == 1)  // 1:need to confirm the new talent; 0:don't need to confirm the new talent
			{
				// In this branch the new talent is written locally before the confirm
				// notification; in the other branch local talent is left as is and only the result
				// is broadcast.
				HeroEntity TepHero = PlayerHeroData.GetHeroInfoByID(pMsg.HeroIndexId);
				TepHero.TalentId = pMsg.TalentId;
				PlayerHeroData.ModifyHeroEntity(pMsg.HeroIndexId,TepHero);
				playerHeroDataContainer.NotifyChange();
				NotificationCenter.Instance.Notify<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CONFIRM_REROLL_TALENT", pMsg.Type, pMsg.HeroIndexId, pMsg.TalentId);
			}
			else
			{
				NotificationCenter.Instance.Notify<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_REROLL_TALENT", pMsg.Type, pMsg.HeroIndexId, pMsg.TalentId);
			}

        }

        /// <summary>
        /// A hero taken from the server is added fresh at level 1 with zero experience, if its type
        /// is known.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_TAKEHERO(JALVEDOR.Network.IMessage pMessage)
        {
			Logger.Log("######## MSG_RESP_TAKEHERO Received!");
			MSG_RESP_TAKEHERO pMsg = NetMsg.Cast<MSG_RESP_TAKEHERO>(pMessage);
			
			int heroServerDataIndex = pMsg.HeroId;

            bool heroExists = HeroBag.HeroExists (heroServerDataIndex);

			if (heroExists)
			{ 	
				HeroEntity temHeroEntity = new HeroEntity();
                temHeroEntity.ServerIndexId = pMsg.HeroIndexId;
                temHeroEntity.HeroID = heroServerDataIndex;
				temHeroEntity.TalentId = (ushort)pMsg.TalentId;
				temHeroEntity.Lvl = 1;
				temHeroEntity.Exp = 0;
                PlayerHeroData.AddHeroEntity(temHeroEntity.ServerIndexId, temHeroEntity);
                playerHeroDataContainer.NotifyChange();
			}
			else
			{
				UnityEngine.Debug.LogError( "The hero type does not exist. HeroId " 
								+ heroServerDataIndex);
			}
        }

        private void OnMessageReceived_MSG_RESP_RELIVEHERO(JALVEDOR.Network.IMessage pMessage)
        {
			Logger.Log("######## MSG_RESP_RELIVEHERO Received!");
			MSG_RESP_RELIVEHERO pMsg = NetMsg.Cast<MSG_RESP_RELIVEHERO>(pMessage);
			HeroEntity temHeroEntity = PlayerHeroData.GetHeroInfoByID(pMsg.HeroIndexId);
			// Clearing the death end time ends the hero's death timer on the client.
			temHeroEntity.DeathEndTime = 0;
			PlayerHeroData.ModifyHeroEntity(pMsg.HeroIndexId,temHeroEntity);
			playerHeroDataContainer.NotifyChange();
        }

        private void OnMessageReceived_MSG_RESP_FINISHBATTLE(JALVEDOR.Network.IMessage pMessage)
        {
			MSG_RESP_FINISHBATTLE pMsg = NetMsg.Cast<MSG_RESP_FINISHBATTLE>(pMessage);
		    Logger.Log("######## OnMessageReceived_MSG_RESP_FINISHBATTLE Received!pMsg.HeroExp " + pMsg.HeroExp + "LAYHEROLEN:" + pMsg.LayHeroLen);
		    // Nothing changes unless the battle gave experience and heroes were deployed; deployed
		    // heroes with a zero experience entry are skipped.
		    if (pMsg.HeroExp > 0 && pMsg.LayHeroLen > 0)
            {
                for (int i = 0; i < pMsg.LayHeroLen; i++)
                {
                    if (pMsg.LayHeroExp[i] > 0)
                    {
                        HeroEntity tHero = PlayerHeroData.GetHeroInfoByID(pMsg.LayHeroIndexId[i]);
                        if (tHero != null)
                        {
                            // The battle value replaces the stored experience rather than adding
                            // to it, and the level is then derived again from the total.
                            tHero.Exp = (int)pMsg.LayHeroExp[i];
                            tHero.Lvl = GetHeroLevel(tHero.HeroID, tHero.Exp);
                            PlayerHeroData.ModifyHeroEntity(tHero.ServerIndexId, tHero);
                        }
                    }
                }
                playerHeroDataContainer.NotifyChange();
            }
        }

        private void OnMessageReceived_MSG_RESP_BUILDINGBINDHERO(JALVEDOR.Network.IMessage pMessage)
        {
			Logger.Log("######## MSG_RESP_BUILDINGBINDHERO Received!");
			MSG_RESP_BUILDINGBINDHERO pMsg = NetMsg.Cast<MSG_RESP_BUILDINGBINDHERO>(pMessage);

			// Bindings for other users are ignored; for the logged-in user each building's old
			// heroes are unbound before its new ones are bound.
			if (pMsg.UserId == AuthManager.Instance.UserID)
			{
				for (uint j=0;j<pMsg.DataLen;j++)
				{	
					MSG_BUILDINGBINDHERO tInfo = pMsg.Data[j];
					//clear prev bind
					MSG_BUILDINGBINDHERO tTempBindHeroInfo = pBuildingBindHeroesData.GetBuildingBindHeroInfoByID(tInfo.BuildingIndexId);
					// Every hero in the old binding has HeroTowerID reset to 0, so a hero dropped
					// from the building no longer points at it.
					for (int ii=0;ii < tTempBindHeroInfo.HeroLen;ii++)
					{	
						HeroEntity tTemHeroEntity = PlayerHeroData.GetHeroInfoByID(tTempBindHeroInfo.HeroIndexId[ii]);
						if (tTemHeroEntity != null)
						{
							tTemHeroEntity.HeroTowerID = 0;
							PlayerHeroData.ModifyHeroEntity(tTemHeroEntity.ServerIndexId,tTemHeroEntity);
						}
					}
					//add current bind
					pBuildingBindHeroesData.AddBuildingBindHero(tInfo.BuildingIndexId, tInfo);
					for (uint i=0;i < tInfo.HeroLen;i++)
					{	
						HeroEntity tHeroEntity = PlayerHeroData.GetHeroInfoByID(tInfo.HeroIndexId[i]);
						tHeroEntity.HeroTowerID = tInfo.BuildingIndexId;
						PlayerHeroData.ModifyHeroEntity(tInfo.HeroIndexId[i],tHeroEntity);
					}
				}
				//update
				playerHeroDataContainer.NotifyChange();
				buildingBindHeroesDataContainer.NotifyChange();
			}
        }

        /// <summary>
        /// Gold hires num heroes through type 0, Cred always hires one through type 1 whatever num
        /// is, Coin exchanges chips for nExchangeHeroId, and any other model sends nothing.
        /// </summary>
        public void RequestCreateHero(HeroConsts.Hero_Hire_Model iModel,int num,int nExchangeHeroId)
        {
			Logger.Log(" ### RequestCreateHero:Model:" + iModel);

            switch(iModel)
            {
                case HeroConsts.Hero_Hire_Model.Gold:
				CreateHeroByCredit(num);
                break;

                case HeroConsts.Hero_Hire_Model.Cred:
				CreateHeroByHonor(1);
                break;

				case HeroConsts.Hero_Hire_Model.Coin:
				ExchangeHeroChip(nExchangeHeroId);
					break;
                
                default:
                break;
             }
        }
        
		public void CreateHeroByCredit(int num)
		{
			RequestCreateHero(0, num);
		}
		
		public void CreateHeroByHonor(int num)
		{
			RequestCreateHero(1, num);
		}
        
		public void ExchangeHeroChip(int heroId)
		{
			RequestExchangeHeroChip(heroId);
		}
        
        public void RequestHeroInfo()
        {
            MSG_REQUEST_HEROINFO tMsgHeroInfo = MsgFactory.Create<MSG_REQUEST_HEROINFO>();
			CCMafiaServerConnection.Instance.SendMessage(tMsgHeroInfo);
        }
        
        /// <summary>
        /// Type 0 and 1 match the Gold and Cred paths in the dispatcher above.
        /// </summary>
        public void RequestCreateHero(int type, int num)
        {
            MSG_REQUEST_CREATEHERO tMsgCreateHero = MsgFactory.Create<MSG_REQUEST_CREATEHERO>();
            tMsgCreateHero.Type = type;
            // Num is narrowed to a byte, so values above 255 wrap; for example 256 is sent as 0.
            tMsgCreateHero.Num = (byte) num;
			CCMafiaServerConnection.Instance.SendMessage(tMsgCreateHero);
        }

        public void RequestExchangeHeroChip(int heroId)
        {
            MSG_REQUEST_EXCHANGEHEROCHIP tMsgCreateHero = MsgFactory.Create<MSG_REQUEST_EXCHANGEHEROCHIP>();
            tMsgCreateHero.HeroId = heroId;
			CCMafiaServerConnection.Instance.SendMessage(tMsgCreateHero);
        }
        
        public void RequestSetHeroBase(int buildId,int heroId)
        {
            MSG_REQUEST_SETHEROBASE tMsgSetHeroBase = MsgFactory.Create<MSG_REQUEST_SETHEROBASE>();
			tMsgSetHeroBase.BuildingIndexId =  buildId;
			tMsgSetHeroBase.HeroIndexId =  heroId;
            CCMafiaServerConnection.Instance.SendMessage(tMsgSetHeroBase);
        }
		
		public void RequestSetHeroBaseCancel (int buildId)
		{
			// A hero index of -1 is what asks the server to clear the building's hero.
			RequestSetHeroBase (buildId, -1);
		}

        /// <summary>
        /// Consumed hero ids travel in a fixed five-slot array, so delHeroId must hold at least
        /// five entries, and delNum tells the server how many are in use.
        /// </summary>
        public void RequestUpgradeHero(int heroId,int[] delHeroId,int delNum)
        {
            MSG_REQUEST_UPGRADEHERO tMsgUpHero = MsgFactory.Create<MSG_REQUEST_UPGRADEHERO>();
			for (int j = 0; j < 5; j++)
			{
				tMsgUpHero.DelHeroIndexId[j] = delHeroId[j];
			}

			tMsgUpHero.HeroIndexId = heroId;
			tMsgUpHero.DelHeroLen = (uint)delNum;
            CCMafiaServerConnection.Instance.SendMessage(tMsgUpHero);
        }

        public void RequestUpgradeHeroStar(int heroId)
        {
            MSG_REQUEST_UPGRADEHEROSTAR tMsgUpHeroStar = MsgFactory.Create<MSG_REQUEST_UPGRADEHEROSTAR>();
			tMsgUpHeroStar.HeroIndexId = heroId;
			// A star upgrade consumes no heroes, so all five slots and the length are zeroed.
			for (int j = 0; j < 5; j++)
            {
                tMsgUpHeroStar.DelHeroIndexId[j] = 0;
            }
			tMsgUpHeroStar.DelHeroLen = 0;
            CCMafiaServerConnection.Instance.SendMessage(tMsgUpHeroStar);
        }

        public void RequestAddHeroGrid()
        {
			// No request is sent once the charged grid count has reached the table's maximum.
			if (playerDataContainer.Data.ChargeHeroNumber >= HeroBag.MaxChargeHeroNum) {
				return;
			}
            MSG_REQUEST_ADDHEROGRID tMsgAddHGrid = MsgFactory.Create<MSG_REQUEST_ADDHEROGRID>();
			CCMafiaServerConnection.Instance.SendMessage(tMsgAddHGrid);
        }

		/// <summary>
		/// True when total capacity, altar slots plus charged grids, is at least pNumber; for
		/// example capacity 12 and pNumber 13 gives false.
		/// </summary>
		private bool CheckHeroGridNumber(int pNumber)
		{
			if(GetHeroGridNumber() < pNumber)
			{
				return false;
			}
			return true;
		}
        public void RequestLockHero(int heroID,bool bIsLock)
        {
            // Only local data changes here; the lock flag is read back in the hero info handler so
            // it survives a reload of the list.
            playerHeroDataContainer.Data.SetHeroLockedInformation(heroID, bIsLock);
            playerHeroDataContainer.NotifyChange();
        }

        public void RequestRefreshHeroTalent(int heroID,int nType)
        {
			Logger.Log("hero will request refresh hero talent:"+heroID+"type:"+nType);
            MSG_REQUEST_REFRESHHEROTALENT2 tMsgRefreshTalent = MsgFactory.Create<MSG_REQUEST_REFRESHHEROTALENT2>();
            tMsgRefreshTalent.HeroIndexId = heroID;
			tMsgRefreshTalent.Type = nType;
            CCMafiaServerConnection.Instance.SendMessage(tMsgRefreshTalent);
        }
        
		/// <summary>
		/// The death timer is cleared only when the RELIVEHERO response arrives.
		/// </summary>
		public void RequestReviveHero(int heroID)
		{
			MSG_REQUEST_RELIVEHERO tMsgRevive = MsgFactory.Create<MSG_REQUEST_RELIVEHERO>();
			tMsgRevive.HeroIndexId = heroID;
            CCMafiaServerConnection.Instance.SendMessage(tMsgRevive);
		}

        /// <summary>
        /// The building index is narrowed to ushort and each hero index to byte, so bindHeroId must
        /// hold at least bindNum entries whose values fit in a byte.
        /// </summary>
        public void RequestBuildingBindHero(int buildingIndexId, int[] bindHeroId, int bindNum)
        {        	
            Logger.Log("RequestBuildingBindHero-----BuildingIndexID" + buildingIndexId+ " bind number:" + bindNum);
        	MSG_REQUEST_BUILDINGBINDHERO tMsgBind = MsgFactory.Create<MSG_REQUEST_BUILDINGBINDHERO>();
        	tMsgBind.Data.BuildingIndexId = (ushort)buildingIndexId;
            tMsgBind.Data.HeroLen = (byte)bindNum;
        	for (int i = 0; i < bindNum; i ++)
        	{
        		tMsgBind.Data.HeroIndexId[i] = (byte)bindHeroId[i];
                Logger.Log("heroid:"+ tMsgBind.Data.HeroIndexId[i]);
        	}
            CCMafiaServerConnection.Instance.SendMessage(tMsgBind);
        }

        /// <summary>
        /// Logs only for hero base entities; other building entities pass through with no effect.
        /// </summary>
        private void BuildingCreatedEventHandler(object pSender, BuildingManagerEventArgs pEventArgs)
        {
            PlayerHeroBaseBuildingEntity baseHero = pEventArgs.Entity as PlayerHeroBaseBuildingEntity;
            if (baseHero != null && BuildingDataBag.GetBuildingType(baseHero.IndexId) == BuildingDataBag.BuildingType.HeroBase)
            {
           		Logger.Log("----> BaseBuildingData added with ID " + baseHero.IndexId + "buildingID:" + baseHero.IndexId.ToString() + " herostorage:" + baseHero.BuildingHeroStorage.ToString());
            }
        }
        
        /// <summary>
		/// Gets the hero number of grid data total.
		/// </summary>
		/// <returns>The hero number grid data total.</returns>
        public int GetHeroGridNumber()
        {
			// Total hero capacity; for example an altar allowing 10 heroes plus 3 charged grids
			// gives 13.
			return PlayerHeroData.GetMaxHeroGridNumber () + playerDataContainer.Data.ChargeHeroNumber;
        }
        
        /// <summary>
		/// Gets the hero ID by heroIndex.
		/// </summary>
		/// <returns>The hero ID by heroIndex.</returns>
		/// <param name="pHeroIndex">P hero index.</param>
        public int GetHeroIDByIndex(int pHeroIndex)
		{
		    	// Returns -1 when no owned hero has that server index, otherwise its hero type id.
		    	int heroId = -1;
				HeroEntity heroEntity = PlayerHeroData.GetHeroInfoByID (pHeroIndex);
				if (heroEntity == null) {
		    		return heroId;
		    	}		
				heroId = heroEntity.HeroID;
		    	return heroId;
        }

        /// <summary>
        /// Gets the level of the hero by its ID and experience.
        /// </summary>
        /// <returns>
        /// The hero level, 0 if the hero ID isn't valid.
        /// </returns>
        /// <param name='pHeroID'>Hero ID to check.</param>
        /// <param name='pExperience'>Experience gained by the hero ID.</param>
        public int GetHeroLevel(int pHeroID, int pExperience)
        {
			// Unknown hero types give level 0, which lets callers tell them apart from real
			// heroes.
			var heroDataEntry = GameData.Instance.HeroData.GetHeroData (pHeroID);
			if(heroDataEntry!=null){
			int heroLevel = 1;
			int levelDataLength = GameData.Instance.HeroLevelsData.GetHeroLevelsCount ();
			// Counts each level table entry from index 1 whose Exp threshold is met; with
			// thresholds 100, 300 and 600 and experience 350, the level is 1 + 2 = 3, then capped
			// at the hero's MaxLvl.
			for (int i = 1; i < levelDataLength; i++) {
				if (pExperience >= GameData.Instance.HeroLevelsData.GetHeroLevelsData (i).Exp) {
					heroLevel += 1;
				}
			}
			return UnityEngine.Mathf.Min(heroDataEntry.MaxLvl, heroLevel);
			}
			return 0;
		}
        
        /// <summary>
        /// Gets the skill identifier by mark and level.
        /// </summary>
        /// <returns>
        /// The skill identifier by mark and level, -1 if the parameters don't
        /// match any Hero or skill Id.
        /// </returns>
        /// <param name='nMark'>Skill mark.</param>
        /// <param name='nLevel'>Skill level.</param>
        public int GetSkillIDByMarkAndLevel(int nMark,int nLevel)
        {
            return GameData.Instance.HeroSkillData.GetSkillIDByMarkAndLevel(nMark, nLevel);
        }

        /// <summary>
        /// Looks up the hero stationed at a hero base building, through the shared hero list.
        /// </summary>
        public HeroEntity getHeroEntityByHeroBaseId(int nBuildingId)
        {
            return playerHeroDataContainer.Data.GetHeroInfoByHeroBaseId(nBuildingId);
        }

		/// <summary>
		/// Empties the hero list and building bindings and resets the unlocked grid count, so a
		/// following hero info response starts from nothing.
		/// </summary>
		public void Clear() {
			playerHeroDataContainer.Data.Clear (); 
			playerDataContainer.NotifyChange ();
			pBuildingBindHeroesData.Clear();
			buildingBindHeroesDataContainer.NotifyChange ();
		    UnlockedHeroGridNum = 0;

		}

    }
}
