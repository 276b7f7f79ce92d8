/*
 * Builds a defending hero tied to a hero base building. The building raises the hero's health once
 * at construction and its damage on every AttackPower read, and the waiting and moving states take
 * orders through that building. The constructor picks a pathfinding mode and registers seven
 * states, none for attacking buildings. StartUnit enters Deployed, and Update ticks the state
 * machine after the base update.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.StateMachine;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Battle
{
	//*******************************
	// WHEN YOU MAKE A CHANGE ON HERO DEFENSE, CONSIDER SAVING YOUR TIME AND RECYCLE YOUR WORK BY MAking THE METHODS GENERIC IN BattleHeroMobileUnit
    public class BattleHeroDefenderMobileUnit : BattleHeroMobileUnit
    {
        private NavGridEnvironment navGridEnv;

        public BattleHeroDefenderMobileUnit(BattleController pController, GameObject pSceneObject, Grid pGroundGrid, BattleHeroBaseBuildingEntity pHeroBaseEntity,
                                            int pHeroType, int pIndexID, int pLevel, int pSkillLevel, int pTalentId)
                                            : base(pController, pSceneObject, pGroundGrid, pHeroType, pIndexID, pLevel, pSkillLevel, pTalentId)
        {
            // This is set first because the health bonus below and the Deployed and MovingToUnit
            // states all read this building, so it must not be null.
            BuildingEntity = pHeroBaseEntity;
            // Ground heroes use Defence mode and air heroes use Flying. The environment gets the
            // same speed, range and DPS inputs as the attacker variant.
            var navModel = NavGridEnvironment.Mode.Defence;
            if (MoveType == UnitType.Air)
            {
                navModel = NavGridEnvironment.Mode.Flying;
            }
            navGridEnv = new RangedNavGridEnvironment(pGroundGrid, navModel, pathFollower.Speed, Range, DamagePerSecond);

            // Increase HP based on buliding.
            float percentageIncrease = 1 + (BuildingEntity.HeroHealthBonusPercent / 100.0f);
            // Example: a HeroHealthBonusPercent of 25 gives a factor of 1.25, turning a MaxHealth
            // of 800 into 1000. Health is refilled only after the maximum has been raised.
            this.MaxHealth *= percentageIncrease;
            this.RefillHealth();

            
            // Deployed uses a waiting state bound to the base building instead of the attacker's
            // deployed state.
            StateMachine.AddState((int)SHStateId.Deployed, new DefenderWaitingOrdersState(BuildingEntity, BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.Dead, new UnitDeadState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.Idle, new IdleState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.Dying, new UnitDyingState(BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.MovingToUnit, new DefenderMovingToUnitState(BuildingEntity, BattleController, this, StateMachine));
            StateMachine.AddState((int)SHStateId.HittingUnit, new UnitHittingUnitState(BattleController, this, StateMachine));
			StateMachine.AddState((int)SHStateId.Coma, new ComaState(BattleController, this, StateMachine)); 
        }

		public override string DebugName 
		{
			get { 
				return "Defending Hero "+HeroData.Name;
			}
		}

        public BattleHeroBaseBuildingEntity BuildingEntity
        {
            get; private set;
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
            get { return true; }
        }

        public override void StartUnit()
        {
            base.StartUnit();

            StateMachine.StartMachine((int)SHStateId.Deployed);
        }

        public override void Update()
        {
            base.Update();

            StateMachine.UpdateMachine();
        }

        public override float AttackPower
        {
            get
            {
                // The bonus is recomputed on every read, so a change to the building's bonus
                // applies to the next attack. Example: a bonus of 50 and a base power of 80 give
                // 80 * 1.5 = 120.
                float percentageIncrease = 1 + (BuildingEntity.HeroDamageBonusPercent / 100.0f);
                return base.AttackPower * percentageIncrease;
            }
        }
    }
}
