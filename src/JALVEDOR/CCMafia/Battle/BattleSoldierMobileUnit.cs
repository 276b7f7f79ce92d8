/*
 * Shared base for attacking and defending soldiers. The constructor loads the soldier's data by
 * type and wraps its per-level stats in an attribute modifier. It also sets health, movement
 * speeds, the damage mediator and the battle settings. Attack power, absorption and attack
 * interval are read through the modifier on every access, so skill effects apply without
 * recomputing stored fields. Incoming damage flows through ReceiveDamage, which applies the
 * invincibility settings, clamps health, mirrors it into the battle shared data and triggers the
 * death visuals. HitTarget routes outgoing damage through the mediator.
 */
using System;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.Core;
using JALVEDOR.DC;
using JALVEDOR.StateMachine;
using JALVEDOR.UI;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
	public abstract class BattleSoldierMobileUnit : AbstractBattleMobileUnit
	{
		
		public BattleSoldierMobileUnit(BattleController pController,
		                               GameObject pSceneObject,
		                               Grid pGroundGrid,
		                               int pSoldierType,
		                               int pLevel)
                                       
				: base(pSceneObject, pGroundGrid)
		{
			// Level is set before the attribute provider is built because SoldierLevelData reads
			// both Level and SoldierData; the provider receives that level's data once.
			this.Level = pLevel;
			this.BattleController = pController;
			this.SoldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierType);
			this.genericAttributeModifier = new CCMafia.Skill.GenericAttributeModifier(
                new CCMafia.Skill.SoldierAtributeProvider(this.SoldierData, this.SoldierLevelData));
			// Called only after genericAttributeModifier exists, because the override subscribes
			// to its AttributeModified event.
			this.InitializeAttributeModifierCallback();
			
			this.CurrentHealth = SoldierLevelData.HP;
			this.MaxHealth = SoldierLevelData.HP;
			// Both speeds come from the same Move_Speed, each scaled by its own multiplier.
			this.PathFollower.Speed = SoldierData.Move_Speed * MOVING_SPEED_MULTIPLIER;
			this.PathFollower.RotationSpeed = SoldierData.Move_Speed * ROTATION_SPEED_MULTIPLIER;
			this.damageMediator = DamageMediatorFactory.GetMediator(this);
			
			// deathShader is static, so the shader lookup happens once and the result is shared by
			// every soldier.
			if ( deathShader == null ) {
				deathShader = Shader.Find("Custom/CC_UnitDeathScan");
			}

			DataContainer<BattleSettingsData> dataContainer = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
			this.battleSettingsData = dataContainer.Data;
		}
		
		#region BattleMobileUnit overrides
		public SoldierData SoldierData { get; private set; }
		public BattleController BattleController { get; protected set; }
        /// <summary>
        /// Levels are 1-based: level 1 reads LevelData[0], and level 0 or a level past the table is
        /// out of range.
        /// </summary>
        public SoldierLevelData SoldierLevelData { get { return SoldierData.LevelData[Level - 1]; } }
		
		public override float BaseMaxHealth { get { return SoldierLevelData.HP; } }
		public int Level { get; private set; }

		public override UnitType MoveType { get { return SoldierData.Move_Type; } }
		public override UnitType AttackTargetType { get { return SoldierData.Attack_Target; } }
        public override AttackType AttackType { get { return SoldierData.Attack_Type; } }
		public override DefenseType DefenseType { get { return SoldierData.Defense_Type; } }
		public override WeaponFireSync WeaponSync { get { return SoldierData.WeaponSynchronization; } }
		public override float AttackPower { get { return this.genericAttributeModifier.GetModifiedAttribute(Skill.AttributeType.AttackingPower); } }
		public override float DamageAbsorption { get { return this.genericAttributeModifier.GetModifiedAttribute(Skill.AttributeType.DamageAbsorption); ; } }
		/// <summary>
		/// The modified value is scaled by one thousandth, so an attribute of 1500 gives 1.5.
		/// </summary>
		public override float AttackInterval { get { return this.genericAttributeModifier.GetModifiedAttribute(Skill.AttributeType.AttackInterval) * 0.001f; } }
		public override Skill.IAttributeModifier AttributeModifier { get { return this.genericAttributeModifier; } }
		protected override void InitializeAttributeModifierCallback() {
			base.InitializeAttributeModifierCallback();
			this.genericAttributeModifier.AttributeModified += AttributeUpdatedEventHandler;
		}
		
		public override void Dispose()
		{
			// Stops and releases the path follower, then disposes the mediator, and only then runs
			// the base teardown.
			if ( this.pathFollower != null ) {
				this.pathFollower.Stop();
				this.pathFollower = null;
			}
			this.damageMediator.Dispose();
			base.Dispose();
		}
		
		public abstract int ArmyCampBaseId { get; }
		
		public override void Update()
		{
			base.Update();
			this.genericAttributeModifier.Update();
		}

        public override void UpdateSharedData()
        {
			// The first call creates this unit's entry with the soldier id, transform and an
			// attacker flag; later calls only refresh the two health values.
			if ( battleSharedData.SoldierData.ContainsKey(this.UniqueUnitId) ) {
				SoldierSharedBattleData sharedData = battleSharedData.SoldierData[this.UniqueUnitId];
				sharedData.MaxHealth = this.MaxHealth;
				sharedData.Health = this.CurrentHealth;
			} else {
	            SoldierSharedBattleData sharedData = new SoldierSharedBattleData(SoldierData.Id,
	                                                                             this.CurrentHealth,
	                                                                             this.MaxHealth,
	                                                                             this.SceneObject.transform,
                                                                                 !this.IsDefender);
	            battleSharedData.SoldierData[this.UniqueUnitId] = sharedData;
            }
			// Both paths set the notification request flag on the shared container.
			battleSharedDataContainer.ScheduledNotificationRequested = true;
		}

		public override void HitTarget(IAttackableEntity pEntity)
		{
            Damage damage = new Damage(this.AttackPower,
                                       UnitCategory.Soldier,
                                       this.AttackType,
                                       SoldierData.Damage_Type,
                                       this);
			this.damageMediator.HitTarget(pEntity, damage);
            this.Logger.LogAttack(pEntity, damage);
		}
        
        private bool IsSoldierInvincible()
        {
			// The flag consulted depends on the unit's side: defenders read the defending-soldier
			// setting and attackers read the attacking one.
			return (this.IsDefender && battleSettingsData.IsDefendingSoldierInvincible) ||
                   (!this.IsDefender && battleSettingsData.IsAttackingSoldierInvincible);
		}
        
		public override void ReceiveDamage(Damage pDamage)
		{
			// Dead units ignore further hits, so no effect or hit event fires after death.
			if ( !IsAlive ) {
				return;
			}
            
            // Invincible soldiers skip only the subtraction; the damage effect, shared-data update
            // and hit event still run.
            if ( !IsSoldierInvincible() ) {
    			this.CurrentHealth -= pDamage.GetAmount(DefenseType, DamageAbsorption);
            }
			// Clamping keeps health at zero or above: a soldier with 30 health hit for 45 goes to
			// -15, then to 0.
			this.CurrentHealth = Mathf.Max(0.0f, this.CurrentHealth);
			PlayDamageEffect(pDamage.DamageType);
			
			if ( !IsAlive ) {
				OnUnitKilled();
			} else {
				// Relies on UpdateSharedData having already created this unit's entry.
				battleSharedData.SoldierData[UniqueUnitId].Health = this.CurrentHealth;
				battleSharedDataContainer.ScheduledNotificationRequested = true;
			}
			
			// Runs for both surviving and killed units, after the kill handling.
			OnEntityWasHit(pDamage);
		}
		
		protected override void OnUnitKilled()
		{
			// Switches the material to the shared death shader and stamps the current level time
			// as the scan start.
			this.SceneObject.renderer.material.shader = deathShader;
			this.SceneObject.renderer.material.SetFloat("_ScanStartTime", Time.timeSinceLevelLoad);
			
            BlobShadow shadow = this.SceneObject.GetComponent<BlobShadow>();
            // The blob shadow is hidden only when the scene object carries one.
            if ( shadow != null ) {
                shadow.ShadowObject.SetActive(false);
            }
            
			// Movement stops before the base kill handling runs.
			this.PathFollower.Stop();
			base.OnUnitKilled();
		}

        public override void FacePoint(Point2D pPoint, Action pCallback)
        {
			this.PathFollower.FocusPoint(pPoint);
			// The callback is invoked as soon as FocusPoint returns.
			pCallback();
		}

		public override float Range { get { return SoldierData.Range; } }

		public override void HideUnit()
		{
			this.SceneObject.SetActive(false);
		}
		#endregion
		
		#region PRIVATE
		protected static Shader deathShader;
        
        private JALVEDOR.CCMafia.Skill.GenericAttributeModifier genericAttributeModifier;
		private DamageMediator damageMediator;
		private BattleSettingsData battleSettingsData;
		#endregion
	}
}
