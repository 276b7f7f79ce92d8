/*
 * A fight club base building whose maximum health can be raised before battle and whose hits
 * update both its own health and the shared battle data. Every instance reports itself attackable,
 * so each hit refreshes the shared health entry and requests a scheduled notification.
 */
using System;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using UnityEngine;

namespace JALVEDOR.CCMafia.FightClub
{
	public class FightClubBuildingEntity : BattleBuildingEntity
	{
		public FightClubBuildingEntity(int pIndexId, Buildings.BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel,
			Point2D pTopLeftCoord, GameObject pInstantiatedObject)
		: base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
		{
		}
		
		public override bool IsAttackableBuilding()
		{
			return true;
		}

		/// <summary>
		/// MaxHealth only grows: from 500, an amount of 800 gives 800, while 300 keeps 500. Health
		/// is then refilled, and a new shared entry replaces the one at IndexId.
		/// </summary>
		public void SetBaseHP(float pHpAmount)
		{
			MaxHealth = Mathf.Max(MaxHealth, pHpAmount);
			RefillHealth();
			
			BuildingSharedBattleData newData = new BuildingSharedBattleData(CurrentHealth, MaxHealth, SceneObject.transform);
			this.battleSharedData.BuildingData[IndexId] = newData;
			this.battleSharedDataContainer.ScheduledNotificationRequested = true;
		}

		public override void ReceiveDamage(Damage pDamage)
		{
			if(IsDestroyed)
				return;

			DefendableBuildingLevelData levelData = GameData.Instance.BuildingData.GetBuildingLevelData(EntityData.ID, Level) as DefendableBuildingLevelData;
			
			if(!battleSettingsData.IsDefendingBuildingInvincible)
			{
				CurrentHealth -= pDamage.GetAmount(levelData.Defense.Type, DamageAbsorption);
			}
							
			// An overkill hit lands on exactly 0, and the early return above stops a destroyed
			// building from being removed twice.
			CurrentHealth = Mathf.Clamp(CurrentHealth, 0.0f, MaxHealth);
			
			if(Graphics.EffectPlayer != null)
			{
				Graphics.EffectPlayer.OnBuildingReceiveDamage();
			}
			
			if(IsDestroyed)
			{
				CurrentGrid.RemoveGridEntity(this);
				OnBuildingDestroyed();
			}
			
			if(IsAttackableBuilding())
			{
				battleSharedData.BuildingData[IndexId].Health = CurrentHealth;
				battleSharedDataContainer.ScheduledNotificationRequested = true;
			}

			OnEntityWasHit(pDamage);
		}
	}
}
