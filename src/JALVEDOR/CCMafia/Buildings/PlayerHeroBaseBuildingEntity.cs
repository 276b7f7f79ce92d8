using System;
using UnityEngine;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Units;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.Timers;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.NC;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.Buildings {
	/// <summary>
	/// Adds a hero unit bound to a base building. The constructor resolves the hero from the stored
	/// index, asks a lazily created spawner for a unit, and listens both to shared hero data and to
	/// the manager's deselection event. When the hero's death end time lies in the future, the unit
	/// is hidden in its final death frame and a timer revives it. A data change showing that the
	/// death time has passed revives it earlier. Deselection of any building moves or re-paths the
	/// unit.
	/// </summary>
	public class PlayerHeroBaseBuildingEntity : PlayerBuildingEntity {

		public event Action HeroBaseLoaded;
		public HeroBaseUnitSpawner UnitSpawner { get; private set; }

		private BuildingBoundMobileUnit mobileUnit;
		
		private DataContainer<PlayerHeroData> playerHeroDataContainer;
		private Timer timer;
		/// <summary>
		/// Hero index passed at construction. It is also the key used for GetHeroInfoByID lookups.
		/// </summary>
		public int BuildingHeroStorage { get; set; }

		/// <summary>
		/// One pending callback; a new SpawnNewUnit call replaces it. It is invoked once and then
		/// cleared when the unit arrives.
		/// </summary>
		private Action<BuildingBoundMobileUnit> onSpawnCallback;

		/* Methods */

		public PlayerHeroBaseBuildingEntity(int pIndexId,
        										   BuildingManager pBuildingMan, 
        										   BaseBuildingData pEntityData, 
        										   int pLevel, int pRemainingUpgradeTime,
        										   Point2D pTopLeftCoord, 
        										   GameObject pInstantiatedObject, 
        										   int pHeroIndexID)
		: base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject) {
			BuildingHeroStorage = pHeroIndexID;

			int heroID = HeroManager.Instance.GetHeroIDByIndex(pHeroIndexID);

			// A hero ID of -1 attaches the spawn handler but spawns nothing.
			SpawnNewUnit(heroID);

			playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
			playerHeroDataContainer.OnDataChanged += HeroDataChangeHanlder;

			var manager = pBuildingMan as PlayerBaseBuildingManager;
			if (manager != null) {
				manager.BuildingDeselectedEvent += BuildingDeselectedEventHandler;
			}
		}

		public void SpawnNewUnit(int pHeroID, Action<BuildingBoundMobileUnit> pCallback = null)
		{
			onSpawnCallback = pCallback;

			if (UnitSpawner == null)
			{
				UnitSpawner = new HeroBaseUnitSpawner(this);
			}
			
			// Added on every call. OnHeroMobileUnitSpawned removes it after firing, so each call
			// gets one notification.
			UnitSpawner.HeroSpawned += OnHeroMobileUnitSpawned;
			
			// Spawn a new unit
			if (pHeroID != -1)
			{
				UnitSpawner.SpawnNewUnit(pHeroID);
			}
		}
		
		/* Update handler */
		private void BuildingDeselectedEventHandler(object sender, BuildingSelectionEventArgs e) {
			var building = e.Entity;
			
			var buildingEntity = building as BuildingEntity;

			// The unit reacts to every deselection, not only this building's. A dead hero is
			// placed on a random walkable tile of the deselected building. This building's own
			// deselection rebinds the unit to it. Any other building forces a path recompute.
			if (mobileUnit != null && !mobileUnit.IsDisposed) {
				if (IsHeroDead()) {
					Point2D pPoint = GridUtil.GetRandomBuildingWalkableTile(buildingEntity);
					mobileUnit.PathFollower.SetPosition(pPoint);
				} else if (building == (IGridEntity)this) {
					mobileUnit.UpdateGridEntity(this);
				} else {
					mobileUnit.UpdatePath();
				}
			}
		}

		private void OnHeroMobileUnitSpawned(BuildingBoundMobileUnit pUnit) {
			mobileUnit = pUnit;
			// Death state is applied before HeroBaseLoaded, so listeners see the unit already
			// hidden if the hero is dead.
			UpdateHeroStatus();
			OnHeroBaseLoaded();
			UnitSpawner.HeroSpawned -= OnHeroMobileUnitSpawned;

			if (onSpawnCallback != null) {
				onSpawnCallback(pUnit);
			}
			onSpawnCallback = null;
		}

		private void OnHeroBaseLoaded() {
			if (HeroBaseLoaded != null) {
				HeroBaseLoaded();
			}
		}

		/// <summary>
		/// Subscriptions are removed before base.Dispose runs. UnitSpawner is used without a null
		/// check.
		/// </summary>
		public override void Dispose() {
			HeroBaseLoaded = null;
			UnitSpawner.Dispose ();
			playerHeroDataContainer.OnDataChanged -= HeroDataChangeHanlder;
			var manager = Manager as PlayerBaseBuildingManager;
			if (manager != null) {
				manager.BuildingDeselectedEvent -= BuildingDeselectedEventHandler;
			}
			base.Dispose();
		}

		bool IsHeroDead() {
			var tmpPlayerHeroData = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
			HeroEntity heroEnity = tmpPlayerHeroData.Data.GetHeroInfoByID(BuildingHeroStorage);
			// The hero counts as dead only while DeathEndTime is later than now. A missing hero
			// counts as alive.
			return heroEnity != null && heroEnity.DeathEndTime > Time.GetCurrentTimeStampSec();
		}

		public void UpdateHeroStatus() {
			var tmpPlayerHeroData = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
			HeroEntity heroEnity = tmpPlayerHeroData.Data.GetHeroInfoByID(BuildingHeroStorage);
			if (heroEnity != null && heroEnity.DeathEndTime > Time.GetCurrentTimeStampSec()) {
				if (mobileUnit != null && !mobileUnit.IsDisposed) {
					mobileUnit.Activate(false);
					MeshAnimator _animator = mobileUnit.SceneObject.GetComponent<MeshAnimator>();
					// PlayRange over the single last frame of "Die" holds the corpse pose without
					// playing the animation.
					int deadAniFrame = _animator.GetAnimationFrameCount("Die") - 1;
					_animator.PlayRange("Die", false, deadAniFrame, deadAniFrame);
					
					BlobShadow _sm = mobileUnit.SceneObject.GetComponent<BlobShadow>();
					if (_sm != null && _sm.ShadowObject != null) {
						_sm.ShadowObject.SetActive(false);
					}

					// Example: DeathEndTime 5000, now 4880. The timer runs 120 seconds and then
					// calls ReviveHero, and HERO_KILLED reports 120. The notification is sent even
					// when no live unit exists.
					timer = new Timer(heroEnity.DeathEndTime - Time.GetCurrentTimeStampSec());
					timer.Elapsed += new global::JALVEDOR.Timers.Timer.TimerElapsed(ReviveHero);
				}

				NotificationCenter.Instance.Notify<int, int, Transform>("JALVEDOR.NC.Manager.Building.HERO_KILLED",
				                                                        IndexId, 
				                                                        Mathf.FloorToInt(heroEnity.DeathEndTime - Time.GetCurrentTimeStampSec()), 
				                                                        SceneObject.transform);
			}
		}

		public void ReviveHero(Timer pTimer) {

			if (mobileUnit != null && !mobileUnit.IsDisposed) {
				mobileUnit.Activate(true);
				BlobShadow _sm = mobileUnit.SceneObject.GetComponent<BlobShadow>();
				if (_sm != null && _sm.ShadowObject != null) {
					_sm.ShadowObject.SetActive(true);
				}
			}

			// The timer is disposed here because it fires once per death. A null timer, as from an
			// early revive before any death timer was made, is accepted.
			if (pTimer != null) {
				pTimer.Dispose();
			}
		}

		private void HeroDataChangeHanlder(PlayerHeroData pData) {
			if (pData != null) {
				// Revives early when the shared data shows the death time has already passed,
				// without waiting for the timer.
				if (pData.GetHeroInfoByID(BuildingHeroStorage) != null && pData.GetHeroInfoByID(BuildingHeroStorage).DeathEndTime <= Time.GetCurrentTimeStampSec()) {
					ReviveHero(timer);
				}
			}
		}
	}
}
