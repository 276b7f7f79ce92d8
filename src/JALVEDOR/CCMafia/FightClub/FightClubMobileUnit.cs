/*
 * A hero unit for fight club battles, built on the shared battle hero unit. Its constructor scales
 * maximum health, runs talent initialization, refills health to the new maximum, builds a ranged
 * navigation environment and registers the state machine's states. Deployment, building hits and
 * moving to buildings use fight club specific states. StartUnit starts the machine at state 0, and
 * each Update advances it after the base update. Target heroes and an initial waypoint are passed
 * in through the deployed and moving-to-building states.
 */
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.FightClub
{
    public class FightClubMobileUnit : BattleHeroMobileUnit
    {
        private NavGridEnvironment navGridEnv;
        private bool isDefender;
        
        public FightClubMobileUnit(BattleController pController, GameObject pSceneObject, Grid pGroundGrid, int pHeroType, int pUniqueIndexId, int pLevel, int pSkillLevel, int pTalentId,
                                    BattleBuildingEntity pTargetBuilding, FightClubConsts.Team pTeam)
            : base(pController, pSceneObject, pGroundGrid, pHeroType, pUniqueIndexId, pLevel, pSkillLevel, pTalentId)
        {
            // The team decides only IsDefender; both teams get the same states.
            this.isDefender = pTeam == FightClubConsts.Team.Defender;
            this.MaxHealth *= FightClubConsts.HERO_HEALTH_MULTIPLIER; // double all hero's health
            
            this.TalentController.TalentProcessor.CheckOnInitialization();
            // Refilled after the multiplier so current health starts at the raised maximum.
            RefillHealth();
            
            NavGridEnvironment.Mode mode = NavGridEnvironment.Mode.Attack;
            // Air units use Flying navigation; all others use Attack.
            if (this.MoveType == UnitType.Air)
            {
                mode = NavGridEnvironment.Mode.Flying;
            }
            // Speed, range and damage per second are read from the base unit, so the environment
            // is built after base construction.
            this.navGridEnv = new RangedNavGridEnvironment(pGroundGrid, mode, this.pathFollower.Speed, this.Range, this.DamagePerSecond);
            
            // Each state is keyed by the integer value of its AttackerState member, and only the
            // deployed state receives the target building.
            this.StateMachine.AddState((int)BattleState.AttackerState.Deployed, new FightClubUnitDeployedState(
                    BattleController,
                    this,
                    this.StateMachine,
                    pTargetBuilding));
            this.StateMachine.AddState((int)BattleState.AttackerState.Dead, new UnitDeadState(
                    BattleController,
                    this,
                    this.StateMachine));
            this.StateMachine.AddState((int)BattleState.AttackerState.Idle, new IdleState(
                    BattleController,
                    this,
                    this.StateMachine));
            this.StateMachine.AddState((int)BattleState.AttackerState.Dying, new UnitDyingState(
                    BattleController,
                    this,
                    this.StateMachine));
            this.StateMachine.AddState((int)BattleState.AttackerState.AttackingBuilding, new FightClubUnitHittingBuildingState(
                    BattleController,
                    this,
                    this.StateMachine));
            this.StateMachine.AddState((int)BattleState.AttackerState.MovingToBuilding, new FightClubMovingToBuildingState(
                    BattleController,
                    this,
                    this.StateMachine));
            this.StateMachine.AddState((int)BattleState.AttackerState.AttackingUnit, new UnitHittingUnitState(
                    BattleController,
                    this,
                    this.StateMachine));
            this.StateMachine.AddState((int)BattleState.AttackerState.MovingToUnit, new UnitMovingToUnitState(
                    BattleController,
                    this,
                    this.StateMachine));
            this.StateMachine.AddState((int)BattleState.AttackerState.MovingToWaypoint, new UnitMovingToWaypointState(
                    BattleController,
                    this,
                    this.StateMachine));
			this.StateMachine.AddState((int)BattleState.AttackerState.Coma, new ComaState(
					BattleController, 
					this,
					this.StateMachine));
        }
        
        public override string DebugName
        {
            get
            {
                return "Attacking Hero " + this.HeroData.Name;
            }
        }
        
        public override NavGridEnvironment NavEnvironment
        {
            get
            {
                return this.navGridEnv;
            }
        }

        public override bool IsDefender
        {
            get
            {
                return this.isDefender;
            }
        }
        
        /// <summary>
        /// The override is empty and does not call base; talent initialization here comes from the
        /// constructor's CheckOnInitialization call.
        /// </summary>
        protected override void CheckTalentInitialization()
        {
        }

        public override void StartUnit()
        {
            base.StartUnit();
            // Starts in the state keyed 0.
            this.StateMachine.StartMachine(0);
        }

        public override void Update()
        {
            base.Update();
            
            // The state machine advances after the base update on each call.
            this.StateMachine.UpdateMachine();
        }

        public void AddTargetHero(FightClubMobileUnit pHero)
        {
            // The casts succeed only if key 0 holds the Deployed state and key 1 the
            // MovingToBuilding state; the target hero is given to both.
            FightClubUnitDeployedState deployedState = (FightClubUnitDeployedState) this.StateMachine.GetState(0);
            deployedState.AddTargetHero(pHero);
            
            FightClubMovingToBuildingState moveToBuildingState = (FightClubMovingToBuildingState) this.StateMachine.GetState(1);
            moveToBuildingState.AddTargetHero(pHero);
        }

        public void InitTargetWaypoint(Point2D pWaypoint)
        {
            // Only the deployed state receives the waypoint.
            FightClubUnitDeployedState deployedState = (FightClubUnitDeployedState) this.StateMachine.GetState(0);
            deployedState.InitTargetWaypoint(pWaypoint);
        }
	}
}
