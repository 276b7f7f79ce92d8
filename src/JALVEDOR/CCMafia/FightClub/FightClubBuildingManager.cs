/*
 * Manages fight club buildings on the battle grid, where a team's only valid target is the base
 * that FightClubBattleController.GetOwnBase reports for that team. RegisterBaseBuilding places a
 * base and links its destruction to the controller's OnPreBattleEnd. OnBaseDestroyed plays effects
 * and drops the base from shared battle data. The range and closest-building queries scan every
 * building and keep only that undestroyed, destroyable, non-wall base.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using UnityEngine;

namespace JALVEDOR.CCMafia.FightClub
{
	public class FightClubBuildingManager : BattleBuildingManager
	{
		public FightClubBuildingManager(Grid pGrid, GameObject pParent, BattleController controller, BattleData battleData,
			DataContainer<BattleData> dataContainer) : base(pGrid, pParent, controller, battleData, dataContainer) 
		{
		}
	
		public FightClubBuildingEntity RegisterBaseBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, 
			ushort pPosX, ushort pPosY, GameObject pSceneObject)
		{
			BaseBuildingData entityData = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
			FightClubBuildingEntity newEntity = new FightClubBuildingEntity(pIndexId, this, entityData,
				pLevel, new Point2D(pPosX - entityData.Lattice2, pPosY - entityData.Lattice2), pSceneObject);
			RegisterBuildingEntity(newEntity);
			newEntity.SceneObject.transform.parent = this.ParentObject.transform;

			OnBuildingCreated(newEntity);
			
			FightClubBattleController fightClubBattleController = this.battleController as FightClubBattleController;
			newEntity.BuildingDestroyed += fightClubBattleController.OnPreBattleEnd;
			
			return newEntity;
		}
		
		/// <summary>
		/// Effect and sound players are optional and skipped when null. Removing the entry and
		/// flagging a scheduled notification lets shared-data listeners see that the base is gone.
		/// </summary>
		public void OnBaseDestroyed(BattleBuildingEntity pBaseEntity)
		{
			if (pBaseEntity.Graphics.EffectPlayer != null)
			{
				pBaseEntity.Graphics.EffectPlayer.OnBuildingDestroyed();
			}

			if (pBaseEntity.Graphics.SoundFXPlayer != null)
			{
				pBaseEntity.Graphics.SoundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnDestroy);
			}

			OnBuildingDestroyed(pBaseEntity);
			
			if(pBaseEntity.IsAttackableBuilding())
			{
				this.battleSharedData.BuildingData.Remove(pBaseEntity.IndexId);
				this.battleSharedDataContainer.ScheduledNotificationRequested = true;
			}
			
			UpdateDestroyableBuilding(pBaseEntity);
		}
		
		/// <summary>
		/// Both team queries delegate to one search filtered by the named team.
		/// </summary>
		public override void GetDefenderBuildingsInRange(AbstractBattleMobileUnit pUnit, float pRange, 
			ICollection<BattleBuildingEntity> pOutputList)
		{
			GetTeamBuildingsInRange(pUnit, pRange, FightClubConsts.Team.Defender, pOutputList);
		}

		public override void GetAttackerBuildingsInRange(AbstractBattleMobileUnit pUnit, float pRange, 
			ICollection<BattleBuildingEntity> pOutputList)
		{
			GetTeamBuildingsInRange(pUnit, pRange, FightClubConsts.Team.Attacker, pOutputList);
		}
		
		private void GetTeamBuildingsInRange(AbstractBattleMobileUnit pUnit, float pRange, FightClubConsts.Team pTeam, 
			ICollection<BattleBuildingEntity> pOutputList)
		{
			// Squared once because GetClosestCorner reports a squared distance: a range of 5 is
			// compared with 25. A building exactly at the range fails the strict test.
			pRange *= pRange;

			// Search all non destroyed buildings that can be attacked/defended
			//  	and has enough distance between PC, and add them to the list.
			foreach (BuildingEntity entity in buildingsTable.Values)
			{
				int outMinSqrEdgeDistance;
				Rectangle adjustedNonWalkableArea = entity.NonWalkableArea;
				adjustedNonWalkableArea.TopLeft += entity.TopLeftCoords;
				BattleUtils.GetClosestCorner(pUnit.CurrentPosition, adjustedNonWalkableArea, out outMinSqrEdgeDistance);
				
				if (outMinSqrEdgeDistance < pRange)
				{
					BattleBuildingEntity thisEntity = entity as BattleBuildingEntity;
					FightClubBattleController thisBattleController = battleController as FightClubBattleController;
					
					bool isDestroyable = BattleUtils.IsDestroyable(thisEntity);
					// Only the base returned by GetOwnBase for pTeam can pass this test, so at
					// most that one building is added.
					bool isThisTeamsBase = thisEntity == thisBattleController.GetOwnBase(pTeam);
					
					bool isRightlyTeamDestroyable = !thisEntity.IsDestroyed && isDestroyable 
						&& !thisEntity.IsWall() && isThisTeamsBase;
					
					if (isRightlyTeamDestroyable)
					{
						pOutputList.Add(thisEntity);
					}
				}
			}
		}
		
		public override BattleBuildingEntity GetClosestDefenderBuilding(Point2D pPoint, out float pDistance)
		{
			return GetClosestBuildingOfTeam(pPoint, FightClubConsts.Team.Defender, out pDistance);
		}

		public override BattleBuildingEntity GetClosestAttackerBuilding(Point2D pPoint, out float pDistance)
		{
			return GetClosestBuildingOfTeam(pPoint, FightClubConsts.Team.Attacker, out pDistance);
		}
		
		private BattleBuildingEntity GetClosestBuildingOfTeam(Point2D pPoint, FightClubConsts.Team pTeam, out float pDistance)
		{ 
			BattleBuildingEntity closestBuildingToPoint = null;
			// With no qualifying building, null is returned and pDistance stays int.MaxValue.
			// Otherwise it holds the squared distance to the building returned.
			pDistance = int.MaxValue;

			foreach (BuildingEntity entity in buildingsTable.Values)
			{
				int minSqrDist;
				Rectangle adjustedNonWalkableArea = entity.NonWalkableArea;
				adjustedNonWalkableArea.TopLeft += entity.TopLeftCoords;
				BattleUtils.GetClosestCorner(pPoint, adjustedNonWalkableArea, out minSqrDist);
				
				// The distance test comes before the team filter, so a nearer building that does
				// not qualify never lowers pDistance.
				if(minSqrDist < pDistance)
				{
					BattleBuildingEntity thisEntity = entity as BattleBuildingEntity;
					FightClubBattleController thisBattleController = battleController as FightClubBattleController;
					
					bool isDestroyable = BattleUtils.IsDestroyable(thisEntity);
					bool isThisTeamsBase = thisEntity == thisBattleController.GetOwnBase(pTeam);
					
					bool isRightlyTeamDestroyable = !thisEntity.IsDestroyed && isDestroyable 
						&& !thisEntity.IsWall() && isThisTeamsBase;
					
					if (isRightlyTeamDestroyable)
					{
						pDistance = minSqrDist;
						closestBuildingToPoint = thisEntity;
					}
				}
			}
			
			return closestBuildingToPoint;
		}
	}
}
