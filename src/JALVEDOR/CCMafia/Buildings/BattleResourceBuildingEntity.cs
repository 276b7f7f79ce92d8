/*
 * Resource storage building during battle that pays out loot as it takes damage. The lootable
 * total is the stored amount times LootScale. Each hit hands over a share proportional to damage
 * over max health, drawn from a remaining pool. The share is reported through ResourceStolen and
 * the building's effects player. Setting LootScale refills the pool, so it has to be set before
 * any hit lands.
 */
using System;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BattleResourceBuildingEntity : BattleBuildingEntity
	{
        public int StoredAmount { get; private set; }
        public int StorageAmount { get; private set; }
        public float LootScale
        {
            get { return this.lootScale; }
            set
            {
                this.lootScale = value;
                // The refill uses the new scale: 1000 stored at scale 0.5 gives a pool of 500,
                // discarding what was already taken.
                this.remainingLoot = this.MaxLootableAmount;
            }
        }
        /// <summary>
        /// Math.Round rounds a midpoint to even: 5 stored at scale 0.5 gives 2.5, which becomes 2.
        /// </summary>
        public int MaxLootableAmount { get { return (int)Math.Round(this.StoredAmount * LootScale); } }
        public ResourceType TypeOfResource { get; private set; }

        public event ResourceStolenCallBack ResourceStolen;

        private const float MISSION_LOOT_SCALE = 1f;

        private int remainingLoot;
        private float lootScale = MISSION_LOOT_SCALE;


        public BattleResourceBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject, int pStorage) : base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            this.StoredAmount = pStorage;

            StorageBuildingLevelData storageBuildingLevel = GameData.Instance.BuildingData.GetBuildingLevelData(pEntityData.ID, pLevel) as StorageBuildingLevelData;
            // Non-storage level data leaves StorageAmount at 0, which SetSceneObject shows as
            // empty rather than dividing by zero.
            if (storageBuildingLevel != null)
            {
                this.StorageAmount = storageBuildingLevel.StorageAmount;
            }

            this.LootScale = MISSION_LOOT_SCALE;

            // Any other ID leaves TypeOfResource at its default value.
            if (this.EntityData.ID == 4 || this.EntityData.ID == 6)
            {
                this.TypeOfResource = ResourceType.Gold;
            }
            else if (this.EntityData.ID == 5 || this.EntityData.ID == 7)
            {
                this.TypeOfResource = ResourceType.Crystal;
            }

            this.remainingLoot = this.MaxLootableAmount;
        }

        public override void SetSceneObject(GameObject pSceneObject)
        {
            base.SetSceneObject(pSceneObject);
            this.UpdateFullnessVisualization(this.StorageAmount > 0 ? (float)StoredAmount / (float)StorageAmount : 0.0f);
        }

        private void UpdateFullnessVisualization(float percent)
        {
            ResourceBuildingFullnessVisualization visualization = this.SceneObject.GetComponent<ResourceBuildingFullnessVisualization>();
            if(visualization != null && visualization.enabled)
            {
                visualization.NotifyFullnessChanged(percent);
            }
        }

        public override void ReceiveDamage(Damage pDamage)
        {
            DefendableBuildingLevelData levelData = GameData.Instance.BuildingData.GetBuildingLevelData(this.EntityData.ID, this.Level) as DefendableBuildingLevelData;
            // Loot is taken before base applies the damage, so CurrentHealth still holds the
            // pre-hit value for the killing-blow check.
            this.CalculateStolenResources(pDamage.GetAmount(levelData.Defense.Type, 1f));
            base.ReceiveDamage(pDamage);
        }

        private void CalculateStolenResources(float amountOfDamage)
        {
            if(!this.IsDestroyed)
            {
                // Example: 1000 lootable, 250 damage and 1000 max health give a share of 250.
                int maxObtainAmount = (int)Mathf.RoundToInt(this.MaxLootableAmount * (amountOfDamage / this.MaxHealth));

                // A killing blow takes everything left, so rounding leftovers are not lost.
                // Otherwise the share is capped at what remains.
                if (amountOfDamage >= this.CurrentHealth || maxObtainAmount > this.remainingLoot)
                {
                    maxObtainAmount = this.remainingLoot;
                }
                this.remainingLoot -= maxObtainAmount;

                // The event fires even when the share rounds to 0.
                if (this.ResourceStolen != null)
                {
                    this.ResourceStolen(this.IndexId, this.TypeOfResource, maxObtainAmount);
                }

                ResourceBuildingEffectsPlayer effectPlayer = this.SceneObject.GetComponent<ResourceBuildingEffectsPlayer>();
                if(effectPlayer)
                {
                    effectPlayer.OnResourceStolen(maxObtainAmount, MaxLootableAmount);
                }
            }
        }

        public delegate void ResourceStolenCallBack(int indexId, ResourceType resourceType, int resourceAmount);
	}
}
