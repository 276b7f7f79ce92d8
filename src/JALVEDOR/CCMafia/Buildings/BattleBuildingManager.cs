/*
 * Builds and tracks the defending buildings during a battle and turns their state into shared
 * battle results. AddBuilding starts a coroutine that creates the right BattleBuildingEntity
 * subtype, registers it and requests its asset asynchronously. Once the scene object arrives, the
 * coroutine publishes the building's health to the shared BattleData and counts it toward the
 * destroyable totals. Each building's destroyed and resource-stolen events feed back into the
 * manager. The manager then updates destruction percentage, win flags, available loot and the
 * player's gold and mana, and requests a shared data notification. Update ticks every building's
 * attribute modifier and reports the resources stolen since the previous report. The
 * closest-building and in-range queries measure distance to the nearest corner of each building's
 * non-walkable area.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using JALVEDOR.Util;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BattleBuildingManager : BuildingManager
	{
		#region Constructor
		
		public BattleBuildingManager (Grid pGrid, GameObject pParent, BattleController controller, BattleData battleData, DataContainer<BattleData> dataContainer) : base( pGrid, pParent )
		{
			battleController = controller;
			
			// The wall manager is initialised before it is subscribed, and then hears every
			// building this manager reports as destroyed.
			wallManager = new WallManager( this );
			wallManager.Init();
			this.BuildingDestroyed += wallManager.OnBuildingDestroyed;
			
			destroyableBuildingsCount = 0;
			destroyedBuildingsHP = 0;
			totalBuildingsHP = 0;
			
			townHallDestroyed = false;
			
			availableGold = 0;
			availableCrystal = 0;
			
			battleSharedData = battleData;
			battleSharedDataContainer = dataContainer;
			
			playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			playerData = playerDataContainer.Data;
				
			stolenGold.Clear();
			stolenCrystal.Clear();
		}
		
		
		#endregion

		#region Properties
	
		private BattleMobileUnitManager _mobileUnitManager;
		
		public BattleMobileUnitManager MobileUnitManager 
		{
			get
			{
				return _mobileUnitManager;
			}
			
			set
			{
				_mobileUnitManager = value;
			}
		}
		
		#endregion
		
		#region Events
		
		public delegate void BuildingEventCallback(BattleBuildingEntity pBuildingEntity);
		public event BuildingEventCallback BuildingDestroyed;
		
		/// <summary>
		/// Both dictionaries map a building's IndexId to the amount taken from it since the
		/// previous report.
		/// </summary>
		public delegate void ResourcesWereStolenCallBack(Dictionary<int, int> goldStolem, Dictionary<int, int> crystalStolen);
		public event ResourcesWereStolenCallBack ResourcesWereStolen;
		
		public event Action AllBuildingsDestroyed;
		
		#endregion
				
		#region Methods
		
		/// <summary>
		/// Dispose or free the unused resources. 
		/// Override it to add new calls to du diferents clases.
		/// </summary>
		public override void Dispose() 
		{
			base.Dispose();
			
			// Unsubscribed before the wall manager is disposed, so the wall manager receives no
			// further events.
			BuildingDestroyed -= wallManager.OnBuildingDestroyed;
			wallManager.Dispose();
			
			stolenGold.Clear();
			stolenCrystal.Clear();
			
			stolenGold = null;
			stolenCrystal = null;
		}

		public bool IsBattleStarted()
		{
			return battleController.IsBattleStarted; 
		}

		/// <summary>
		/// Updates all the buildings and reports stolen resources.
		/// </summary>
		public void Update()
		{
            // Every registered building is cast to BattleBuildingEntity here, including buildings
            // whose assets are still loading.
            foreach ( BuildingEntity entity in buildingsTable.Values )
			{
			    var battleEntity = entity as BattleBuildingEntity;
				battleEntity.Update();
			}
			
			CheckStolenResources();
		}
		
		protected float GetDestructionPercentage()
		{
			// The MaxHealth of destroyed non-wall destroyable buildings divided by the MaxHealth
			// of all such buildings counted at load.
			return destroyedBuildingsHP / totalBuildingsHP; 
		}
		
		
		/// <summary>
		/// Example: 900 destroyed of 1000 total gives 0.9 and 2 flags; 600 of 1000 gives 2 flags if
		/// the town hall fell, otherwise 1; below 0.5 gives 0. Three flags need an exact ratio of
		/// 1.0.
		/// </summary>
		public int GetWinFlags()
		{
			int winFlags = 0;
			
			float percentage = GetDestructionPercentage();
			
			if (percentage == 1.0f)
			{
				winFlags = 3;
			}
			else if (percentage >= 0.9f)
			{
				winFlags = 2;
			}
			else if (percentage >= 0.5f)
			{
				if (townHallDestroyed)
				{
					winFlags = 2;
				}
				else
				{
					winFlags = 1;
				}
			}
			
			return winFlags;
		}

		/// <summary>
		/// Both derived values are recomputed from the running totals on every call, so callers
		/// only need to change the totals.
		/// </summary>
		protected void UpdateBattleData()
		{
			// First we need to update the battleSharedData with the current values.
			battleSharedData.DestructionPercent = GetDestructionPercentage();
			battleSharedData.WinFlags = GetWinFlags();
			
			battleSharedData.AvailableGold = availableGold;
			battleSharedData.AvailableCrystal = availableCrystal;
			
			// And we notify it.
			battleSharedDataContainer.ScheduledNotificationRequested = true;
		}
		
		protected void CheckStolenResources()
		{
			// With no subscriber nothing is reported or cleared, so stolen amounts keep
			// accumulating until a listener exists.
			if( ResourcesWereStolen != null )
			{
				if (stolenGold.Count > 0 || stolenCrystal.Count > 0)
				{
					// Listeners get the live dictionaries, which are cleared as soon as the call
					// returns.
					ResourcesWereStolen(stolenGold, stolenCrystal);
					stolenGold.Clear();
					stolenCrystal.Clear();
					
					UpdateBattleData();
				}
			}
		}
		
		/// <summary>
		/// Handles one theft from one building. It adds to that building's pending total, lowers
		/// the remaining available loot and credits the player, capped at the maximum. Example:
		/// gold 900, MaxGold 1000, 300 stolen gives 1000. Crystal is credited to the player's Mana.
		/// </summary>
		protected void ResourceStolenEventHandler(int indexId, ResourceType resourceType, int resourceAmount)
		{
			if( resourceType == ResourceType.Gold )
			{
				if( stolenGold.ContainsKey(indexId) )
				{
					stolenGold[indexId] += resourceAmount;
				}
				else
				{
					stolenGold[indexId] = resourceAmount;
				}
				
				// Available gold drops by the full stolen amount even when the player's gold is
				// capped below it.
				availableGold -= resourceAmount;
				
				playerData.Gold += resourceAmount;
                if (playerData.Gold > playerData.MaxGold)
                {
                    playerData.Gold = playerData.MaxGold;
                }
				playerDataContainer.NotifyChange();
			}
			else if( resourceType == ResourceType.Crystal )
			{
				if( stolenCrystal.ContainsKey(indexId) )
				{
					stolenCrystal[indexId] += resourceAmount;
				}
				else
				{
					stolenCrystal[indexId] = resourceAmount;
				}
				
				availableCrystal -= resourceAmount;
				
				playerData.Mana += resourceAmount;
                if (playerData.Mana > playerData.MaxMana)
                {
                    playerData.Mana = playerData.MaxMana;
                }
				playerDataContainer.NotifyChange();
			}
		}
		
		/// <summary>
		/// Runs at most once per building because the subscription is removed here. It forwards the
		/// event, detaches the resource handler, drops the shared entry and counts the building as
		/// destroyed.
		/// </summary>
		protected void BuildingDestroyedEventHandler(BattleBuildingEntity pBuildingEntity)
		{
            OnBuildingDestroyed(pBuildingEntity);
			pBuildingEntity.BuildingDestroyed -= BuildingDestroyedEventHandler;
			
			BattleResourceBuildingEntity battleResourceBuilding = pBuildingEntity as BattleResourceBuildingEntity;
			
			if( battleResourceBuilding != null )
			{
				battleResourceBuilding.ResourceStolen -= ResourceStolenEventHandler;			
			}

			if (pBuildingEntity.IsAttackableBuilding())
			{
				battleSharedData.BuildingData.Remove(pBuildingEntity.IndexId);
				battleSharedDataContainer.ScheduledNotificationRequested = true;
			}
			
			UpdateDestroyableBuilding(pBuildingEntity);
		}
		
		protected void OnBuildingDestroyed(BattleBuildingEntity pBuildingEntity)
		{
			if( BuildingDestroyed != null )
			{
				BuildingDestroyed(pBuildingEntity);
			}
			
			// Walls are also reported to the battle controller, separately from the
			// BuildingDestroyed listeners.
			if( pBuildingEntity.IsWall() )
			{
				battleController.WallWasDestoyed(pBuildingEntity);
			}
		}
		
		public void AddBuilding( int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY )
		{
			// StartCoroutine runs LoadBuilding up to its first yield, so the entity is created and
			// registered before this returns; the rest waits for its scene object.
			MonoBehaviourUtility.Instance.StartCoroutine( LoadBuilding( pBuildingId, pLevel, pIndexId, pStorage, pPosX, pPosY ) );
		}
		
		public IEnumerator LoadBuilding( int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY )
		{
			BattleBuildingEntity buildingEntity = InstantiateBuilding( pBuildingId, pLevel, pIndexId, pStorage, pPosX, pPosY );
			// Handlers are attached before the coroutine waits for the asset.
			buildingEntity.BuildingDestroyed += BuildingDestroyedEventHandler;
			
			BattleResourceBuildingEntity resourceBuilding = buildingEntity as BattleResourceBuildingEntity;
			
			if( resourceBuilding != null )
			{
				resourceBuilding.ResourceStolen += ResourceStolenEventHandler;
				
				// Loot is counted as soon as the entity exists, without waiting for its asset.
				IncrementLootableCountForBuilding(resourceBuilding);
			}
			
			// SceneObject is set by the asset callback in InstantiateBuilding; until then the
			// coroutine checks again once per frame.
			while ( buildingEntity.SceneObject == null ) 
			{
				yield return null;
			}
			
			if ( buildingEntity.Graphics == null ) 
			{
				Debug.LogError( "Building " + buildingEntity.EntityData.Name + " has null Graphics. Any interactions with this building will cause an exception." );
			}
			
			if( buildingEntity.IsAttackableBuilding() )
			{
				BuildingSharedBattleData buildingInitDataShared = new BuildingSharedBattleData(buildingEntity.CurrentHealth, buildingEntity.MaxHealth, buildingEntity.SceneObject.transform );
				battleSharedData.BuildingData[buildingEntity.IndexId] = buildingInitDataShared;
				battleSharedDataContainer.ScheduledNotificationRequested = true;
			}
			
			UpdateDestroyableBuilding(buildingEntity);
		}
		
		/// <summary>
		/// Called once when a building finishes loading and again when it is destroyed. Only IDs
		/// accepted by ShouldDestroy count. On load, the count rises and a non-wall's MaxHealth
		/// joins the total. On destruction, the count falls, a non-wall's MaxHealth joins the
		/// destroyed total, and reaching zero raises AllBuildingsDestroyed. Walls that pass
		/// ShouldDestroy change the count but not the HP sums.
		/// </summary>
		protected void UpdateDestroyableBuilding(BattleBuildingEntity pBuildingEntity)
		{
			if( ShouldDestroy( pBuildingEntity ) )
			{
				if( pBuildingEntity.IsDestroyed )
				{
					--destroyableBuildingsCount;
					if( !pBuildingEntity.IsWall() )
					{
						destroyedBuildingsHP += pBuildingEntity.MaxHealth;
					}
                    if (pBuildingEntity.IsTownHall())
                    {
                        townHallDestroyed = true;
                    }
					if( destroyableBuildingsCount <= 0 )
					{
						OnAllBuildingsDestroyed();
					}
					
				}
				else
				{
					++destroyableBuildingsCount;
					
					if( !pBuildingEntity.IsWall() )
					{
						totalBuildingsHP += pBuildingEntity.MaxHealth;
					}
				}
			}
			
			// Shared data is refreshed even for buildings that do not count.
			UpdateBattleData();
		}
		
		protected void OnAllBuildingsDestroyed()
		{
			if( AllBuildingsDestroyed != null )
			{
				AllBuildingsDestroyed();
			}
		}
		
		/// <summary>
		/// Picks the entity subtype from the building type. Each position is shifted back by the
		/// data's Lattice2 on both axes to give the top-left coordinate: (20, 20) with Lattice2 2
		/// becomes (18, 18). The entity is registered at once, before its asset exists.
		/// </summary>
		protected BattleBuildingEntity InstantiateBuilding( int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY)
		{
			BaseBuildingData bbdata = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
			GameObject go = null;
            
			BattleBuildingEntity buildingEntity = null;
			switch( BuildingDataBag.GetBuildingType(pBuildingId) )
			{
			    case BuildingDataBag.BuildingType.Barrack:
			        buildingEntity = new BattleArmyCampBuildingEntity(
                        pIndexId, this, MobileUnitManager, bbdata, 
                        pLevel, 
                        new Point2D((ushort)(pPosX - bbdata.Lattice2), (ushort)(pPosY - bbdata.Lattice2)), go );
			        break;
                case BuildingDataBag.BuildingType.HeroBase:
					buildingEntity = new BattleHeroBaseBuildingEntity(
                        pIndexId, this, MobileUnitManager, bbdata, 
                        pLevel, 
                        new Point2D((ushort)(pPosX - bbdata.Lattice2), (ushort)(pPosY - bbdata.Lattice2)), go );
			        break;

				case BuildingDataBag.BuildingType.WatchTower:
                case BuildingDataBag.BuildingType.ArcherTower:
                case BuildingDataBag.BuildingType.CannonTower:
                    buildingEntity = new BattleTowerBuildingEntity(
                        pIndexId, this, MobileUnitManager, bbdata, 
                        pLevel, 
                        new Point2D((ushort)(pPosX - bbdata.Lattice2), (ushort)(pPosY - bbdata.Lattice2)), go );
			        break;

				case BuildingDataBag.BuildingType.MagicTower:
					buildingEntity = new BattleBunkerTowerBuildingEntity(
						pIndexId, this, MobileUnitManager, bbdata, 
						pLevel, 
						new Point2D((ushort)(pPosX - bbdata.Lattice2), (ushort)(pPosY - bbdata.Lattice2)), go );
					break;
                    
                case BuildingDataBag.BuildingType.GoldMine:
                case BuildingDataBag.BuildingType.ManaMine:
                case BuildingDataBag.BuildingType.GoldVault:
                case BuildingDataBag.BuildingType.ManaVault:
                    buildingEntity = new BattleResourceBuildingEntity(pIndexId, this, bbdata, 
                    pLevel, new Point2D((ushort)(pPosX - bbdata.Lattice2), (ushort)(pPosY - bbdata.Lattice2)), go, pStorage);
                    break;
			        
                default:
                    buildingEntity = new BattleBuildingEntity(pIndexId, this, bbdata, pLevel,
                        new Point2D((ushort)(pPosX - bbdata.Lattice2), (ushort)(pPosY - bbdata.Lattice2)), go);
					break;
                }
			
            RegisterBuildingEntity(buildingEntity);

            BuildingAssetManager.Instance.GetBuilding(
                pBuildingId,
                pLevel,
                GameAssetContext.Base,
                (GameObject result) =>
                {
                    if(ParentObject == null)
					{
						//we're leaving battle when asset load ends
						GameObject.Destroy(result);
						return;
					}

                    GameObject bmodel;
                    if (result != null)
                    {
                        bmodel = result;
                    }
                    else
                    {
                        // A missing asset is replaced by an empty object, so SceneObject still
                        // becomes non-null and the loading coroutine can finish.
                        bmodel = new GameObject("NullBuildingGraphics");
                    }

                    buildingEntity.SetSceneObject(bmodel);
                    buildingEntity.SceneObject.transform.parent = ParentObject.transform;
                    
					OnBuildingCreated(buildingEntity);
                }
            );
		
            return buildingEntity;
		}
		
		/// <summary>
		/// Loads the base prefab by asset name from Resources; pBuildingLevel plays no part in the
		/// path.
		/// </summary>
		protected GameObject GetGameObject(int pBuildingType, int pBuildingLevel)
		{
			string go_name = "Prefabs/Buildings/" + GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingType).AssetName + "_1_base_prefab";
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load( go_name )) as GameObject;
			
			return go;
		}
		
		#region Closest Defender Related
		
		/// <summary>
		/// Retrieves the closest non-wall defender type building to the input Point2D.
		/// </summary>
		/// <param name="pPoint">
		/// A <see cref="Point2D"/>
		/// </param>
		/// <returns>
		/// A <see cref="BattleBuildingEntity"/>
		/// </returns>
		public BattleBuildingEntity GetClosestDefensiveBuilding(Point2D pPoint, out float pDistance)
		{
            BuildingEntity closestBuilding = null;
            // If no standing tower is found, this stays int.MaxValue and the result stays null.
            pDistance = int.MaxValue;

            foreach (BuildingEntity entity in buildingsTable.Values)
            {
                BattleBuildingEntity battleEntity = entity as BattleBuildingEntity;

                if (battleEntity.IsDestroyed)
                {
                    continue;
                }

				// The data ID is compared directly against the tower building types; destroyed
				// buildings were already skipped.
				switch((BuildingDataBag.BuildingType) entity.EntityData.ID)
				{
					case BuildingDataBag.BuildingType.WatchTower:
					case BuildingDataBag.BuildingType.ArcherTower:
					case BuildingDataBag.BuildingType.MagicTower:
					case BuildingDataBag.BuildingType.CannonTower:
						int currentDistance = 0;
						
						Rectangle r = entity.NonWalkableArea;
						r.TopLeft += entity.TopLeftCoords;
						
						BattleUtils.GetClosestCorner(pPoint, r, out currentDistance);
												
	                    // On a tie, the building found first in dictionary iteration order is
	                    // kept.
	                    if (currentDistance < pDistance)
	                    {
	                        pDistance = currentDistance;
	                        closestBuilding = entity;
	                    }

						break;
					default:
						break;
				}
			}
			
			return closestBuilding as BattleBuildingEntity;
		}
		
		/// <summary>
		/// Retrieves the closest resource type building to the input Point2D.
		/// </summary>
		/// <param name="pPoint">
		/// A <see cref="Point2D"/>
		/// </param>
		/// <returns>
		/// A <see cref="BattleBuildingEntity"/>
		/// </returns>
		public BattleBuildingEntity GetClosestResourcesBuilding(Point2D pPoint, out float pDistance)
		{
            BuildingEntity closestBuilding = null;
            pDistance = int.MaxValue;

            foreach (BuildingEntity entity in buildingsTable.Values)
            {
                BattleBuildingEntity battleEntity = entity as BattleBuildingEntity;

                if (battleEntity.IsDestroyed)
                {
                    continue;
                }

				switch((BuildingDataBag.BuildingType) entity.EntityData.ID)
				{
					case BuildingDataBag.BuildingType.GoldMine:
					case BuildingDataBag.BuildingType.ManaMine:
					case BuildingDataBag.BuildingType.GoldVault:
					case BuildingDataBag.BuildingType.ManaVault:
						int currentDistance = 0;
						
						Rectangle r = entity.NonWalkableArea;
						r.TopLeft += entity.TopLeftCoords;
						
						BattleUtils.GetClosestCorner(pPoint, r, out currentDistance);
												
	                    if (currentDistance < pDistance)
	                    {
	                        pDistance = currentDistance;
	                        closestBuilding = entity;
	                    }

						break;
					default:
						break;
				}
			}
			
			return closestBuilding as BattleBuildingEntity;
		}
		
		/// <summary>
		/// Unlike the tower search, any standing non-wall building accepted by
		/// BattleUtils.IsDestroyable qualifies. The distance is computed first, and the filters
		/// apply only to candidates that are closer.
		/// </summary>
		public virtual BattleBuildingEntity GetClosestDefenderBuilding(Point2D pPoint, out float pDistance)
		{
            BattleBuildingEntity closestBuilding = null;
            pDistance = int.MaxValue;

            foreach (BuildingEntity entity in buildingsTable.Values)
            {
                int currentDistance = 0;
				
				Rectangle r = entity.NonWalkableArea;
				r.TopLeft += entity.TopLeftCoords;
				
				BattleUtils.GetClosestCorner(pPoint, r, out currentDistance);

                if (currentDistance < pDistance)
                {
                    BattleBuildingEntity battleEntity = entity as BattleBuildingEntity;

                    if (!battleEntity.IsDestroyed && BattleUtils.IsDestroyable(battleEntity) && !battleEntity.IsWall())
                    {
                        pDistance = currentDistance;
                        closestBuilding = battleEntity;
                    }
                }
			}
			
			return closestBuilding;
		}
		
		public virtual BattleBuildingEntity GetClosestAttackerBuilding(Point2D pPoint, out float pDistance)
		{
			// Should not call this.
			pDistance = Mathf.Infinity;
			return null;
		}
		
		/// <summary>
		/// Gets all the defender type buildings that are within range of the unit.
		/// </summary>
		/// <param name="pUnit">
		/// The unit to check the range against.
		/// </param>
		/// <param name="pRange">
		/// The range to check.
		/// </param>
		/// <param name="pOutputList">
		/// The output list of buildings.
		/// </param>
		public virtual void GetDefenderBuildingsInRange( AbstractBattleMobileUnit pUnit, float pRange, ICollection<BattleBuildingEntity> pOutputList )
		{
			// Only non-defender units get buildings back; for a defender unit the list is left
			// unchanged.
			if( !pUnit.IsDefender )
			{
				GetBuildingsInRange( pUnit.CurrentPosition, pRange, pOutputList );
			}
		}
		
		/// <summary>
		/// Gets all the attacker type buildings that are within range of the unit.
		/// </summary>
		/// <param name="pUnit">
		/// The unit to check the range against.
		/// </param>
		/// <param name="pRange">
		/// The range to check.
		/// </param>
		/// <param name="pOutputList">
		/// The output list of buildings.
		/// </param>
		public virtual void GetAttackerBuildingsInRange( AbstractBattleMobileUnit pUnit, float pRange, ICollection<BattleBuildingEntity> pOutputList )
		{
			// Should not call this.
		}
		
		/// <summary>
		/// Retrieves closest non-wall buildings, within a specified range, to a specified point.
		/// </summary>
		/// <param name="pPoint">
		/// The point to compare distances against.
		/// </param>
		/// <param name="pRange">
		/// The range to check against.
		/// </param>
		/// <param name="pOutputList">
		/// The list to output to.
		/// </param>
		public void GetBuildingsInRange( Point2D pPoint, float pRange, ICollection<BattleBuildingEntity> pOutputList )
		{
			// The range is squared before it is compared with GetClosestCorner's distance: range 5
			// becomes 25, so a reported distance of 24 is included and 25 is not. Matches are
			// appended; the list is not cleared first.
			pRange *= pRange;
            foreach (BuildingEntity entity in buildingsTable.Values)
            {
				int currentDistance = 0;
				
				Rectangle r = entity.NonWalkableArea;
				r.TopLeft += entity.TopLeftCoords;
				
				BattleUtils.GetClosestCorner(pPoint, r, out currentDistance);
				
					
				if (currentDistance < pRange)
				{
					BattleBuildingEntity battleEntity = entity as BattleBuildingEntity;
					
					if (!battleEntity.IsDestroyed && BattleUtils.IsDestroyable(battleEntity) && !battleEntity.IsWall())
					{	
						pOutputList.Add(battleEntity);
					}
				}
			}
		}
		#endregion
		
		#region auxiliar
		/// <summary>
		/// Only the listed building IDs count toward the destroyable totals and the all-destroyed
		/// event.
		/// </summary>
		protected bool ShouldDestroy( BattleBuildingEntity pBuildingEntity )
		{
			int buildingId = pBuildingEntity.EntityData.ID;
			if( 
					buildingId == 1 ||
					buildingId == 2 || 
					buildingId == 3 || 
					buildingId == 4 || 
					buildingId == 5 ||
					buildingId == 6 ||
					buildingId == 7 || 
					buildingId == 8 || 
					buildingId == 9 || 
					buildingId == 10|| 
					buildingId == 11||
					buildingId == 12||
					buildingId == 15||
					buildingId == 16||
					buildingId == 18|| 
					buildingId == 21 )
			{
				return true;
			}
			
			return false;
		}
		#endregion
		
		public void SetResourceLootScale(float pLootScale)
		{
            foreach (BuildingEntity entity in buildingsTable.Values)
            {
                // An exact type match, so subclasses of BattleResourceBuildingEntity keep their
                // loot scale.
                if (entity.GetType() == typeof(BattleResourceBuildingEntity))
                {
                    (entity as BattleResourceBuildingEntity).LootScale = pLootScale;
                }
			}
			// Totals are rebuilt from zero rather than adjusted, so amounts already subtracted by
			// thefts are replaced by each building's current MaxLootableAmount.
			RecalculateTotalLootableCount();
			UpdateBattleData();
		}
		
		protected void RecalculateTotalLootableCount()
		{
			availableGold = 0;
			availableCrystal = 0;
            foreach (BuildingEntity entity in buildingsTable.Values)
            {
                Type entityType = entity.GetType();
                // Uses the same exact type match as SetResourceLootScale, whereas LoadBuilding
                // counts any entity that casts to BattleResourceBuildingEntity.
                if (entityType == typeof(BattleResourceBuildingEntity))
                {
                    BattleResourceBuildingEntity resourceBuilding = entity as BattleResourceBuildingEntity;
                    IncrementLootableCountForBuilding(resourceBuilding);
                }
            }
		}
		
		protected void IncrementLootableCountForBuilding(BattleResourceBuildingEntity building)
		{
			if (building != null)
			{
				// Resource types other than gold and crystal add nothing.
				if (building.TypeOfResource == ResourceType.Gold)
				{
					availableGold += building.MaxLootableAmount;
				}
				else if (building.TypeOfResource == ResourceType.Crystal)
				{
					availableCrystal += building.MaxLootableAmount;
				}
			}
		}
		
		/// <summary>
		/// Combines the scene objects of all buildings for static batching under the parent object.
		/// </summary>
		public void StaticBatchBuildings()
		{
			// Sized to the registered count; a building whose asset has not loaded yet contributes
			// a null entry.
			GameObject[] buildingGameObjects = new GameObject[buildingsTable.Count];
			
			int count = 0;
            foreach (KeyValuePair<int, BuildingEntity> entity in buildingsTable)
            {
				buildingGameObjects[count] = entity.Value.SceneObject;
				count++;
			}

			StaticBatchingUtility.Combine(buildingGameObjects, ParentObject);
		}
		#endregion
		
		#region Attributes
		
		protected WallManager wallManager;
		
		protected BattleController battleController;
		
		protected BattleData battleSharedData;
		
		protected DataContainer<BattleData> battleSharedDataContainer;
		
		protected PlayerData playerData;
		
		protected DataContainer<PlayerData> playerDataContainer;
		
		/// <summary>
		/// Loaded destroyable buildings still standing; AllBuildingsDestroyed fires when this
		/// reaches 0.
		/// </summary>
		protected int destroyableBuildingsCount;
		
		/// <summary>
		/// Sum of MaxHealth of non-wall destroyable buildings at load; the denominator of the
		/// destruction percentage.
		/// </summary>
		protected float totalBuildingsHP;
		
		protected float destroyedBuildingsHP;
		
		protected bool townHallDestroyed;
		
		/// <summary>
		/// Lootable gold still left, lowered by each theft and reset by
		/// RecalculateTotalLootableCount.
		/// </summary>
		protected int availableGold;
		
		protected int availableCrystal;
		
		protected Dictionary<int, int> stolenGold = new Dictionary<int, int>();
		
		protected Dictionary<int, int> stolenCrystal = new Dictionary<int, int>();
		
		#endregion
	}
}
