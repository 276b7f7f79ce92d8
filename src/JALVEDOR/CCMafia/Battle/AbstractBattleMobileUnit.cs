/*
 * Shared base for units that move and fight in battle, adding health, attack stats, coma handling
 * and stop requests on top of MobileUnit. Subclasses supply stats and attack behavior through the
 * abstract members, and the state machine must hold states under ids 500 and 600, because this
 * class switches to them by id. Stopping takes two steps: StartUnit subscribes to the animator's
 * loop event and RequestStopUnit sets a flag, then the next animation loop moves the unit to stand
 * and unsubscribes. Health changes are clamped to [0, MaxHealth] and pushed out through
 * UpdateSharedData, and attribute changes rescale path and animation speeds.
 */
using System;

using UnityEngine;
using JALVEDOR.CCMafia;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.CCMafia.Units;
using JALVEDOR.StateMachine;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.Battle
{
    public abstract class AbstractBattleMobileUnit : MobileUnit, IAttackableEntity, IAttackerEntity, IAttributeModifiableEntity, IComableEntity
    {
        /// <summary>
        /// Static counter shared by all units. Each constructor takes the current value and then
        /// increments it, so ids run 0, 1, 2 in construction order.
        /// </summary>
        private static int debugId = 0;

        private const int STATE_STAND = 500;
        private const int STATE_COMA = 600;

        #region Event Handling

        public event System.Action<AbstractBattleMobileUnit> MobileUnitKilled;
        public event EntityWasHit entityWasHitEvent;

        #endregion

        /// <summary>
        /// Moving speed is multiplied by these to get path-follower speed and rotation speed. A
        /// moving speed of 200 gives speed 2 and rotation speed 360.
        /// </summary>
        public const float MOVING_SPEED_MULTIPLIER		= 0.01f;
        public const float ROTATION_SPEED_MULTIPLIER	= 1.8f;
		
		/// <summary>
		/// Set by RequestStopUnit and cleared by StartUnit or by the next animation loop.
		/// </summary>
		protected bool stopUnitRequested;
		
		#region Shared Data
		
		protected BattleData battleSharedData;
		protected JALVEDOR.DC.DataContainer<BattleData> battleSharedDataContainer;
		
		#endregion


        #region Properties

        public virtual float CurrentHealth { get; protected set; }
        public float MaxHealth { get; protected set; }

        /// <summary>
        /// Alive means strictly positive health. UpdateHealth clamps at 0, so a lethal hit leaves
        /// exactly 0 and returns false.
        /// </summary>
        public virtual bool IsAlive { get { return CurrentHealth > 0f; } }

        /// <summary>
        /// Example: attack power 30 with an attack interval of 1.5 gives 20.
        /// </summary>
        public float DamagePerSecond { get { return AttackPower / AttackInterval; } }
        public virtual WeaponFireSync WeaponSync { get { return WeaponFireSync.NonSynchronized; } }

        #region AbstractBattleMobileUnit

        public abstract float BaseMaxHealth { get; }
        public abstract float Range { get; }
        public abstract float DamageAbsorption { get; }
        public abstract float AttackInterval { get; }

        public abstract UnitType MoveType { get; }
        public abstract UnitType AttackTargetType { get; }

        public abstract bool IsDefender { get; }

        public abstract NavGridEnvironment NavEnvironment { get; }

        public abstract float AttackPower { get; }
        public abstract AttackType AttackType { get; }
        public abstract DefenseType DefenseType { get; }

        public abstract IAttributeModifier AttributeModifier { get; }
        #endregion
        #endregion

        #region Fields

        public StateMachine<int> StateMachine { get; private set; }
        public MobileUnitDamageEffectPlayer DamagetEffectPlayer { get; private set; }
        public AttributeChangeEffectPlayer AttributeChangeEffectPlayer { get; private set; }
        public int DebugId { get; private set; }
        public BattleMobileUnitDebugLogger Logger { get; private set; }
        #endregion

        public AbstractBattleMobileUnit(GameObject pSceneObject, Grid pGroundGrid) : base(pSceneObject, pGroundGrid)
        {
            StateMachine = new StateMachine<int>();
            DamagetEffectPlayer = SceneObject.GetComponent<MobileUnitDamageEffectPlayer>();

            // The component is optional, so every use below checks for null first.
            if(DamagetEffectPlayer != null)
            {
                DamagetEffectPlayer.Init();
            }

            DebugId = debugId++;
            Logger = new BattleMobileUnitDebugLogger(this);
            
            // Initial Shared Data
            battleSharedDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData");
            battleSharedData = battleSharedDataContainer.Data;
        }

        #region IAttributeModifiableEntity Members
        /// <summary>
        /// Reads the abstract AttributeModifier, so it runs only when a subclass calls it, not from
        /// this constructor.
        /// </summary>
        protected virtual void InitializeAttributeModifierCallback()
        {
            AttributeChangeEffectPlayer = SceneObject.GetComponent<AttributeChangeEffectPlayer>();

            if(AttributeChangeEffectPlayer != null)
            {
                AttributeChangeEffectPlayer.Init(AttributeModifier);
            }
        }
        #endregion

        public virtual void Update()
        {
        }

        protected virtual void OnUnitKilled()
        {
            if (MobileUnitKilled != null)
            {
                MobileUnitKilled(this);
            }
        }

        public void ReceiveComaSpell(float pDuration)
        {
            IState currentState = StateMachine.CurrentState;

            // Dead or dying units ignore coma, so a coma can't pull them out of those states.
            if (!(currentState is UnitDeadState || currentState is UnitDyingState))
            {
                // The state under STATE_COMA is cast with as, so it must be a ComaState. Its
                // duration is set before the switch.
                ComaState comaState = StateMachine.GetState(STATE_COMA) as ComaState;
                comaState.MaxNextComaDuration = pDuration;

                StateMachine.ChangeToState(STATE_COMA);

                if (DamagetEffectPlayer != null)
                {
                    // The coma effect is played with the same duration as the spell.
                    DamagetEffectPlayer.PlayDamageEffect(DamageType.Coma, pDuration, Vector3.zero);
                }
            }
        }
		
		public void RequestStopUnit()
		{
			stopUnitRequested = true;
		}
		
		protected void OnEntityWasHit(Damage pDamage)
		{
			if(entityWasHitEvent != null)
			{
				entityWasHitEvent(pDamage);
			}
		}
		
		protected void OnAnimationLooped(JALVEDOR.Animation.MeshAnimation anim)
		{
			// Without a pending stop request, each loop does nothing and the subscription stays.
			if(stopUnitRequested)
			{
				IState currentState = StateMachine.CurrentState;

	            // Dead or dying units keep their state, but the request is still cleared and the
	            // handler unsubscribed.
	            if (!(currentState is UnitDeadState || currentState is UnitDyingState))
	            {
	                StateMachine.ChangeToState(STATE_STAND);
	            }
				stopUnitRequested = false;
				// After this, a later RequestStopUnit has no effect until StartUnit subscribes
				// again.
				MeshAnimator.AnimationLooped -= OnAnimationLooped;
			}
		}
		
		public virtual void StartUnit()
		{
			MeshAnimator.AnimationLooped += OnAnimationLooped;
			stopUnitRequested = false;
		}
		
		protected void PlayDamageEffect(DamageType pDamageType)
		{
			// ReferenceEquals compares the raw reference and skips Unity's overloaded equality,
			// which the constructor's != check uses.
			if(!ReferenceEquals(DamagetEffectPlayer, null))
			{
				DamagetEffectPlayer.PlayDamageEffect(pDamageType);
			}
		}
		
		protected override void WallTileEntered(Buildings.BuildingEntity pWall)
		{
			// Only ground units entering an intact wall get the base wall handling; other units
			// ignore the tile.
			bool wallIsNotDestroyed = Buildings.BattleBuildingEntity.IsIntactBattleWall(pWall);
			
			if (wallIsNotDestroyed && (MoveType == UnitType.Ground))
            {
                base.WallTileEntered(pWall);
            }
		}
		
		public abstract void HitTarget(IAttackableEntity pEntity);

        public abstract void ReceiveDamage(Damage pDamage);
        public abstract void HideUnit();
        public abstract void FacePoint( Point2D pPoint , System.Action pCallback );
        public abstract void UpdateSharedData();
        public abstract string DebugName { get; } 

        public virtual void Dispose()
        {
            // Subclasses that override this must call it so the state machine is disposed.
            StateMachine.Dispose();
        }

        public virtual void UpdateHealth( float pHealthDelta ) {
			// Example: with health 80 and max 100, a delta of +50 clamps to 100, and -200 clamps
			// to 0, which makes IsAlive false.
			float newHealth = CurrentHealth + pHealthDelta;
            CurrentHealth = Mathf.Clamp(newHealth, 0f, MaxHealth);
			UpdateSharedData();
		}
		
		public virtual void UpdateMaxHealth( float pMaxHealthDelta ) {
			// Example: with max 100 and health 80, a delta of -40 gives max 60 and pulls health
			// down to 60, while -150 floors both at 0.
			float newMaxHealth = MaxHealth + pMaxHealthDelta;
			
			MaxHealth = Mathf.Max(0f, newMaxHealth);
			CurrentHealth = Mathf.Clamp(CurrentHealth, 0f, MaxHealth);
			UpdateSharedData();
		}

        protected void AttributeUpdatedEventHandler(float pOldValue, float pNewValue, AttributeType pAttributeType, float pDuration)
        {
            switch (pAttributeType)
            {
                case AttributeType.AttackInterval:
                    // Attack animation speed scales by old/new interval: an interval going from 2
                    // to 1 doubles the factor, so attacks animate faster.
                    float animationSpeedFactor = MeshAnimator.GetAnimationSpeedFactor("Attack");
                    MeshAnimator.SetAnimationSpeedFactor("Attack", animationSpeedFactor * (pOldValue / pNewValue));

                    break;

                case AttributeType.MovingSpeed:
                    // Walk animation speed scales by new/old: moving speed going from 100 to 150
                    // multiplies the walk factor by 1.5.
                    PathFollower.Speed = pNewValue * MOVING_SPEED_MULTIPLIER;
                    PathFollower.RotationSpeed = pNewValue * ROTATION_SPEED_MULTIPLIER;

                    float movingAnimationSpeedFactor = MeshAnimator.GetAnimationSpeedFactor("Walk");
                    MeshAnimator.SetAnimationSpeedFactor("Walk", movingAnimationSpeedFactor * (pNewValue / pOldValue));
                    break;

                default:
                    break;
            }
        }

        public void RefillHealth()
        {
            // Unlike UpdateHealth, this does not call UpdateSharedData.
            CurrentHealth = MaxHealth;
        }
    }
}
