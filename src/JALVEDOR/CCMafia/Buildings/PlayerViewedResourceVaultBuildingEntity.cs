/*
 * Shows a vault's fill level without movement or input support. Capacity is read from the level
 * data at construction, the stored amount comes from the caller, and neither changes afterwards.
 * The fill ratio is passed to the fullness visualisation once a scene object is set.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Sessions;

namespace JALVEDOR.CCMafia.Buildings
{
    public class PlayerViewedResourceVaultBuildingEntity : BuildingEntity
    {
        public float StorageAmount { get; private set; }
        
        public PlayerViewedResourceVaultBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, int pStorage, Point2D pTopLeftCoord, GameObject pInstantiatedObject)
            : base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            StorageBuildingLevelData[] levelData = BuildingDataBag.ExtractLevelInfo<StorageBuildingLevelData>(pEntityData);
            // Capacity is fixed from the level at construction; a later change to Level does not
            // update it.
            StorageAmount = levelData[Level].StorageAmount;
            StoredAmount = pStorage;
        }

        public float StoredAmount { get; private set; }

        public bool IsGoldVault { get { return EntityData.ID == (int)PlayerBuildingType.GoldVault; } }
        public bool IsCrystalVault { get { return EntityData.ID == (int)PlayerBuildingType.CrystalVault; } }

        public override void SetSceneObject(GameObject pSceneObject)
        {
            base.SetSceneObject(pSceneObject);
            UpdateGraphics();
        }

        private void UpdateGraphics()
        {
            if (SceneObject != null)
            {
                ResourceBuildingFullnessVisualization visualization = SceneObject.GetComponent<ResourceBuildingFullnessVisualization>();
                // Skipped when the visualisation is missing or disabled, the level is negative, or
                // capacity is 0. Example: 300 stored of 1200 gives 0.25.
                if (visualization != null && visualization.enabled && Level >= 0 && StorageAmount != 0)
                {
                    visualization.NotifyFullnessChanged(StoredAmount / StorageAmount);
                }
            }
        }
    }
}
