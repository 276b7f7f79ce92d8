/*
 * A hero combatant in a battle. It builds its stats from the hero's data at its level and routes
 * attack power, damage absorption and attack interval through an attribute modifier so buffs show
 * up in those values. It keeps an energy meter capped at 100 that grows when the hero lands a hit
 * while not full, or survives a hit. Once the meter is full, the next attack tries to fire a
 * skill, and the meter resets only if the skill fires. Talent checks run at creation, on each
 * outgoing attack and on each incoming hit. Health and energy changes are copied into a per-unit
 * shared hero record, and each write schedules a notification.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Skill;
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.Battle
{
    /// <summary>
    /// Basic class representing a hero unit in the battle.
    /// Note that subclasses can override certain very generic properties.
    /// However in general most of the properties will be based on the current hero's level.
    /// </summary>
    public abstract class BattleHeroMobileUnit : AbstractBattleMobileUnit
    {
        /// <summary>
        /// Energy added for each landed hit while the meter is below MaxEnergy; it is set to
        /// HeroData.MPGain and scaled by EnergyGainMultipler in AddEnergy.
        /// </summary>
        private readonly int EnergyGainAttack;
        /// <summary>
        /// Energy gained when hit, keyed by the damage dealer's category: hero attackers give
        /// MPGain, soldiers and defense buildings give 1. ReceiveDamage indexes this map directly,
        /// so a dealer category with no entry throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<UnitCategory, int> EnergyGainReceiveDamage;
        private DamageMediator damageMediator;
        private BattleSettingsData battleSettingsData;
        private GenericAttributeModifier genericAtributeModifier;

        /// <summary>
        /// The order of steps matters. The attribute modifier must exist before its callback is
        /// hooked. The skill controller must exist before the effect player is initialised with it.
        /// The talent initialisation check runs only after health, energy and the skill setup are
        /// in place.
        /// </summary>
        public BattleHeroMobileUnit(BattleController pController, GameObject pSceneObject, Grid pGroundGrid,
                                    int pHeroType, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId)
            : base(pSceneObject, pGroundGrid)
        {
            this.BattleController = pController;

            HeroTypeId = pHeroType;
            HeroServerIndexId = pServerIndexId;

            Level = pLevel;
            SkillLevel = pSkillLevel;
            TalentId = pTalentId;

            var heroData = GameData.Instance.HeroData.GetHeroData(pHeroType);
            // Replaces the base hero record with its level-adjusted stats; every HeroData-based
            // property below reads this adjusted copy.
            HeroData = HeroData.AtLevel(heroData, pLevel);
            
            // modifier for hero attributes
            genericAtributeModifier = new GenericAttributeModifier(new HeroAttributeProvider(HeroData));
            InitializeAttributeModifierCallback();

            //talent controller should be before CurrentHealth as talents may boost maxHealth and AttackPower
            TalentController = new HeroTalentBattleController(this, TalentId);

            //Hero-specifics
            CurrentHealth = HeroData.HP;
            MaxHealth = HeroData.HP;
            // Both movement and turning scale with the same MoveSpeed stat, each through its own
            // multiplier from the base class.
            pathFollower.Speed = HeroData.MoveSpeed * MOVING_SPEED_MULTIPLIER;
            this.PathFollower.RotationSpeed = HeroData.MoveSpeed * ROTATION_SPEED_MULTIPLIER;
            Energy = 0;
            EnergyGainMultipler = 1.0f;
            EnergyGainReceiveDamage = new Dictionary<UnitCategory, int>();
            EnergyGainReceiveDamage[UnitCategory.Hero] = HeroData.MPGain;
            EnergyGainReceiveDamage[UnitCategory.Soldier] = 1;
            EnergyGainReceiveDamage[UnitCategory.DefenseBuilding] = 1;
            EnergyGainAttack = HeroData.MPGain;

            // The mediator is obtained for this unit and delivers each outgoing hit in HitTarget;
            // Dispose releases it.
            this.damageMediator = DamageMediatorFactory.GetMediator(this);

            SkillController = new HeroSkillBattleController(this.BattleController, this);
            SkillEffectPlayer = SceneObject.GetComponent<MobileUnitSkillEffectPlayer>();
            // The effect player is optional. If the scene object lacks one, the skill controller's
            // SkillFirer is left unset.
            if (SkillEffectPlayer != null)
            {
                SkillEffectPlayer.Init(SkillController);
                SkillController.SkillFirer = SkillEffectPlayer;
            }
            
            CheckTalentInitialization();

            HeroShadow = SceneObject.GetComponent<BlobShadow>();

            // Battle settings are read once at construction; IsHeroInvincible consults them on
            // every hit taken.
            DataContainer<BattleSettingsData> data = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            this.battleSettingsData = data.Data;
        }

        // generic property
        public HeroData HeroData { get; private set; }

        // battle specific property
        public BattleController BattleController { get; protected set; }
        public int HeroTypeId { get; protected set; }
        public int HeroServerIndexId { get; protected set; }

        public int Level { get; protected set; }
        public int SkillLevel { get; protected set; }
        public int TalentId { get; protected set; }
        public int Energy { get; private set; }
        /// <summary>
        /// Fixed cap of 100. AddEnergy and UpdateEnergy clamp to it, and HitTarget fires a skill
        /// once Energy reaches it.
        /// </summary>
        public int MaxEnergy
            { get { return 100; } }
        /// <summary>
        /// Scales only AddEnergy gains; UpdateEnergy ignores it. For example, MPGain 15 with
        /// multiplier 1.5 adds (int)22.5 = 22.
        /// </summary>
        public float EnergyGainMultipler { get; set; }

        /// <summary>
        /// Unmodified HP from the level data, unlike AttackPower and DamageAbsorption, which pass
        /// through the attribute modifier.
        /// </summary>
        public override float BaseMaxHealth
            { get { return HeroData.HP; } }
        public override UnitType MoveType
            { get { return HeroData.MoveType; } }
        public override UnitType AttackTargetType
            { get { return HeroData.AttackTarget; } }
        public override AttackType AttackType
            { get { return HeroData.AttackType; } }
        public override DefenseType DefenseType
            { get { return HeroData.DefenseType; } }
        public override float AttackPower
            { get { return this.genericAtributeModifier.GetModifiedAttribute(AttributeType.AttackingPower); } }
        public override float DamageAbsorption
            { get { return this.genericAtributeModifier.GetModifiedAttribute(AttributeType.DamageAbsorption); } }
        public override WeaponFireSync WeaponSync
            { get { return HeroData.WeaponSynchronization; } }

        public override IAttributeModifier AttributeModifier
        {
            get { return this.genericAtributeModifier; }
        }

        public HeroTalentBattleController TalentController { get; private set; }
        protected MobileUnitSkillEffectPlayer SkillEffectPlayer { get; private set; }
        public HeroSkillBattleController SkillController { get; private set; }
        protected BlobShadow HeroShadow { get; private set; }

        /// <summary>
        /// Virtual hook called at the end of the constructor, after the talent controller and skill
        /// controller exist.
        /// </summary>
        protected virtual void CheckTalentInitialization()
        {
            TalentController.TalentProcessor.CheckOnInitialization();
        }

        /// <summary>
        /// Extends the base callback setup so that attribute changes raised by this hero's modifier
        /// also reach AttributeUpdatedEventHandler.
        /// </summary>
        protected override void InitializeAttributeModifierCallback()
        {
            base.InitializeAttributeModifierCallback();
            genericAtributeModifier.AttributeModified += AttributeUpdatedEventHandler;
        }

        /// <summary>
        /// Stops and drops the path follower, then releases the damage mediator, and only then runs
        /// base cleanup.
        /// </summary>
        public override void Dispose()
        {
            if (pathFollower != null)
            {
                pathFollower.Stop();
                pathFollower = null;
            }
            damageMediator.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// The first call creates the shared record with the transform, the attacker flag
        /// (!IsDefender) and the level. Later calls overwrite only energy, max energy, max health,
        /// health and talent. ReceiveDamage indexes this record directly, so this method must run
        /// before the hero takes damage.
        /// </summary>
        public override void UpdateSharedData()
        {
            HeroSharedBattleData data;
            if (!battleSharedData.HeroData.ContainsKey(UniqueUnitId))
            {
                data = new HeroSharedBattleData(CurrentHealth, MaxHealth,
                                                Energy, MaxEnergy,
                                                SceneObject.transform, !IsDefender,
                                                Level, TalentId);
                battleSharedData.HeroData[UniqueUnitId] = data;
            }
            else
            {
                data = battleSharedData.HeroData[UniqueUnitId];
                data.Energy = Energy;
                data.MaxEnergy = MaxEnergy;
                data.MaxHealth = MaxHealth;
                data.Health = CurrentHealth;
                data.TalentId = TalentId;
            }
            battleSharedDataContainer.ScheduledNotificationRequested = true;
        }

        /// <summary>
        /// Builds an Impact hit from the current modified AttackPower. Talents may alter that hit
        /// by ref before the mediator delivers it. The skill, if fired, is given talentDamage,
        /// which is assigned before the talent check runs.
        /// </summary>
        public override void HitTarget(IAttackableEntity pEntity)
        {
            Damage damage = new Damage(AttackPower, UnitCategory.Hero, AttackType, DamageType.Impact, this);
            Damage talentDamage = damage;
            AbstractBattleMobileUnit targetUnit = pEntity as AbstractBattleMobileUnit;
            TalentController.TalentProcessor.CheckOnAttacking(targetUnit, ref damage);
            damageMediator.HitTarget(pEntity, damage);
            Logger.LogAttack(pEntity, damage);

            // On a full meter, the hit tries a skill instead of gaining energy. If FireSkill
            // returns false, the meter stays full and the next hit retries. Example: with MPGain
            // 20 and multiplier 1, five hits take energy from 0 to 100, and the sixth hit attempts
            // the skill.
            if (Energy >= MaxEnergy)
            {
                if (SkillController.FireSkill(talentDamage, pEntity))
                    ResetEnergy();
            }
            else
            {
                AddEnergy(EnergyGainAttack);
            }
        }

        public override void Update()
        {
            base.Update();
            genericAtributeModifier.Update();
            SkillController.Update();
        }

        /// <summary>
        /// Invincibility is decided per side: defending heroes use one setting and attacking heroes
        /// use the other.
        /// </summary>
        bool IsHeroInvincible()
        {
            return IsDefender && battleSettingsData.IsDefendingHeroInvincible ||
                    !IsDefender && battleSettingsData.IsAttackingHeroInvincible;
        }

        /// <summary>
        /// Hits on a dead hero are ignored. Talents may rewrite the damage first. Health then drops
        /// by the amount computed from this hero's defense type and absorption, and is floored at
        /// 0. An invincible hero skips the health loss but still plays the effect and gains energy.
        /// </summary>
        public override void ReceiveDamage(Damage pDamage)
        {
            if (IsAlive)
            {
                TalentController.TalentProcessor.CheckOnReceivingDamage(ref pDamage);

                //Update health
                if(false == IsHeroInvincible())
                {
                    CurrentHealth -= pDamage.GetAmount(DefenseType, DamageAbsorption);
                }
                CurrentHealth = Mathf.Max(0.0f, CurrentHealth);
                this.PlayDamageEffect(pDamage.DamageType);

                //Check for death
                if (!IsAlive && !(TalentController.WillPlayReviveTalent()))
                    OnUnitKilled();
                else
                {
                    // This branch is reached when the hero survives, or when a revive talent will
                    // play. A hero at 0 health awaiting revival therefore still publishes its
                    // health and gains energy.
                    battleSharedData.HeroData[UniqueUnitId].Health = CurrentHealth;
                    battleSharedDataContainer.ScheduledNotificationRequested = true;
                    AddEnergy(EnergyGainReceiveDamage[pDamage.DamageDealer]);
                }

                // Runs in both branches, including right after OnUnitKilled.
                this.OnEntityWasHit(pDamage);
            }
        }

        /// <summary>
        /// Hides the blob shadow if present and halts movement before base death handling.
        /// </summary>
        protected override void OnUnitKilled()
        {
            if (HeroShadow != null && HeroShadow.ShadowObject != null)
                HeroShadow.ShadowObject.SetActive(false);
            this.PathFollower.Stop();
            base.OnUnitKilled();
        }

        /// <summary>
        /// The callback runs as soon as FocusPoint returns, not after any turning has finished.
        /// </summary>
        public override void FacePoint(Point2D pPoint, System.Action pCallback)
        {
            this.PathFollower.FocusPoint(pPoint);
            pCallback();
        }

        public override float Range
            { get { return HeroData.Range; } }

        /// <summary>
        /// The modified attribute is scaled by 0.001; for example, a modified value of 1500 gives
        /// 1.5.
        /// </summary>
        public override float AttackInterval
            { get { return (this.genericAtributeModifier.GetModifiedAttribute(AttributeType.AttackInterval)) * 0.001f; } }

        /// <summary>
        /// Applies EnergyGainMultipler, truncates to int, clamps to 0..MaxEnergy, and publishes the
        /// result only if the shared record already exists.
        /// </summary>
        private void AddEnergy(int pExtraEnergy)
        {
            Energy += (int)(pExtraEnergy * EnergyGainMultipler);
            Energy = Mathf.Clamp(Energy, 0, MaxEnergy);
            if (battleSharedData.HeroData.ContainsKey(UniqueUnitId))
            {
                battleSharedData.HeroData[UniqueUnitId].Energy = Energy;
                battleSharedDataContainer.ScheduledNotificationRequested = true;
            }
        }

        /// <summary>
        /// Adds the raw amount with no multiplier, so negative values drain energy. For example,
        /// from 90, +30 gives 100 and -120 gives 0 after clamping.
        /// </summary>
        public void UpdateEnergy(int pExtraEnergy)
        {
            Energy += pExtraEnergy;
            Energy = Mathf.Clamp(Energy, 0, MaxEnergy);
            if (battleSharedData.HeroData.ContainsKey(UniqueUnitId))
            {
                battleSharedData.HeroData[UniqueUnitId].Energy = Energy;
                battleSharedDataContainer.ScheduledNotificationRequested = true;
            }
        }

        /// <summary>
        /// Empties the meter after a successful skill and publishes it if the shared record exists.
        /// </summary>
        public void ResetEnergy()
        {
            Energy = 0;
            if (battleSharedData.HeroData.ContainsKey(UniqueUnitId))
            {
                battleSharedData.HeroData[UniqueUnitId].Energy = Energy;
                battleSharedDataContainer.ScheduledNotificationRequested = true;
            }
        }

        /// <summary>
        /// Deactivates only the scene object; health, energy and shared data are left unchanged.
        /// </summary>
        public override void HideUnit()
        {
            this.SceneObject.SetActive(false);
        }

    }
}
