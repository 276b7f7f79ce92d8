/*
 * Builds an attacking soldier on top of the shared soldier base. The constructor picks a
 * navigation mode from the soldier's movement type and creates a ranged navigation environment
 * from speed, range and damage per second. It then registers the attacker's states on the
 * inherited state machine. StartUnit enters the deployed state, and each Update runs the base unit
 * logic before stepping the state machine. The army camp id is supplied by the caller and only
 * stored and returned.
 */
using System;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Data;
using UnityEngine;
using JALVEDOR.CCMafia.Buildings;

namespace JALVEDOR.CCMafia.Battle
{
	public class BattleSoldierAttackerMobileUnit : BattleSoldierMobileUnit
	{
        public BattleSoldierAttackerMobileUnit(BattleController pController,
                                               GameObject pSceneObject,
		                                       Grid pGroundGrid,
		                                       int pSoldierType,
		                                       int pLevel,
		                                       int pArmyCampBaseId)
            
            : base(pController, pSceneObject, pGroundGrid, pSoldierType, pLevel)
		{
			// Ground attackers path in Attack mode and air units switch to Flying; MoveType is
			// already readable here because the base constructor has loaded SoldierData.
			NavGridEnvironment.Mode environmentMode = NavGridEnvironment.Mode.Attack;
			if ( this.MoveType == UnitType.Air ) {
				environmentMode = NavGridEnvironment.Mode.Flying;
			}
			// This runs after the base constructor has set PathFollower.Speed and SoldierData, so
			// the speed and Range handed to the environment are the soldier's configured values.
			this.navGridEnv = new RangedNavGridEnvironment(pGroundGrid, environmentMode, this.PathFollower.Speed, this.Range, this.DamagePerSecond);
			this.armyCampBaseId = pArmyCampBaseId;
			
			// Unlike defenders, attackers register the building states (moving to a building and
			// hitting it) and a deployed state in place of waiting orders.
			StateMachine.AddState((int)UnitStates.DEPLOYED_AS_ATTACKER, new AttackingSoldierDeployedState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.DEAD, new UnitDeadState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.IDLE, new IdleState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.DYING, new UnitDyingState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.ATTACKING_BUILDING, new UnitHittingBuildingState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.MOVING_TO_BUIDLING, new UnitMovingToBuildingState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.ATTACKING_UNIT, new UnitHittingUnitState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.MOVING_TO_UNIT, new UnitMovingToUnitState(BattleController, this, StateMachine));
			StateMachine.AddState((int)UnitStates.COMA, new ComaState(BattleController, this, StateMachine));
		}

		#region BattleMobileUnit Overrides
		public override string DebugName {
			get { return "Attacking Soldier " + SoldierData.Name; }
		}
		
		public override JALVEDOR.CCMafia.AI.NavGridEnvironment NavEnvironment {
			get { return this.navGridEnv; }
		}
        
        public override bool IsDefender {
            get { return false; }
        }

		public override int ArmyCampBaseId {
			get { return this.armyCampBaseId; }
		}

		public override void StartUnit()
		{
			base.StartUnit();
			// Deployed is the entry state, and it is entered only after base.StartUnit has run.
			StateMachine.StartMachine((int)UnitStates.DEPLOYED_AS_ATTACKER);
		}

		public override void Update()
		{
			base.Update();
			StateMachine.UpdateMachine();
		}
		#endregion
		
		#region AbstractBattleMobileUnit Overrides
		/// <summary>
		/// Attackers take no action when entering a wall tile.
		/// </summary>
		protected override void WallTileEntered(BuildingEntity wall)
		{ }
		#endregion
		
		#region PRIVATE
		private NavGridEnvironment navGridEnv;
		private int armyCampBaseId;
		#endregion
	}
}
