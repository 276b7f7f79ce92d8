/*
 * Builds an attacking hero. The constructor picks a pathfinding mode and registers the attacker's
 * states, StartUnit enters the Deployed state, and Update ticks the state machine each frame after
 * the base update. Unlike the defender variant, it registers states for moving to and hitting
 * buildings and needs no hero base building.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.StateMachine;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Battle
{
	//*******************************
	// DEPRECATED!!! ANY CHANGES ON HERO DEFENSE SHOULD BE MADE TO BattleHeroDefenderMobileUnit
    public class BattleHeroAttackerMobileUnit : BattleHeroMobileUnit
    {
        private NavGridEnvironment navGridEnv;

        public BattleHeroAttackerMobileUnit(BattleController pController, GameObject pSceneObject, Grid pGroundGrid,
                                            int pHeroType, int pUniqueIndexId, int pLevel, int pSkillLevel, int pTalentId)
                                            : base(pController, pSceneObject, pGroundGrid, pHeroType, pUniqueIndexId, pLevel, pSkillLevel, pTalentId)
        {
            // Ground heroes path in Attack mode and air heroes switch to Flying. In
            // RangedNavGridEnvironment, Flying skips the blocked-tile and diagonal filters and
            // accepts any start inside the grid.
            var navModel = NavGridEnvironment.Mode.Attack;
            if (MoveType == UnitType.Air)
            {
                navModel = NavGridEnvironment.Mode.Flying;
            }
            // The ranged environment treats a tile as the goal once its squared distance to the
            // target is below Range squared, so the hero stops at attack distance. Example: with
            // Range 3, a tile offset by (2, 2) gives 8 < 9, which counts as reached.
            navGridEnv = new RangedNavGridEnvironment(pGroundGrid, navModel, pathFollower.Speed, Range, DamagePerSecond);

            //Add states
            StateMachine.AddState((int)SHStateId.Deployed, new AttackingHeroDeployedState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.Dead, new UnitDeadState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.Idle, new IdleState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.Dying, new UnitDyingState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.HittingBuilding, new UnitHittingBuildingState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.MovingToBuilding, new UnitMovingToBuildingState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.HittingUnit, new UnitHittingUnitState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.MovingToUnit, new UnitMovingToUnitState(BattleController, this, StateMachine));
			StateMachine.AddState((int)SHStateId.Coma, new ComaState(BattleController, this, StateMachine));
        }

		public override string DebugName 
		{
			get { 
				return "Attacking Hero "+HeroData.Name;
			}
		}

        public override NavGridEnvironment NavEnvironment
        {
            get
            {
                return navGridEnv;
            }
        }

        public override bool IsDefender
        {
            get { return false; }
        }

        public override void StartUnit()
        {
            base.StartUnit();

            // The base start runs first, and the machine then begins in Deployed, which must be
            // one of the states registered in the constructor.
            StateMachine.StartMachine((int)SHStateId.Deployed);
        }

        public override void Update()
        {
            base.Update();

            // The state machine ticks after the base update in the same frame.
            StateMachine.UpdateMachine();
        }

        /// <summary>
        /// The empty body means entering a wall tile triggers nothing in this class.
        /// </summary>
        protected override void WallTileEntered(BuildingEntity wall)
        {

        }
    }
}
