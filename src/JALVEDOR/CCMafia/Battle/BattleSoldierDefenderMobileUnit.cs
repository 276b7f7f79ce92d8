/*
 * Builds a defending soldier tied to its army camp building. The constructor picks a navigation
 * mode, creates a ranged navigation environment and registers the defender's states, two of which
 * receive the camp entity. StartUnit enters the waiting-orders state, and each Update runs the
 * base unit logic before stepping the state machine. ArmyCampBaseId is read from the camp's
 * IndexId.
 */
using System;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
	public class BattleSoldierDefenderMobileUnit : BattleSoldierMobileUnit
	{
		public BattleSoldierDefenderMobileUnit(BattleController pController,
		                                       GameObject pSceneObject,
		                                       Grid pGroundGrid,
		                                       BattleArmyCampBuildingEntity pArmyCampEntity,
		                                       int pSoldierType,
		                                       int pLevel)
		
				: base(pController, pSceneObject, pGroundGrid, pSoldierType, pLevel)
		{
			// Ground defenders use Defence mode and air units use Flying.
			NavGridEnvironment.Mode environmentMode = NavGridEnvironment.Mode.Defence;
			if ( this.MoveType == UnitType.Air ) {
				environmentMode = NavGridEnvironment.Mode.Flying;
			}
			this.navGridEnv = new RangedNavGridEnvironment(pGroundGrid, environmentMode, this.PathFollower.Speed, this.Range, this.DamagePerSecond);
			// This must be assigned before the states below, because the waiting-orders and
			// moving-to-unit states are constructed with BuildingEntity.
			this.BuildingEntity = pArmyCampEntity;
			
			// No building states are registered, so a defender waits, chases and hits units, or
			// passes through the idle, coma, dying and dead states.
			StateMachine.AddState((int)UnitStates.WAITING_ORDERS, new DefenderWaitingOrdersState(BuildingEntity, BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.DEAD, new UnitDeadState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.IDLE, new IdleState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.DYING, new UnitDyingState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.MOVING_TO_UNIT, new DefenderMovingToUnitState(BuildingEntity, BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.ATTACKING_UNIT, new UnitHittingUnitState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.COMA, new ComaState(BattleController, this, StateMachine));
		}

		#region BattleMobileUnit Overrides
		public override string DebugName {
			get { return "Defending Soldier " + SoldierData.Name; }
		}

		public BattleArmyCampBuildingEntity BuildingEntity { get; private set; }
		
		public override JALVEDOR.CCMafia.AI.NavGridEnvironment NavEnvironment {
			get { return this.navGridEnv; }
		}
        
        public override bool IsDefender {
            get { return true; }
        }

		public override int ArmyCampBaseId {
			// Requires the camp passed to the constructor to be non-null, since it is dereferenced
			// on every read.
			get { return BuildingEntity.IndexId; }
		}

		public override void StartUnit()
		{
			base.StartUnit();
			StateMachine.StartMachine((int)UnitStates.WAITING_ORDERS);
		}

		public override void Update()
		{
			base.Update();
			StateMachine.UpdateMachine();
		}
		#endregion
		
		#region PRIVATE
		private NavGridEnvironment navGridEnv;
		#endregion
	}
}
