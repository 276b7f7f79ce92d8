/*
 * Keeps the client-side player base in step with the game server. UI notifications become request
 * messages for create, upgrade, move, cancel, speed-up, delete and tower swap. Server responses,
 * registered for the game state, then create, change or remove building entities on the grid. A
 * ghost entity stands for a building being placed until the server's create response turns it into
 * a registered building that reuses the ghost's scene object. After each change, three shared
 * containers are rebuilt from the buildings table: store quotas, the highest level per type, and
 * busy workers with the next building to finish.
 */
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;
using static JALVEDOR.CCMafia.SharedData.BuildingManagerData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Positions sent to or received from the server are the top-left tile plus the type's
	/// Lattice2, and a Level of -1 marks a building whose first construction has not finished.
	/// </summary>
	public class PlayerBaseBuildingManager : EditableBuildingManager
	{
		/// <summary>
		/// Building currently being placed, or null when there is none. It is set only inside the
		/// asset callback and cleared either by CancelGhostBuilding or when the create response
		/// adopts it as a real building.
		/// </summary>
		private BuildingGhostEntity ghostBuilding;

		// Available buildings
		private Dictionary<int, ShopBuildingInfo> availableStoreBuildings;
		/// <summary>
		/// Wraps the same dictionary instance as availableStoreBuildings, so refreshes clear and
		/// refill that dictionary in place and then call NotifyChange for observers.
		/// </summary>
		private DataContainer< Dictionary<int, ShopBuildingInfo> > availableStoreBuildingsDataContainer;

		// Buildings level table
		private Dictionary<int, int> buildingsLevelTable;
		/// <summary>
		/// Wraps buildingsLevelTable in the same way: the dictionary is rebuilt in place and
		/// observers are told through NotifyChange.
		/// </summary>
		private DataContainer< Dictionary<int, int> > buildingsLevelTableContainer;

		// Resource manager
		private PlayerBaseResourceManager resourceManager;

		// Army camp manager
		private PlayerBaseArmyCampManager armyCampManager;

		// Hero base manager
		private PlayerBaseHeroBaseManager heroBaseManager;

		// Player data and next to be completed
		private DataContainer<PlayerData> playerDataContainer;
		/// <summary>
		/// An indexId of -1 in this container means no building is currently under construction.
		/// </summary>
		private DataContainer<BuildingUpgradeInfo> nextBuildingToBeCompletedContainer;

		// Notifications
		public event EventHandler< BuildingManagerEventArgs > BuildingUpgradedEvent;

		/// <summary>
		/// Order matters: server handlers and notification listeners are hooked up before the
		/// sub-managers are built. The shared containers must exist before any response handler
		/// runs the Update methods that write to them.
		/// </summary>
		public PlayerBaseBuildingManager( Grid pGrid, GameObject pParent = null ) : base( pGrid, pParent )
		{
			ghostBuilding = null;

			// Server callback setups
			CCMafiaServerConnection connection = CCMafiaServerConnection.Instance;
			// Each handler is bound to CCMafiaServerConnection.StateGame, so responses are routed
			// here only in that connection state.
			connection.RegisterOnMessageReceivedDelegate< MSG_RESP_BUILDINFO >( OnMessageReceived_MSG_RESP_BUILDINFO, CCMafiaServerConnection.StateGame );
			connection.RegisterOnMessageReceivedDelegate< MSG_RESP_MOVEBUILD >( OnMessageReceived_MSG_RESP_MOVEBUILD, CCMafiaServerConnection.StateGame );
			connection.RegisterOnMessageReceivedDelegate< MSG_RESP_CREATEBUILD >( OnMessageReceived_MSG_RESP_CREATEBUILD, CCMafiaServerConnection.StateGame );
			connection.RegisterOnMessageReceivedDelegate< MSG_RESP_BUILDCOMPLETE >( OnMessageReceived_MSG_RESP_BUILDCOMPLETE, CCMafiaServerConnection.StateGame );
			connection.RegisterOnMessageReceivedDelegate< MSG_RESP_CANCELBUILD >( OnMessageReceived_MSG_RESP_CANCELBUILD, CCMafiaServerConnection.StateGame );
			connection.RegisterOnMessageReceivedDelegate< MSG_RESP_DELETEBUILDING >( OnMessageReceived_MSG_RESP_DELETEBUILDING, CCMafiaServerConnection.StateGame );
			connection.RegisterOnMessageReceivedDelegate< MSG_RESP_DELBUILDCOMPLETE >( OnMessageReceived_MSG_RESP_DELBUILDCOMPLETE, CCMafiaServerConnection.StateGame );
			connection.RegisterOnMessageReceivedDelegate< MSG_RESP_CHANGEBUILDING >( OnMessageReceived_MSG_RESP_CHANGEBUILDING, CCMafiaServerConnection.StateGame );
			
			// DataContainers Setup
			availableStoreBuildings = new Dictionary< int, ShopBuildingInfo >( 100 );
			// The dictionary capacity of 100 is only an initial size; the table grows as needed.
			availableStoreBuildingsDataContainer = DataCenter.Instance.CreateData( "JALVEDOR.CCMafia.SharedData.BuildingManagerData.AVAILABLE_STORE_BUILDINGS", availableStoreBuildings );

			buildingsLevelTable = new Dictionary< int, int >( 100 );
			buildingsLevelTableContainer = DataCenter.Instance.CreateData( "JALVEDOR.CCMafia.SharedData.BuildingManagerData.BUILDINGS_LEVEL_TABLE", buildingsLevelTable );
			
			// Notification subscriptions
			NotificationCenter.Instance.AddListener<JALVEDOR.NC.Manager.BuildingManagerNotification.TransactionInfo>( "JALVEDOR.NC.Manager.Building.DO_UPGRADE_BUILDING", UpgradeBuilding );
			NotificationCenter.Instance.AddListener<int>( "JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING", InstantiateGhostBuilding );
			NotificationCenter.Instance.AddListener<int, Point2D>( "JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING_WITH_POSITION", InstantiateGhostBuildingWithPosition );
			NotificationCenter.Instance.AddListener( "JALVEDOR.NC.Manager.Building.DO_CANCEL_GHOST_BUILDING", CancelGhostBuilding );
			NotificationCenter.Instance.AddListener<bool>( "JALVEDOR.NC.Manager.Building.DO_CONFIRM_GHOST_BUILDING", ConfirmGhostBuilding );
			NotificationCenter.Instance.AddListener<int>( "JALVEDOR.NC.Manager.Building.DO_CANCEL_BUILDING", CancelBuilding );
			NotificationCenter.Instance.AddListener<int>( "JALVEDOR.NC.Manager.Building.DO_SPEED_BUILDING", SpeedBuilding );
			NotificationCenter.Instance.AddListener<JALVEDOR.NC.Manager.BuildingManagerNotification.TransactionInfo>( "JALVEDOR.NC.Manager.Building.DO_SELL_BUILDING", DeleteBuilding );
			NotificationCenter.Instance.AddListener<JALVEDOR.NC.Manager.BuildingManagerNotification.TransactionInfo>( "JALVEDOR.NC.Manager.Building.DO_DELETE_BUILDING", DeleteBuilding );
			NotificationCenter.Instance.AddListener<JALVEDOR.NC.Manager.BuildingManagerNotification.TowerSwapInfo>( "JALVEDOR.NC.Manager.Building.DO_TOWER_SWAP", TowerSwap ); 
			NotificationCenter.Instance.AddListener( "JALVEDOR.NC.Manager.Building.DO_DESELECT", DeselectBuilding );

			// Post setup of player workers
			DataContainer<PlayerData> playerData = DataCenter.Instance.GetData<PlayerData>( "JALVEDOR.SharedData.PlayerData" );
			// The worker container is created here when player data is already initialized, otherwise on first use.
			// UpdateWorkersAvailable writes through it.
			if( playerData.IsInitialized )
			{
				playerDataContainer = DataCenter.Instance.CreateData( "JALVEDOR.SharedData.PLAYER_WORKERS_ID", playerData.Data );
			}

			// Next building to be completed
			BuildingUpgradeInfo nextBuildingToBeCompleted = new BuildingUpgradeInfo();
			// Starts with the -1 sentinel so that observers see "nothing under construction" until
			// UpdateWorkersAvailable finds a building with remaining time.
			nextBuildingToBeCompleted.indexId = -1;
			nextBuildingToBeCompletedContainer = DataCenter.Instance.CreateData( "JALVEDOR.CCMafia.SharedData.BuildingManagerData.NEXT_BUILDING_TO_BE_COMPLETED", nextBuildingToBeCompleted );

			// Setup resource manager
			resourceManager = new PlayerBaseResourceManager( this );
			// Only the resource manager is started here; the army camp and hero base managers are
			// just constructed with this manager as their owner.
			resourceManager.Start();

			// Setup army camp manager
			armyCampManager = new PlayerBaseArmyCampManager( this );

			// Setup herobase manager
			heroBaseManager = new PlayerBaseHeroBaseManager( this );

			// The joint notification fires PLAYER_BASE_FULLY_LOADED once the army camps report
			// that they are loaded.
			SetupPlayerBaseLoadedNotification();
		}
		
		public override void Dispose()
		{
			heroBaseManager.Dispose();
			armyCampManager.Dispose();
		}

		private void SetupPlayerBaseLoadedNotification()
		{
			// The joint notification is held only by the lambda wiring below; its Callback turns
			// the army-camp signal into the base-wide loaded signal.
			JointNotification playerBaseLoaded = new JointNotification();
			playerBaseLoaded.ListenTo( new string[] { "JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED" } );
            playerBaseLoaded.Callback += () => {
				NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.Building.PLAYER_BASE_FULLY_LOADED" );
            };
		}

		/// <summary>
		/// Raises BuildingUpgradedEvent; it is called from the build-complete handler after the
		/// level table has been refreshed.
		/// </summary>
		protected void OnBuildingUpgraded( BuildingEntity pEntity )
		{
			BuildingManagerEventArgs args = new BuildingManagerEventArgs( pEntity );
			// Copying the delegate to a local before the null check means an unsubscribe between
			// the check and the call cannot make the call fail.
			EventHandler<BuildingManagerEventArgs> handler = this.BuildingUpgradedEvent;
			if( handler != null )
			{
				handler( this, args );
			}
		}
		
		/// <summary>
		/// The base call runs first, then the new position is sent to the server. Example:
		/// TopLeftCoords (10,12) with Lattice2 1 is sent as PosX 11, PosY 12+1=13.
		/// </summary>
		public override void BuildingMoved( ISelectableBuildingEntity pBuilding )
		{
			base.BuildingMoved( pBuilding );
			
			BuildingEntity building = pBuilding as BuildingEntity;
			
			MSG_REQUEST_MOVEBUILD msg = new MSG_REQUEST_MOVEBUILD();
			msg.IndexId = building.IndexId;
			// The sum is cast to ushort, so the server receives only the low 16 bits of each
			// coordinate.
			msg.PosX = ( ushort )( building.TopLeftCoords.x + building.EntityData.Lattice2 );
			msg.PosY = ( ushort )( building.TopLeftCoords.y + building.EntityData.Lattice2 );
			
			CCMafiaServerConnection.Instance.SendMessage( msg );
		}
				
		/// <summary>
		/// The entity is registered at once, so table refreshes that run right after see it even
		/// before its asset loads. The scene object, the upgrade-info notification, BUILDING_INIT
		/// and OnBuildingCreated all wait for the asset callback.
		/// </summary>
		private PlayerBuildingEntity InstantiateBuilding( int a_buildingId, int a_level, int a_indexId, int a_needTime, int a_storage, ushort a_posX, ushort a_posY )
		{
			PlayerBuildingEntity gridEntity = CreateBuildingEntity( a_buildingId, a_level, a_indexId, a_needTime, a_storage, a_posX, a_posY );

			// Catalogue the building
			RegisterBuildingEntity( gridEntity );

			// Instantiate
			BuildingAssetManager.Instance.GetBuilding( a_buildingId, a_level, GameAssetContext.Base, ( GameObject result ) => {
				gridEntity.SetSceneObject( result );
				gridEntity.SceneObject.transform.parent = ParentObject.transform;
				
				// Notify of upgrade info
				NotifyBuildingUpgradeInfo( gridEntity );
				
				// Instantiate the building
				NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.Building.BUILDING_INIT", ExtractBuidilingNotificationInfo( gridEntity ) );
            	
				// Runs last in the callback, after the scene object is parented and the init
				// notifications have gone out.
				OnBuildingCreated( gridEntity );
			});

			return gridEntity;
		}
		
		/// <summary>
		/// Converts server coordinates back to a top-left tile by subtracting Lattice2, the reverse
		/// of BuildingMoved. Example: PosX 11 with Lattice2 1 gives x 10. a_sceneObject lets the
		/// create response hand over the ghost's existing object.
		/// </summary>
		private PlayerBuildingEntity CreateBuildingEntity( int a_buildingTypeId, int a_level, int a_indexId, int a_needTime, int a_storage, ushort a_posX, ushort a_posY, GameObject a_sceneObject = null )
		{
			PlayerBuildingEntity buildingEntity = null;
		
			BaseBuildingData buildingData = GameData.Instance.BuildingData.GetBaseBuildingDataById( a_buildingTypeId );
			// Vault types get a vault entity and mine types a factory entity that also receives
			// a_storage. Barrack gets an army camp entity and HeroBase a hero base entity with
			// a_storage; any other type gets a plain PlayerBuildingEntity.
			switch( BuildingDataBag.GetBuildingType( a_buildingTypeId ) )
			{
				case BuildingDataBag.BuildingType.GoldVault:
				case BuildingDataBag.BuildingType.ManaVault:
					buildingEntity = new PlayerResourceVaultBuildingEntity( a_indexId, this, buildingData, a_level, a_needTime, 
							new Point2D( a_posX - buildingData.Lattice2, a_posY - buildingData.Lattice2 ), a_sceneObject );
				break;
				case BuildingDataBag.BuildingType.GoldMine:
				case BuildingDataBag.BuildingType.ManaMine:
					buildingEntity = new PlayerResourceFactoryBuildingEntity( a_indexId, this, buildingData, a_level, a_needTime,
							new Point2D( a_posX - buildingData.Lattice2, a_posY - buildingData.Lattice2 ), a_sceneObject, a_storage );
				break;
				case BuildingDataBag.BuildingType.Barrack:
					buildingEntity = new PlayerArmyCampBuildingEntity( a_indexId, this, buildingData, a_level, a_needTime,
							new Point2D( a_posX - buildingData.Lattice2, a_posY - buildingData.Lattice2 ), a_sceneObject );
				break;
				case BuildingDataBag.BuildingType.HeroBase:
					buildingEntity = new PlayerHeroBaseBuildingEntity( a_indexId, this, buildingData, a_level, a_needTime,
							new Point2D( a_posX - buildingData.Lattice2, a_posY - buildingData.Lattice2 ), a_sceneObject, a_storage );
				break;
				default:
					buildingEntity = new PlayerBuildingEntity( a_indexId, this, buildingData, a_level, a_needTime,
							new Point2D( a_posX - buildingData.Lattice2, a_posY - buildingData.Lattice2 ), a_sceneObject );
				break;
			}
			
			return buildingEntity;
		}
		
		/// <summary>
		/// Only a building with time left produces a notification. Level -1 means it is still being
		/// created, so REQUEST_CREATE_BUILDING is sent; any other level sends
		/// REQUEST_UPGRADE_BUILDING.
		/// </summary>
		public void NotifyBuildingUpgradeInfo( PlayerBuildingEntity pEntity )
		{
			if( pEntity.RemainingUpgradeTime > 0 )
			{
				NotificationCenter.Instance.Notify( pEntity.Level == -1 ? "JALVEDOR.NC.Manager.Building.REQUEST_CREATE_BUILDING" : "JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING", 
					ExtractBuidilingNotificationInfo( pEntity ) );
			}
		}

		/// <summary>
		/// An unknown building id does nothing.
		/// </summary>
		public void InstantiateGhostBuilding( int pBuildingId )
		{
			BaseBuildingData baseData = GameData.Instance.BuildingData.GetBaseBuildingDataById( pBuildingId );
			if( baseData == null )
			{
				return;
			}

			// This point is used when there is no ground plane to hit with the camera's centre
			// ray.
			Point2D initPoint = new Point2D( 20, 20 );
			// First try to place it at the center of the screen
			if( groundPlane != null )
			{
				Vector3 hitPoint = groundPlane.GetCameraCenterHitPoint();
				initPoint = GridUtil.WorldPointToTileCoord( hitPoint, Grid, false, Vector3.zero );
			}

			// Adjust the initpoint from the middle of the building to the top left
			initPoint = new Point2D( initPoint.x - baseData.Lattice2, initPoint.y - baseData.Lattice2 );

			// The footprint is Lattice1 plus a Lattice2 margin on each side. Example: Lattice1 3
			// with Lattice2 1 searches for a free 5 by 5 area near the chosen point.
			int gridTileCount = baseData.Lattice1 + baseData.Lattice2 * 2;
			initPoint = GridUtil.GetPlaceablePoint( Grid, initPoint, new Point2D( gridTileCount, gridTileCount ), 2 );
			// Create the ghost image

			InstantiateGhostBuildingWithPosition( pBuildingId, initPoint );
		}

		/// <summary>
		/// Any existing ghost is cancelled first so at most one ghost is kept. The new ghost is
		/// built from the level-0 asset, and it is only created once the asset callback runs.
		/// </summary>
		public void InstantiateGhostBuildingWithPosition( int pBuildingId, Point2D pInitPoint )
		{
			if( ghostBuilding != null )
			{
				// Destroy the previous ghost building
				CancelGhostBuilding();
			}
			
			BaseBuildingData data = GameData.Instance.BuildingData.GetBaseBuildingDataById( pBuildingId );
			if( data == null )
			{
				return;
			}

			// The callback runs when the asset is ready, so another placement may have produced a
			// ghost meanwhile; the check inside handles that.
			BuildingAssetManager.Instance.GetBuilding( pBuildingId, 0, GameAssetContext.Base, ( GameObject result ) => {
				GameObject gob = result;
				if( ghostBuilding != null )
				{
					// Destroy a ghost whose asset arrived in the meantime
					CancelGhostBuilding();
				}
				// The ghost has index id -1 and level 0 because the server has not assigned it an
				// instance yet.
				ghostBuilding = new BuildingGhostEntity( -1, this, data, 0, pInitPoint, gob );

				DeselectBuilding();
				buildingSelectManager.SelectGhostBuilding( ghostBuilding );
				// Input is turned off on all placed buildings while the ghost is active.
				// CancelGhostBuilding or the create response turn it back on.
				SetBuildingsInputEnabled( false );

				JALVEDOR.NC.Manager.BuildingManagerNotification.GhostBuildingInfo info = new JALVEDOR.NC.Manager.BuildingManagerNotification.GhostBuildingInfo();
				info.transform = gob.transform;
				// Tells listeners whether the start position is free, using the same check value
				// of 2 that GetPlaceablePoint received.
				info.isValidPosition = this.Grid.CanPlaceGridEntity( ghostBuilding, 2 );
				NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.Building.GHOST_BUILDING_INSTANTIATED", info );
			});
		}

		/// <summary>
		/// An upgrade reuses the create message with the existing index id. The server's reply then
		/// reaches OnMessageReceived_MSG_RESP_CREATEBUILD, which finds the registered building and
		/// takes the upgrade branch.
		/// </summary>
		private void UpgradeBuilding( JALVEDOR.NC.Manager.BuildingManagerNotification.TransactionInfo p_info )
		{
			MSG_REQUEST_CREATEBUILD msg = new MSG_REQUEST_CREATEBUILD();
			BuildingEntity building = buildingsTable[ p_info.buildingId ];
			if( building == null )
			{
				return;
			}

			BuildingSoundFXPlayer audioPlayer = building.SceneObject.GetComponent<BuildingSoundFXPlayer>();
			if( audioPlayer != null )
			{
				audioPlayer.PlaySoundForEvent( BuildingInputTrigger.OnStartUpgrading );
			}

			msg.IndexId = p_info.buildingId;
			msg.BuildingId = building.EntityData.ID;
			// QueueCreditFlag is 1 when the player chose to pay with gems, otherwise 0; the same
			// encoding is used by create and delete.
			msg.QueueCreditFlag = p_info.useGems ? 1 : 0;
			CCMafiaServerConnection.Instance.SendMessage( msg );
		}

		/// <summary>
		/// Asks the server to change an existing instance into another tower type. The reply is
		/// handled by OnMessageReceived_MSG_RESP_CHANGEBUILDING, which swaps the scene object.
		/// </summary>
		private void TowerSwap( JALVEDOR.NC.Manager.BuildingManagerNotification.TowerSwapInfo p_info )
		{
			var msg = MsgFactory.Create<MSG_REQUEST_CHANGEBUILDING>();
			msg.BuildingTypeId = (int)p_info.DesiredTowerType;
			msg.InstanceIndexId = p_info.BuildingInstanceId;
			CCMafiaServerConnection.Instance.SendMessage( msg );
		}
		
		private void CancelGhostBuilding()
		{
			// For walls the wall row manager's adjacency is reset before the ghost is removed from
			// selection.
			if( ghostBuilding.IsWall() )
			{
				wallRowManager.ResetAdjacency();
			}
			
			// Selection is cancelled before the scene object is destroyed and the field is
			// cleared, because CancelGhostBuilding on the select manager receives the ghost
			// itself.
			buildingSelectManager.CancelGhostBuilding( ghostBuilding );

			// Delete building
			GameObject.Destroy( ghostBuilding.SceneObject );
			ghostBuilding = null;

			SetBuildingsInputEnabled( true );
			DeselectBuilding();

			NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.UI.REMOVE_GHOST_BUTTONS" );
		}
		
		/// <summary>
		/// Sends the ghost's centre position, which is top-left plus Lattice2 as in BuildingMoved.
		/// The ghost stays in place until the create response adopts it.
		/// </summary>
		private void ConfirmGhostBuilding( bool p_useGems )
		{
			MSG_REQUEST_CREATEBUILD msg = new MSG_REQUEST_CREATEBUILD();
			msg.BuildingId = ghostBuilding.EntityData.ID;
			// An IndexId of -1 asks for a new instance; the server's reply carries the real index
			// id.
			msg.IndexId = -1;
			msg.PosX = ( ushort )( ghostBuilding.TopLeftCoords.x + ghostBuilding.EntityData.Lattice2 );
			msg.PosY = ( ushort )( ghostBuilding.TopLeftCoords.y + ghostBuilding.EntityData.Lattice2 );
			msg.QueueCreditFlag = p_useGems ? 1 : 0;
			CCMafiaServerConnection.Instance.SendMessage( msg );

			// The ghost's selection graphics are updated here while it waits for the server to
			// answer.
			ghostBuilding.SelectableGraphics.UpdateSelection( false, true );
		}
		
		/// <summary>
		/// Only a building that is still under construction (RemainingUpgradeTime above 0) can be
		/// cancelled; any other request is dropped without a message.
		/// </summary>
		private void CancelBuilding( int a_buildingIndexId )
		{			
			PlayerBuildingEntity building = buildingsTable[ a_buildingIndexId ] as PlayerBuildingEntity;
			if( building == null || building.RemainingUpgradeTime <= 0 )
			{
				return;
			}
			
			MSG_REQUEST_CANCELBUILD msg = new MSG_REQUEST_CANCELBUILD();
			msg.IndexId = a_buildingIndexId;
			CCMafiaServerConnection.Instance.SendMessage( msg );
		}
		
		/// <summary>
		/// Uses the same guard as CancelBuilding, so speed-up requests are sent only for buildings
		/// with time left.
		/// </summary>
		private void SpeedBuilding( int a_buildingIndexId )
		{			
			PlayerBuildingEntity building = buildingsTable[ a_buildingIndexId ] as PlayerBuildingEntity;
			if( building == null || building.RemainingUpgradeTime <= 0 )
			{
				return;
			}
			
			MSG_REQUEST_SPEEDBUILDING msg = new MSG_REQUEST_SPEEDBUILDING();
			msg.IndexId = a_buildingIndexId;
			CCMafiaServerConnection.Instance.SendMessage( msg );
		}
		
		/// <summary>
		/// Serves both the sell and the delete notifications; the server's reply decides whether a
		/// deletion timer starts.
		/// </summary>
		private void DeleteBuilding( JALVEDOR.NC.Manager.BuildingManagerNotification.TransactionInfo p_info )
		{		
			PlayerBuildingEntity building = buildingsTable[ p_info.buildingId ] as PlayerBuildingEntity;
			if( building == null )
			{
				return;
			}
			
			MSG_REQUEST_DELETEBUILDING msg = new MSG_REQUEST_DELETEBUILDING();
			msg.IndexId = p_info.buildingId;
			msg.QueueCreditFlag = p_info.useGems ? 1 : 0;
			CCMafiaServerConnection.Instance.SendMessage( msg );
		}

		/// <summary>
		/// Entries that are not PlayerBuildingEntity are skipped, so only player buildings have
		/// their input switched.
		/// </summary>
		private void SetBuildingsInputEnabled( bool p_value )
        {
        	Dictionary<int, BuildingEntity>.Enumerator buildingEnum = this.buildingsTable.GetEnumerator();
        	while( buildingEnum.MoveNext() )
            {
                PlayerBuildingEntity building = buildingEnum.Current.Value as PlayerBuildingEntity;
                if( building == null )
                {
                    continue;
                }
                
                building.ListenToInput( p_value );
            }
        }
        
        /// <summary>
        /// Loads the player's whole base: each record becomes a registered entity, then the three
        /// shared containers are rebuilt once.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_BUILDINFO( IMessage pMessage )
        {
        	MSG_RESP_BUILDINFO response = NetMsg.Cast< MSG_RESP_BUILDINFO >( pMessage );
            // Responses for another user id are ignored so this manager only builds the logged-in
            // player's base.
            if( response.UserId != AuthManager.Instance.UserID )
			{
				return;
			}
			
			// SpareTime is passed as the need time, so buildings still under construction arrive
			// with their remaining time already set.
			for( int i = 0; i < response.DataLen; ++i )
			{
				PlayerBuildingEntity building = InstantiateBuilding( response.Data[i].BuildingId, response.Data[i].LevelId, response.Data[i].IndexId, response.Data[i].SpareTime, response.Data[i].Storage, response.Data[i].PosX, response.Data[i].PosY );
			}

			// The refreshes run after the loop because InstantiateBuilding registers each entity
			// at once, even while its asset is still loading.
			UpdateAvailableStoreBuildingsTable();
			UpdateBuildingsLevelTable();
			UpdateWorkersAvailable();
        }
        
        private void OnMessageReceived_MSG_RESP_MOVEBUILD( IMessage p_response )
        {
			MSG_RESP_MOVEBUILD response = NetMsg.Cast< MSG_RESP_MOVEBUILD >( p_response );
			
			BuildingEntity building = GetRegisteredBuildingEntity( response.IndexId );
        }
		
		/// <summary>
		/// server has confirmed that the building is built and deleted the previous tower entity
		/// </summary>
		private void OnMessageReceived_MSG_RESP_CHANGEBUILDING( IMessage p_response )
		{
			// Replies to TowerSwap: the instance keeps its index id and position but gets the new
			// type's asset, data and level.
			var msg = NetMsg.Cast< MSG_RESP_CHANGEBUILDING >( p_response );
			var entity = GetRegisteredBuildingEntity( msg.InstanceIndexId ) as PlayerBuildingEntity;

			// The old object is captured before the asynchronous load so its position and rotation
			// can be copied to the replacement.
			var oldSceneObject = entity.SceneObject;
			BuildingAssetManager.Instance.GetBuilding( msg.BuildingTypeId, msg.LevelId, GameAssetContext.Base, ( GameObject result ) => 
			{
				result.transform.parent = ParentObject.transform;
				result.transform.position = oldSceneObject.transform.position;
				result.transform.rotation = oldSceneObject.transform.rotation;

				// Deselection happens before the old object is destroyed, and the entity is
				// selected again after it has the new object and data.
				DeselectBuilding();
				UnityEngine.Object.Destroy(oldSceneObject);
				
				// Set the scene object
				entity.SetSceneObject(result);
				var buildingData = GameData.Instance.BuildingData.GetBaseBuildingDataById(msg.BuildingTypeId);
				entity.EntityData = buildingData;
				entity.Level = msg.LevelId;

				SetSelectedBuilding( entity );
				entity.PlayUpgradeEffects();
			});
 		}
        
        /// <summary>
        /// A reply for a registered index id is treated as an upgrade. Otherwise it is a creation
        /// when a ghost is waiting, and it is ignored when there is neither.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_CREATEBUILD( IMessage p_response )
        {
        	MSG_RESP_CREATEBUILD response = NetMsg.Cast< MSG_RESP_CREATEBUILD >( p_response );

			// There are two possible cases: UPGRADE and CREATE
			PlayerBuildingEntity building = GetRegisteredBuildingEntity( response.IndexId ) as PlayerBuildingEntity;
			bool isNewBuilding = false;

			if( building != null )
			{
				// UPGRADE
				building.RemainingUpgradeTime = response.NeedTime;
			}
			else if( ghostBuilding != null )
			{
				// CREATE
				building = CreateBuildingEntity( ghostBuilding.EntityData.ID, response.LevelId, response.IndexId, response.NeedTime, 0, response.PosX, response.PosY, ghostBuilding.SceneObject );

				// Input on placed buildings is turned back on, undoing what the ghost placement
				// turned off.
				SetBuildingsInputEnabled( true );

				// Catalogue the building
				RegisterBuildingEntity( building );

				// Remove the reference from ghostBuilding
				ghostBuilding = null;

				// Marks the new-building case so the selection step below runs only for buildings
				// created from a ghost.
				isNewBuilding = true;
            }
			else
			{
				return;
			}

			// Notify of upgrade
			NotifyBuildingUpgradeInfo( building );

			// All three tables are refreshed after the timer is set, so the busy worker count
			// includes this building.
			UpdateBuildingsLevelTable();
			UpdateAvailableStoreBuildingsTable();
			UpdateWorkersAvailable();

			// Select the new building for just created tower buildings
			if( isNewBuilding )
			{
				// A freshly created wall at level 0 or below starts the next wall placement when
				// the wall row manager allows more walls. Otherwise adjacency is reset and ghost
				// selection is cleared with null.
				if( building.IsWall()
					&& building.Level <= 0 )
				{
					if( wallRowManager.CanBuildMoreWalls() )
					{
						wallRowManager.AutoCreateNextWall( building );
					}
					else
					{
						wallRowManager.ResetAdjacency();
						buildingSelectManager.CancelGhostBuilding( null );
					}
				}
				else
				{
					SetSelectedBuilding( building );
				}
			}
        }
        
        private void OnMessageReceived_MSG_RESP_BUILDCOMPLETE( IMessage p_response )
        {
        	MSG_RESP_BUILDCOMPLETE response = NetMsg.Cast< MSG_RESP_BUILDCOMPLETE >( p_response );

			// This building was just upgraded
			PlayerBuildingEntity building = GetRegisteredBuildingEntity( response.IndexId ) as PlayerBuildingEntity;
			// A completion for an unknown index id is ignored.
			if( building != null )
			{
				
				// Notify of upgrade
				building.RemainingUpgradeTime = 0;
				
				NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", ExtractBuidilingNotificationInfo( building ) );

				// Opdate workers
				UpdateWorkersAvailable();
				
				// Upgrade the building
				building.LevelUpgraded();
				
				// Update the player data container (BuildingLevel container)
				UpdateBuildingsLevelTable();
				
				// Notify that it was upgraded
				OnBuildingUpgraded( building );

				// Store quotas are recomputed after the level change, since the town hall's level
				// sets the maximum counts.
				UpdateAvailableStoreBuildingsTable();

				// If its a wall, dont deselect since the player is spamming new walls
				// In case the level is 0 and its a wall, it was just created
				if( !building.IsWall() || building.Level > 0 )
				{
					// Only the building that is currently selected is deselected; other selections
					// are kept.
					if( building == selectedBuilding )
					{
						DeselectBuilding();
					}
				}
			}
        }
        
        /// <summary>
        /// Starts a timed deletion: a reply without time left, or for an unknown index id, changes
        /// nothing.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_DELETEBUILDING( IMessage p_response )
        {
			MSG_RESP_DELETEBUILDING response = NetMsg.Cast< MSG_RESP_DELETEBUILDING >( p_response );
        	PlayerBuildingEntity building = GetRegisteredBuildingEntity( response.IndexId ) as PlayerBuildingEntity;
			// When NeedTime is 0 or below there is no timer to show, so the handler returns before
			// any notification.
			if( building == null || response.NeedTime <= 0 )
			{
				return;
			}
			
			// Notify of deletion
			building.RemainingUpgradeTime = response.NeedTime;
			
			NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.Building.REQUEST_DELETE_BUILDING", ExtractBuidilingNotificationInfo( building ) );
			
			// Update building availability
			UpdateAvailableStoreBuildingsTable();
			
			// Update worker count
			UpdateWorkersAvailable();
       }
       
        /// <summary>
        /// Finishes a deletion: the notification goes out while the entity still exists, then it is
        /// removed from the table, the grid and the scene.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_DELBUILDCOMPLETE( IMessage p_response )
        {
			MSG_RESP_DELBUILDCOMPLETE response = NetMsg.Cast< MSG_RESP_DELBUILDCOMPLETE >( p_response );
			PlayerBuildingEntity building = GetRegisteredBuildingEntity( response.IndexId ) as PlayerBuildingEntity;
			
			// An unknown index id is ignored.
			if( building == null)
			{
				return;
			}

			// Notify
			NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.Building.BUILDING_DELETED", ExtractBuidilingNotificationInfo( building ) );
			
			// Deselect
			if( selectedBuilding == building )
			{
				// Deselection comes before the removal so the selection never points at a
				// destroyed building.
				DeselectBuilding();
			}
			
			// Remove from table
			buildingsTable.Remove( building.IndexId );
			
			// Remove from grid
			Grid.RemoveGridEntity( building );
			
			// Destroy scene object
			GameObject.Destroy( building.SceneObject );
			
			// Update available buildings
			UpdateAvailableStoreBuildingsTable();
			
			//Update workers available
			UpdateWorkersAvailable();
        }
        
        /// <summary>
        /// Any non-zero ErrorCode is only logged as a warning, and the building is left as it was.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_CANCELBUILD( IMessage p_response )
        {
        	MSG_RESP_CANCELBUILD response = NetMsg.Cast< MSG_RESP_CANCELBUILD >( p_response );
        	if( response.ErrorCode != 0 )
        	{
        		Debug.LogWarning( "MSG_RESP_CANCELBUILD id: " + response.IndexId + " ERROR RECEIVED FROM SERVER" );
        		return;
        	}
			
			PlayerBuildingEntity building = GetRegisteredBuildingEntity( response.IndexId ) as PlayerBuildingEntity;

			if ( building == null )
			{
				return;
			}
			
			// The timer is cleared before the notification, so listeners and the later worker
			// count treat the building as idle.
			building.RemainingUpgradeTime = 0;
			
			// Notify of cancellation
			NotificationCenter.Instance.Notify( "JALVEDOR.NC.Manager.Building.BUILDING_CANCELLED", ExtractBuidilingNotificationInfo( building ) );
			
			// A building at level -1 never finished its first construction, so cancelling removes
			// it completely. An upgraded building keeps its current level and stays on the grid.
			if( building.Level == -1 )
			{
				// If the building was not built
				if( selectedBuilding == building )
				{
					DeselectBuilding();
				}
				
				// Remove from table
				buildingsTable.Remove( building.IndexId );
				
				// Remove from grid
				Grid.RemoveGridEntity( building );						
				
				// Destroy scene object
				GameObject.Destroy( building.SceneObject );
			}
			
			// Update available buildings
			UpdateAvailableStoreBuildingsTable();
			
			// Update worker count
			UpdateWorkersAvailable();
        }
        
        /// <summary>
        /// Rebuilds the store quotas from the town hall's current level. This needs a registered
        /// town hall whose Level is a valid index into the level data.
        /// </summary>
        private void UpdateAvailableStoreBuildingsTable()
        {
			BuildingEntity buildingEnt = GetFirstBuildingOfType( BuildingDataBag.BuildingType.TownHall ) as BuildingEntity;
			BuildingData<TownHallBuildingLevelData> buildingData = GameData.Instance.BuildingData.GetTownHallData();
			// The town hall's Level selects the row of BuildingQty entries, and each entry gives a
			// type id and its maximum amount.
			TownHallBuildingLevelData townHallLevelData = buildingData.Levels[ buildingEnt.Level ];
			
			// Clear the dictionary is being refreshed
			availableStoreBuildings.Clear();
			// The same info value is reused for every entry; each assignment stores the builtCount
			// and buildingMax values current at that moment.
			ShopBuildingInfo info = new ShopBuildingInfo();
			for( int i = 0; i < townHallLevelData.BuildingQty.Length; ++i )
			{
				// Assign values to the container
				info.builtCount = GetBuildingTypeCount( townHallLevelData.BuildingQty[ i ].BuildingId );

				// Count the walls as 1 common building
				if( townHallLevelData.BuildingQty[ i ].BuildingId == 8 )
				{
					// The counts of ids 9, 10 and 18 are added to id 8's entry. Example: 5 of id 8
					// and 3 of id 9 give a builtCount of 8.
					info.builtCount += GetBuildingTypeCount( 9 );
					info.builtCount += GetBuildingTypeCount( 10 );
					info.builtCount += GetBuildingTypeCount( 18 );
				}

				// The shop compares builtCount with buildingMax for each type id listed at this
				// town hall level; types not listed get no entry.
				info.buildingMax = townHallLevelData.BuildingQty[ i ].Amount;

				availableStoreBuildings[ townHallLevelData.BuildingQty[ i ].BuildingId ] = info;
			}
			
			// Notify of the change
			availableStoreBuildingsDataContainer.NotifyChange();
        }
        
        /// <summary>
        /// Stores the highest level per building type id. Example: two buildings of type 5 at
        /// levels 2 and 4 give the entry 5 → 4. Buildings at level -1 are included with that value.
        /// </summary>
        public void UpdateBuildingsLevelTable()
        {
        	buildingsLevelTable.Clear();
            Dictionary<int, BuildingEntity>.Enumerator buildingEnum = buildingsTable.GetEnumerator();
            
        	while( buildingEnum.MoveNext() )
            {
            	int id = buildingEnum.Current.Value.EntityData.ID;
				
				if( buildingsLevelTable.ContainsKey( id ) )
				{
	            	// Mathf.Max keeps the higher of the stored and current level, so the order of
	            	// the enumeration does not matter.
	            	buildingsLevelTable[ id ] = Mathf.Max( buildingEnum.Current.Value.Level, buildingsLevelTable[ id ] );
				}
				else
				{
    	        	buildingsLevelTable[ id ] = buildingEnum.Current.Value.Level;
				}
            }
            
            buildingsLevelTableContainer.NotifyChange();
        }
        
        /// <summary>
        /// Counts one worker per building with time left and finds the building that will finish
        /// first. It also creates the worker container lazily when the constructor ran before
        /// player data was ready.
        /// </summary>
        private void UpdateWorkersAvailable()
        {
        	Dictionary<int, BuildingEntity>.Enumerator buildingEnum = buildingsTable.GetEnumerator();
			
			if( playerDataContainer == null )
			{
				playerDataContainer = DataCenter.Instance.CreateData( "JALVEDOR.SharedData.PLAYER_WORKERS_ID", DataCenter.Instance.GetData<PlayerData>( "JALVEDOR.SharedData.PlayerData" ).Data );
			}
			// The counter is reset and rebuilt on every call rather than adjusted, so it always
			// matches the current timers.
			playerDataContainer.Data.WorkersUsed = 0;
			PlayerBuildingEntity building;

			// Completion times are now plus remaining seconds, so all candidates are compared on
			// the same timestamp scale.
			int currentTimeStamp = Time.GetCurrentTimeStampSec();
			int prevNextCompletingBuildingId = nextBuildingToBeCompletedContainer.Data.indexId;
			BuildingUpgradeInfo nextCompletingBuilding = new BuildingUpgradeInfo();
			nextCompletingBuilding.indexId = -1;
			
        	while( buildingEnum.MoveNext() )
            {
                building = buildingEnum.Current.Value as PlayerBuildingEntity;
                if( building == null )
                {
                    continue;
                }
                
                if( building.RemainingUpgradeTime > 0 )
                {
                    ++playerDataContainer.Data.WorkersUsed;
                    // Keeps the earliest completion. Example: at now 1000, a building with 60
                    // seconds left gives 1060 and one with 30 left gives 1030, so the second
                    // becomes next.
                    if( nextCompletingBuilding.indexId == -1 ||
						nextCompletingBuilding.completedTimeStamp > building.RemainingUpgradeTime + currentTimeStamp )
					{
						nextCompletingBuilding.indexId = building.IndexId;
						nextCompletingBuilding.completedTimeStamp = building.RemainingUpgradeTime + currentTimeStamp;
                    }
                }
            }

			// Notify of changes
			playerDataContainer.NotifyChange();

			// The container is replaced and notified only when the chosen index id changes. A new
			// timestamp for the same building does not trigger a notify.
			if( nextCompletingBuilding.indexId != prevNextCompletingBuildingId )
			{
				nextBuildingToBeCompletedContainer.Data = nextCompletingBuilding;
				nextBuildingToBeCompletedContainer.NotifyChange();
			}
        }
		/// <summary>
		/// Cancels any ghost first while its scene object and selection still exist. Then it
		/// empties the shared tables, resets the next-completing info to -1, clears the
		/// sub-managers and calls the base last.
		/// </summary>
		public override void Clear()
		{
			// Cancel any ghost buildings
			if( ghostBuilding != null )
			{
				// Destroy the previous ghost building
				CancelGhostBuilding();
			}

			// Clear the availableBuildings
			availableStoreBuildings.Clear();
			// Observers are told the store table is empty, so the UI does not keep showing quotas
			// from before the clear.
			availableStoreBuildingsDataContainer.NotifyChange();
			
			// Clear the buildings level table
			buildingsLevelTable.Clear();
			buildingsLevelTableContainer.NotifyChange();
			
			// Reset next to be completeds
			BuildingUpgradeInfo nextCompletingBuilding = new BuildingUpgradeInfo();
			nextCompletingBuilding.indexId = -1;
			// The data is replaced with a fresh -1 sentinel.
			nextBuildingToBeCompletedContainer.Data = nextCompletingBuilding;
			
			// The three sub-managers are cleared before base.Clear runs.
			resourceManager.Clear();
			armyCampManager.Clear();
			heroBaseManager.Clear();
			
			// Call the base
			base.Clear();
		}
	}
}
