/*
 * Accumulates a factory's resource over time up to its level's storage limit. It reports the
 * moment the stored share first reaches 5 % and raises a collection-request notification when the
 * ready widget is clicked or the building is picked up. The level data array is read once in the
 * constructor and indexed by the current level.
 */
using UnityEngine;
using JALVEDOR.Core;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Sessions;

namespace JALVEDOR.CCMafia.Buildings {
	public class PlayerResourceFactoryBuildingEntity : PlayerBuildingEntity {
		
		public float StoredAmount { get; private set; }
		
		private readonly float MINIMUM_STORED_PERCENTAGE = 0.05f;


		private MineBuildingLevelData[] factoryLevelData;
		private FactoryReadyToCollectNotificationGraphics readyToCollectGraphics;

		/* Methods */

		public PlayerResourceFactoryBuildingEntity(
		int pIndexId, 
		BuildingManager pBuildingMan, 
		BaseBuildingData pEntityData,
		int pLevel,
		int pRemainingUpgradeTime,
		Point2D pTopLeftCoord, 
		GameObject pInstantiatedObject,
		float pCurrentlyStoredAmount)
		: base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject) {
			factoryLevelData = BuildingDataBag.ExtractLevelInfo<MineBuildingLevelData>(pEntityData);
			
			StoredAmount = pCurrentlyStoredAmount;
		}
		
		public override void SetSceneObject(GameObject pSceneObject) {
			base.SetSceneObject(pSceneObject);
			readyToCollectGraphics = pSceneObject.GetComponent<FactoryReadyToCollectNotificationGraphics>();
			// Clicking the widget and picking the building both send the same collection request.
			// The component must exist on the scene object, because it is used without a null
			// check.
			readyToCollectGraphics.NotificationWidgetClicked += OnReadyToCollectGraphicsClicked;
			EntityInput.EntityPicked += OnReadyToCollectGraphicsClicked;
		}
		
		/* Handler */

		private void OnReadyToCollectGraphicsClicked() {
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Building.FACTORY_RESOURCES_COLLECTION_REQUEST", IndexId);
		}

		/* Properties */
		public bool IsGoldFactory { get { return EntityData.ID == (int)PlayerBuildingType.GoldFactory; } }
		public bool IsCrystalFactory { get { return EntityData.ID == (int)PlayerBuildingType.CrystalFactory; } }
		public bool IsReadyToCollect { get { return StoredPercentage >= MINIMUM_STORED_PERCENTAGE; } }

		public float StoredPercentage {
			get {
				// Fraction of the current level's capacity, for example 150 of 2000 gives 0.075. A
				// negative level gives 0.
				if (Level >= 0) {
					MineBuildingLevelData levelData = factoryLevelData[Level];
					return StoredAmount/levelData.StorageAmount;
				}
				return 0.0f;
			}
		}
		
		public void SetAmountAfterCollection(float pNewAmount) {
			StoredAmount = pNewAmount;
		}

		public void UpdateReadyToCollectGraphics(bool pShowIfCollectable) {
			if (readyToCollectGraphics != null) {
				readyToCollectGraphics.ShowNotification(pShowIfCollectable && IsReadyToCollect);
			}
		}
		
		/// <summary>
		/// Returns true only on the update where the building crosses into ready, not while it
		/// stays ready. Example: Productivity 1000 and a delta of 10 add 2.78, capped at
		/// StorageAmount.
		/// </summary>
		public bool Update(float pDeltaTime) {
			if (Level >= 0) {
				MineBuildingLevelData levelData = factoryLevelData[Level];
				bool wasReadyToCollect = IsReadyToCollect;
				float addAmount = levelData.Productivity * 0.000278f * pDeltaTime;
				if ((addAmount + StoredAmount) > levelData.StorageAmount) {
					StoredAmount = levelData.StorageAmount;
				} else {
					StoredAmount += addAmount;
				}
				return !wasReadyToCollect && IsReadyToCollect;
			}
			return false;
		}
	}
}
