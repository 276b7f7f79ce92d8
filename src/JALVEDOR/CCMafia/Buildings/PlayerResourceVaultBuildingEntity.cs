/*
 * Holds a whole-number amount of a resource, capped at the current level's capacity. The add and
 * set methods return the part that did not fit, and every change to the stored amount refreshes
 * the building's fullness visualisation.
 */
using UnityEngine;
using JALVEDOR.Core;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Sessions;

namespace JALVEDOR.CCMafia.Buildings {
	public class PlayerResourceVaultBuildingEntity : PlayerBuildingEntity {

		/* Fields */
		private StorageBuildingLevelData[] storageLevelData;

		public int StoredAmount {
			get { return storedAmount; }
			private set {
				storedAmount = value;
				// Every assignment, including the one in the constructor, pushes the new fill
				// ratio to the visualisation.
				UpdateGraphics();
			}
		}

		private int storedAmount;

		/* Methods */

		public PlayerResourceVaultBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, int pRemainingUpgradeTime, Point2D pTopLeftCoord, GameObject pInstantiatedObject)
		: base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject) {
			storageLevelData = BuildingDataBag.ExtractLevelInfo<StorageBuildingLevelData>(pEntityData);
			StoredAmount = 0;
		}

		public int StorageAmount {
			get { return storageLevelData[Level].StorageAmount; }
		}
		
		public bool IsGoldVault { get { return EntityData.ID == (int)PlayerBuildingType.GoldVault; } }
		public bool IsCrystalVault { get { return EntityData.ID == (int)PlayerBuildingType.CrystalVault; } }

		/// <summary>
		/// Returns the overflow. Example: capacity 1000 and 900 stored. Adding 50 stores 950 and
		/// returns 0, while adding 150 fills to 1000 and returns 50.
		/// </summary>
		public int AddContent(int pValueToAdd) {
			if (StorageAmount - StoredAmount > pValueToAdd) {
				StoredAmount += pValueToAdd;
				pValueToAdd = 0;
			} else {
				pValueToAdd -= (StorageAmount - StoredAmount);
				StoredAmount = StorageAmount;
			}

			return pValueToAdd;
		}

		/// <summary>
		/// Replaces the stored value and returns the excess beyond capacity. Example: capacity
		/// 1000, a value of 1200 stores 1000 and returns 200.
		/// </summary>
		public int SetContent(int pValue) {
			if (StorageAmount > pValue) {
				StoredAmount = pValue;
				pValue = 0;
			} else {
				pValue -= StorageAmount;
				StoredAmount = StorageAmount;
			}

			return pValue;
		}

		public override void SetSceneObject(GameObject pSceneObject) {
			base.SetSceneObject(pSceneObject);
			UpdateGraphics();
		}

		public void UpdateGraphics() {
			if (SceneObject != null) {
				ResourceBuildingFullnessVisualization visualization = SceneObject.GetComponent<ResourceBuildingFullnessVisualization>();
				// Skipped when the component is missing or disabled, the level is negative, or
				// capacity is 0. The last check keeps the ratio from dividing by zero.
				if (visualization != null && visualization.enabled && Level >= 0 && StorageAmount != 0) {
					visualization.NotifyFullnessChanged((float)StoredAmount / (float)StorageAmount);
				}
			}
		}
	}
}
