/*
 * Chooses targets for a hero's skills. The public GatherTargets dispatches on target type: the
 * current target, the hero itself, or allies or enemies. Allies and enemies go to a private
 * overload that dispatches on the selection rule: all in range, random, closest or lowest health.
 * Each rule fetches candidates for one side from the unit and building managers, choosing the side
 * by comparing the request with the hero's IsDefender. Candidates land in three auxiliary lists
 * kept as fields and cleared on each call, so calls must not overlap. Results are appended to the
 * caller's list, which is not cleared here.
 */
using System.Collections.Generic;
using JALVEDOR.AI;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.Skill
{
	public class SkillTargetingHelper
	{
		private BattleMobileUnitManager unitManager;
		private BattleBuildingManager buildingManager;
		private BattleHeroMobileUnit heroUnit;
		
		/// <summary>
		/// These lists are reused across calls to avoid allocating new ones, so their contents are
		/// valid only during a single gather.
		/// </summary>
		private AStarList<AbstractBattleMobileUnit> auxiliarUnitList;
		private AStarList<BattleBuildingEntity> auxiliarBuildingList;
		private AStarList<IAttackableEntity> auxiliarGenericList;
		
		public SkillTargetingHelper(BattleController pController, BattleHeroMobileUnit pHerounit)
		{
			this.heroUnit = pHerounit;
			this.unitManager = pController.MobileUnitManager;
			this.buildingManager = pController.BuildingManager;
			
			// Initial array sizes very conservative to reduce garbage collection
			auxiliarUnitList = new AStarList<AbstractBattleMobileUnit>();
			auxiliarUnitList.Reserve(INITIAL_AUXILIAR_LIST_SIZE);
			auxiliarBuildingList = new AStarList<BattleBuildingEntity>();
			auxiliarBuildingList.Reserve(INITIAL_AUXILIAR_LIST_SIZE);
			auxiliarGenericList = new AStarList<IAttackableEntity>();
			auxiliarGenericList.Reserve(INITIAL_AUXILIAR_LIST_SIZE);
		}

		/// <summary>
		/// Returns true for an entity that may be targeted.
		/// </summary>
		public delegate bool SkillTargetValidator(IAttackableEntity pEntity);
		
		/// <summary>
		/// This is an instance field initializer, so it already holds 10 when the constructor body
		/// reserves the lists.
		/// </summary>
		private int INITIAL_AUXILIAR_LIST_SIZE = 10;
		
		public void GatherTargets( List<IAttackableEntity> pTargetListOutput,
		                           HeroSkillTargetType pTargetType,
		                           HeroSkillTargetSelection pTargetSelection,
		                           int pTargetCount,
		                           int pRange,
		                           IAttackableEntity pTarget,
		                           SkillTargetValidator pTargetValidator)
		{
			switch (pTargetType)
			{
			case HeroSkillTargetType.ActualTarget:
				// A missing target, or one rejected by the validator, adds nothing.
				if ( pTarget != null && pTargetValidator(pTarget) ) {
					pTargetListOutput.Add(pTarget);
				}
				break;
				
			case HeroSkillTargetType.Itself:
				// The hero itself is added without consulting the validator.
				pTargetListOutput.Add(heroUnit);
				break;
				
			case HeroSkillTargetType.Allies:
				// Allies passes true and Enemies passes false as pIsAlly; a target type with no
				// case adds nothing.
				GatherTargets(pTargetListOutput, pTargetSelection, pTargetCount, pRange, true, pTargetValidator);
				break;
				
			case HeroSkillTargetType.Enemies:
				GatherTargets(pTargetListOutput, pTargetSelection, pTargetCount, pRange, false, pTargetValidator);
				break;
			}
		}
		
		private void GatherTargets( List<IAttackableEntity> pTargetListOutput,
		                            HeroSkillTargetSelection pTargetSelection,
		                            int pTargetCount,
		                            int pRange,
		                            bool pIsAllies,
		                            SkillTargetValidator pTargetValidator)
		{
			
			// All and Any return while Closest and LowestHP break, which ends the method the same
			// way; a selection with no case adds nothing.
			switch (pTargetSelection)
			{
			case HeroSkillTargetSelection.All:
				GatherAllTargetsInRange(pTargetListOutput, pRange, pIsAllies, pTargetValidator);
				return;

			case HeroSkillTargetSelection.Any:
				GatherRandomUnits(pTargetListOutput, pTargetCount, pRange, pIsAllies, pTargetValidator);
				return;

			case HeroSkillTargetSelection.Closest:
				// Closest adds at most one entity.
				IAttackableEntity target = GatherClosestUnit(pRange, pIsAllies, pTargetValidator);
				if ( target != null ) {
					pTargetListOutput.Add(target);
                }
				break;
				
			case HeroSkillTargetSelection.LowestHP:
				GatherUnitsWithLowestHP(pTargetListOutput, pRange, pTargetCount, pIsAllies, pTargetValidator);
				break;
			}
		}
		
		/// <summary>
		/// Returns the nearest of the best soldier, hero and building on the chosen side, or null
		/// if none is within pRange. Ties keep the earlier candidate in the order soldier, then
		/// hero, then building.
		/// </summary>
		private IAttackableEntity GatherClosestUnit(int pRange, bool pIsAlly, SkillTargetValidator pTargetValidator)
		{
			IAttackableEntity entity = null;			
			float shortestDistance = float.MaxValue;
			
			AbstractBattleMobileUnit closestHero = null;
			float closestHeroDistance = float.MaxValue;
			
			AbstractBattleMobileUnit closestSoldier = null;
			float closetSoldiertDistance = float.MaxValue;
			
			BattleBuildingEntity closestBuilding = null;
			float closestBuildingDistance = float.MaxValue;
			
			// Defender-side candidates are used for allies of a defending hero or enemies of an
			// attacking hero; every other combination reads the attacker side.
			if ( (pIsAlly && heroUnit.IsDefender) ||
			     (!pIsAlly && !heroUnit.IsDefender) )
			{
				// Each manager reports the distance to its closest candidate through an out
				// parameter, which replaces the MaxValue set above.
				closestHero = unitManager.GetClosestDefenderHero(heroUnit.CurrentPosition, heroUnit.AttackTargetType, out closestHeroDistance);
				closestSoldier = unitManager.GetClosestDefenderSoldier(heroUnit.CurrentPosition, heroUnit.AttackTargetType, out closetSoldiertDistance);
				closestBuilding = buildingManager.GetClosestDefenderBuilding(heroUnit.CurrentPosition, out closestBuildingDistance);
				
				// In this branch the closest defender building is dropped when pTargetValidator
				// rejects it.
				if ( !pTargetValidator(closestBuilding) ) {
					closestBuilding = null;
				}
			} else {
				closestHero = unitManager.GetClosestAttackerHero(heroUnit.CurrentPosition, heroUnit.AttackTargetType, out closestHeroDistance);
				closestSoldier = unitManager.GetClosestAttackerSoldier(heroUnit.CurrentPosition, heroUnit.AttackTargetType, out closetSoldiertDistance);
				closestBuilding = buildingManager.GetClosestAttackerBuilding(heroUnit.CurrentPosition, out closestBuildingDistance);
			}
			
			// Set Suldier
			if ( (closestSoldier != null) && (closetSoldiertDistance < shortestDistance) ) {
				// Example: soldier at 16, hero at 9, building at 9. The hero replaces the soldier,
				// and the building, not strictly nearer, does not replace the hero.
				entity = closestSoldier;
				shortestDistance = closetSoldiertDistance;
			}
			
			// Set Hero
			if ( (closestHero != null) && (closestHeroDistance < shortestDistance) ) {
				entity = closestHero;
				shortestDistance = closestHeroDistance;
			}
			
			// Set building
			if ( (closestBuilding != null) && (closestBuildingDistance < shortestDistance) ) {
				entity = closestBuilding;
				shortestDistance = closestBuildingDistance;
				
			}
			
			// The distances are squared; as in the other selections, the range bound is exclusive.
			if ( shortestDistance >= pRange * pRange ) {
				// Example: pRange 3 gives a bound of 9, so an entity at squared distance 9 is
				// dropped and one at 8.9 is kept. When no candidate was found, the MaxValue left
				// in place also clears the result.
				entity = null;
			}
			
			return entity;
		}
		
		private void GatherAllTargetsInRange(List<IAttackableEntity> pTargetListOutput, int pRange, bool pIsAlly, SkillTargetValidator pTargetValidator)
		{
			auxiliarUnitList.Clear();
			auxiliarBuildingList.Clear();
			
			if ( (pIsAlly && heroUnit.IsDefender) ||
			     (!pIsAlly && !heroUnit.IsDefender) )
			{
				unitManager.GetDefendersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
				buildingManager.GetDefenderBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);
			} else {
				unitManager.GetAttackersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
				buildingManager.GetAttackerBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);
			}
			
			// Units are appended first, followed by the buildings that pass pTargetValidator.
			CopyUnits(auxiliarUnitList, pTargetListOutput);
			RemoveInvalidBuildingTargets(auxiliarBuildingList, pTargetValidator);
			CopyBuildings(auxiliarBuildingList, pTargetListOutput);
		}

		private void RemoveInvalidBuildingTargets(AStarList<BattleBuildingEntity> pBuildingsList, SkillTargetValidator pTargetValidator)
		{
			for ( int i = 0; i < pBuildingsList.Count; )
			{
				// The index advances only when the entry is kept, because after a removal position
				// i holds a different entry that still needs testing.
				if ( !pTargetValidator(pBuildingsList[i]) )
				{
					pBuildingsList.RemoveAtIgnoreOrdering(i);
				}
				else
				{
					++i;
				}
			}
		}
		
		private void GatherRandomUnits(List<IAttackableEntity> pTargetListOutput, int pCount, int pRange, bool pIsAlly, SkillTargetValidator pTargetValidator)
		{
			auxiliarUnitList.Clear();
			auxiliarBuildingList.Clear();
			
			if ( (pIsAlly && heroUnit.IsDefender) ||
			     (!pIsAlly && !heroUnit.IsDefender) )
			{
				unitManager.GetDefendersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
				buildingManager.GetDefenderBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);
			} else {
				unitManager.GetAttackersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
				buildingManager.GetAttackerBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);
			}
			
			auxiliarGenericList.Clear();
			CopyUnits(auxiliarUnitList, auxiliarGenericList);
			RemoveInvalidBuildingTargets(auxiliarBuildingList, pTargetValidator);
			CopyBuildings(auxiliarBuildingList, auxiliarGenericList);
		
			// Picks without replacement, since each chosen entity is removed. With 5 candidates
			// and pCount 2, two distinct entities come out. With 2 candidates and pCount 5, both
			// come out in random order. A pCount of zero or less adds nothing.
			while ( pCount > 0 && auxiliarGenericList.Count > 0 )
			{
				// Unity's integer Random.Range excludes the upper bound, so the index stays inside
				// the list.
				int randomIndex = UnityEngine.Random.Range(0, auxiliarGenericList.Count);
				
				IAttackableEntity target = auxiliarGenericList[randomIndex];
				
				auxiliarGenericList.RemoveAtIgnoreOrdering(randomIndex);
				
				pTargetListOutput.Add(target);
				pCount -= 1;
			}
		}

		private void CopyUnits(AStarList<AbstractBattleMobileUnit> pUnitList, ICollection<IAttackableEntity> pOutput)
		{
			for ( int i = 0; i < pUnitList.Count; ++i ) {
				// Only widens the element type so units and buildings can share one
				// IAttackableEntity output.
				pOutput.Add( (IAttackableEntity)pUnitList[i]);
			}
		}
		
		private void CopyBuildings(AStarList<BattleBuildingEntity> pBuildingsList, ICollection<IAttackableEntity> pOutput)
		{
			for ( int i = 0; i < pBuildingsList.Count; ++i ) {
				pOutput.Add( (IAttackableEntity)pBuildingsList[i]);
			}
		}

		private static int CompareByCurrentHealth(IAttackableEntity pA, IAttackableEntity pB)
		{
			// Orders by ascending current health using float comparison.
			return pA.CurrentHealth.CompareTo(pB.CurrentHealth);
		}

		/// <summary>
		/// Appends up to pCount candidates in range with the lowest current health, in ascending
		/// order. Example: health 50, 10, 30 with pCount 2 appends 10 and 30.
		/// </summary>
		private void GatherUnitsWithLowestHP(List<IAttackableEntity> pTargetsOutput, int pRange, int pCount, bool pIsAlly, SkillTargetValidator pTargetValidator)
		{
			auxiliarUnitList.Clear();
			auxiliarBuildingList.Clear();
			
			// Same side rule as the other selections, written as one equality: allies of a
			// defender and enemies of an attacker both read the defender lists.
			if ( pIsAlly == heroUnit.IsDefender )
			{
				unitManager.GetDefendersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
				buildingManager.GetDefenderBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);
			} else {
				unitManager.GetAttackersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
				buildingManager.GetAttackerBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);
			}
			
			auxiliarGenericList.Clear();
			CopyUnits(auxiliarUnitList, auxiliarGenericList);
			RemoveInvalidBuildingTargets(auxiliarBuildingList, pTargetValidator);
			CopyBuildings(auxiliarBuildingList, auxiliarGenericList);
			
			// Entities with equal health can come out in any order.
			while ( pCount > 0 && auxiliarGenericList.Count > 0 ) {
				// Each pass scans the remaining candidates for the lowest health and moves it to
				// the output, so the cost grows with the number of candidates times pCount.
				int lowestIndex = 0;
				for ( int i = 1; i < auxiliarGenericList.Count; ++i ) {
					if ( CompareByCurrentHealth(auxiliarGenericList[i], auxiliarGenericList[lowestIndex]) < 0 ) {
						lowestIndex = i;
					}
				}
				pTargetsOutput.Add(auxiliarGenericList[lowestIndex]);
				// Removing the picked entry keeps it from being chosen again in a later pass.
				auxiliarGenericList.RemoveAtIgnoreOrdering(lowestIndex);
				pCount -= 1;
			}
		}
	}
}
