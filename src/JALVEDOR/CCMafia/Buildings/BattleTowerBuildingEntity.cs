/*
 * Aims tower turrets and decides when towers fire. While UpdateAim keeps being called,
 * MultiTurretAimController turns each turret's horizontal and vertical joints toward a target.
 * After an Update with no call it drifts them toward random idle points at reduced speed.
 * BattleTowerBuildingEntity refreshes its targets every half second, picks the closest, and feeds
 * the first to the aimer. Once the modified attack interval has passed and the aimer allows it, it
 * hits one or all targets through its damage mediator.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.Core;
using UnityEngine;
using Random = UnityEngine.Random;

[DisallowMultipleComponent]
public class MultiTurretAimController : MonoBehaviour, ITurretedAimer
{
    /// <summary>
    /// Chance of at least one idle move per second; 0 turns idle moves off.
    /// </summary>
    [Range(0, 1)]
    [SerializeField]
    private float averageIdleMovementsPerSecond;
    
    /// <summary>
    /// Only UpdateAim sets this, so the last aim result is kept while idle.
    /// </summary>
    private bool canFire = false;
    
    [SerializeField]
    TurretAimerData[] GunTurrets = new TurretAimerData[1];
    
    /// <summary>
    /// Extra degrees beyond a horizontal joint's maximum deflection within which a turret still
    /// tracks a target. Past that, the turret stops and reports not aimed.
    /// </summary>
    [SerializeField]
    float additionalTargetTrackingAngle = 15f;
    
    [Range(0.05f, 1)]
    [SerializeField]
    float idleRotationSpeedScale = 0.25f; // 25% rotation speed when not attacking anything
    
    IdleDetector idleDetector = new IdleDetector();

    public IGunTip[] GetTurrets()
    {
        return GunTurrets;
    }
    private Vector3 GetNeutralAimPoint(TurretAimerData pGun)
    {
        // Prefers the horizontal joint and falls back to the vertical one. With neither, the
        // turret aims one unit along world forward from the controller.
        TurretJointRotator joint = (TurretJointRotator)pGun.HorizontalRotationJoint ?? pGun.VerticalRotationJoint;
        Vector3 relativeNeutralAimPose = joint != null ? joint.NeutralAimPose() : Vector3.forward;
        Vector3 basePosition = joint != null ? joint.transform.position : transform.position;
        return basePosition + relativeNeutralAimPose;
    }

    void Start()
    {
        foreach(TurretAimerData data in GunTurrets)
        {
            data.IdleAimPoint = GetNeutralAimPoint(data);
        }
    }

    public bool CanFire()
    {
        return canFire;
    }
    
    /// <summary>
    /// True as soon as any turret reports aimed, so one aimed turret lets the whole tower fire.
    /// </summary>
    protected bool CheckIfReadyToFireAt(Vector3 pTarget)
    {
        foreach (TurretAimerData data in GunTurrets)
        {
            if (data.isAimed)
                return true;
        }
        
        return false;
    }
    public void UpdateAim(Vector3 pTarget, AimingAlgorithm pAimAlgorithm)
    {
        // Marks this frame as active so the next Update does not switch to idle.
        this.idleDetector.Poke();
        
        if (pAimAlgorithm == null)
            pAimAlgorithm = new AimingAlgorithm(TurretJointRotator.DirectAimAlgorithm);
        
        float deltaTime = UnityEngine.Time.deltaTime;
        
        
        foreach (TurretAimerData data in GunTurrets)
        {
            Vector3 effectiveTarget = pTarget;
            
            // Refreshing keeps the idle point at neutral, so turrets head back there first when
            // idle starts.
            data.IdleAimPoint = GetNeutralAimPoint(data);
            
            bool turretIsAimed = true;
            
            if(data.HorizontalRotationJoint != null)
            {
                // The angle is measured from the controller's position, not the joint's. Example:
                // max deflection 60 plus margin 15 drops targets beyond 75 degrees.
                float horizontalTargetAngle = Vector3.Angle(Vector3.Normalize(pTarget - transform.position), data.HorizontalRotationJoint.NeutralAimPose());
                if(horizontalTargetAngle > data.HorizontalRotationJoint.GetMaxDeflectionAngleDegrees() + additionalTargetTrackingAngle)
                {
                    data.isAimed = false;
                    // Skipping leaves both joints of this turret where they were.
                    continue;
                }
                
                data.HorizontalRotationJoint.UpdateAim(effectiveTarget, deltaTime, 1f, pAimAlgorithm);
                turretIsAimed = turretIsAimed && data.HorizontalRotationJoint.IsReadyToFire();
            }
            if(data.VerticalRotationJoint != null)
            {
             
                data.VerticalRotationJoint.UpdateAim(effectiveTarget, deltaTime, 1f, pAimAlgorithm);
                turretIsAimed = turretIsAimed && data.VerticalRotationJoint.IsReadyToFire();
            }
            // A turret counts as aimed only when every joint it has reports ready.
            data.isAimed = turretIsAimed;
        }

        this.canFire = this.CheckIfReadyToFireAt(pTarget);
    }

    private void Update()
    {
        // Idle means no UpdateAim call since the previous Update; poked starts true, so the first
        // frame is never idle.
        this.idleDetector.IdleCheckUpdate();
        if(this.idleDetector.IsIdle) this.IdleUpdate();
    }
    private void IdleUpdate()
    {
        float frameTime = UnityEngine.Time.deltaTime;
        // Capping at one second keeps the per-frame chance at or below
        // averageIdleMovementsPerSecond after a long frame. Joint rotation below still uses the
        // uncapped frame time.
        float deltaTime = Mathf.Min(frameTime, 1);
        
        foreach (TurretAimerData data in GunTurrets)
        {
            data.isAimed = false;
            
            TurretJointRotator joint = data.HorizontalRotationJoint;

            if(joint != null && !Mathf.Approximately(0f, this.averageIdleMovementsPerSecond))
            {
                // A per-frame chance of 1-(1-p)^dt makes the chance of at least one move per
                // second equal p at any frame rate. Example: p 0.5 at 60 fps gives about 0.0115
                // per frame, and 60 frames together give 0.5.
                float idleProbability = 1 - Mathf.Pow(1 - this.averageIdleMovementsPerSecond, deltaTime);
                if(Random.Range(0f, 1f) <= idleProbability)
                {
                    float yawDegrees = joint.GetMaxDeflectionAngleDegrees();
                    // The new point is a random yaw, within the joint's deflection limit, around
                    // its neutral pose.
                    Quaternion yaw = Quaternion.AngleAxis(Random.Range(-yawDegrees, yawDegrees), Vector3.up);
                    data.IdleAimPoint = joint.transform.position + yaw * joint.NeutralAimPose();
                }
            }
            
            if (data.HorizontalRotationJoint != null)
            {
                data.HorizontalRotationJoint.UpdateAim(data.IdleAimPoint, frameTime, this.idleRotationSpeedScale, new AimingAlgorithm(TurretJointRotator.DirectAimAlgorithm));
            }
            if (data.VerticalRotationJoint != null)
            {
                data.VerticalRotationJoint.UpdateAim(data.IdleAimPoint, frameTime, this.idleRotationSpeedScale, new AimingAlgorithm(TurretJointRotator.DirectAimAlgorithm));
            }
        }
    }
    
    [System.Serializable]
    public class TurretAimerData : IGunTip
    {
        public TurretHorizontalJointRotator		HorizontalRotationJoint;
        public TurretVerticalJointRotator		VerticalRotationJoint;
        public Transform       	      			GunTip;

        /// <summary>
        /// Runtime state that is not saved with the prefab.
        /// </summary>
        [System.NonSerialized] public bool  	isAimed = false;
        [System.NonSerialized] public bool  	IsIgnoringTarget = false;
        [System.NonSerialized] public Vector3	IdleAimPoint;

        public bool IsAimed { get { return isAimed; } }
        public Transform ProjectileLaunchTransform { get { return GunTip; } }
    }
    
    /// <summary>
    /// Two-step flag: Poke sets poked, and each IdleCheckUpdate reports idle if nothing poked since
    /// its last call, then clears the flag.
    /// </summary>
    class IdleDetector
    {
        bool poked = true;
        public bool IsIdle { get; private set; }
        public void Poke()
        {
            this.IsIdle = false;
            this.poked = true;
        }
        public void IdleCheckUpdate()
        {
            this.IsIdle = !this.poked;
            this.poked = false;
        }
    }
}

namespace JALVEDOR.CCMafia.Buildings
{
	public class BattleTowerBuildingEntity : BattleDefensiveBuildingEntity, IAttackerEntity, IComableEntity
	{
        public ITurretedAimer TurretAimer { get; private set; }
        public TowerBuildingLevelData TowerLevelData { get; protected set; }
        /// <summary>
        /// These getters read through genericAttributeModifier, so active modifiers change them;
        /// Range reads level data directly.
        /// </summary>
        public override float DamageAbsorption { get { return this.genericAttributeModifier.GetModifiedAttribute(AttributeType.DamageAbsorption); } }
        public float AttackInterval { get { return this.genericAttributeModifier.GetModifiedAttribute(AttributeType.AttackInterval); } }
        public float Range { get { return this.TowerLevelData.Defense.Range; } }
        public float AttackPower { get { return this.genericAttributeModifier.GetModifiedAttribute(AttributeType.AttackingPower); } }
        public float DamagePerSecond { get { return AttackPower / AttackInterval; } }
		public UnitType AttackTargetType { get { return (UnitType)this.TowerLevelData.AttackTarget; } }
		public AttackType AttackType { get { return this.TowerLevelData.DefenseAttackType; } }

        private int targetsToAcquire = 1;
        protected float lastTimeHitTarget;
        List<AbstractBattleMobileUnit> unitsToAttack;
		protected DamageMediator damageMediator;

		public BattleTowerBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BattleMobileUnitManager pUnitManager, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject) : base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
		{
			this.TowerLevelData = this.levelData as TowerBuildingLevelData;

			this.damageMediator = DamageMediatorFactory.GetMediator(this);
			this.genericAttributeModifier.SetAttributeProvider(new TowerAttributeProvider(this.TowerLevelData));

			// Only IndividualProjectiles towers pick several targets, AOENumber of them; all
			// others pick one.
			if (this.TowerLevelData.AOEType == AOEType.IndividualProjectiles)
			{
				this.targetsToAcquire = this.TowerLevelData.AOENumber;
			}
			else
			{
				this.targetsToAcquire = 1;
			}

			// Capacity only; the list starts empty and SearchForTarget fills it.
			this.unitsToAttack = new List<AbstractBattleMobileUnit>(this.targetsToAcquire);
		}

        public override void SetSceneObject(GameObject pSceneObject)
        {
            base.SetSceneObject(pSceneObject);
            // Null when the scene object has no MultiTurretAimController; the tower then skips
            // aiming and fires without waiting for aim.
            this.TurretAimer = this.SceneObject.GetComponent<MultiTurretAimController>();
            
            TowerProjectileDamageMediator projectileMediator = this.damageMediator as TowerProjectileDamageMediator;
            if(projectileMediator != null)
            {
                projectileMediator.OnBuildingEntitySetSceneObject();
            }
        }

        public override void Update()
        {
            // Destroyed towers and finished battles stop searching, aiming and firing.
            if (this.IsDestroyed || this.IsBattleOver()) 
                return;
            
            base.Update();

            this.SearchForTarget();

            if (this.TurretAimer != null && this.HasTargetInAimingRange())
            {
                AimingAlgorithm aimingAlgorithm = null;
            
                TowerProjectileDamageMediator projectileMediator = this.damageMediator as TowerProjectileDamageMediator;
                if(projectileMediator != null)
                {
                    // A sample projectile's launch-vector calculation replaces direct aiming, so
                    // turrets point along the shot's required launch direction. With no flyer,
                    // UpdateAim falls back to direct aim.
                    AbstractProjectileFlyer sampleProjectileFlyer = projectileMediator.GetSampleProjectileFlyer();
                    if(sampleProjectileFlyer != null)
                    {
                        aimingAlgorithm = new AimingAlgorithm(sampleProjectileFlyer.CalculateRequiredLaunchVector);
                    }
                }
                
                // Only the first target is aimed at, even when several are hit.
                this.TurretAimer.UpdateAim(BattleUtils.GetVisuallyCorrectUnitTransform(this.unitsToAttack[0]).position, aimingAlgorithm);
            }

            if (this.HasTargetInAttackRange())
            {
                this.CheckHittingTarget();
            }
        }
        
        protected virtual bool HasTargetInAimingRange()
        {
            return this.HasTargetInAttackRange();
        }

        protected virtual bool HasTargetInAttackRange()
        {
            return this.unitsToAttack.Count > 0;
        }

		protected virtual void SearchForTarget()
		{
			float timestamp = Time.GetTimeAtStartOfCurrentFrame();
			// Targets refresh at most every 0.5 seconds. Between checks the tower keeps its
			// previous list, so a unit that has left range can still be aimed at and hit until the
			// next check.
			if (timestamp - this.attackersCheckedTimestamp > ATTACKERS_CHECK_INTERVAL)
			{
                this.attackersOnSight.Clear();
                this.mobileUnitManager.GetAttackersOnRange(this.buildingCenter, this.Range, this.attackersOnSight);
                this.unitsToAttack.Clear();

                BuildingDefense defenseData = this.TowerLevelData.Defense;
                float secondaryRange = defenseData.Range2;
                // Picks up to targetsToAcquire of the closest attackers of AttackTargetType from
                // those found within Range of the center tile.
                BattleUtils.GetClosestUnits(this.attackersOnSight, this.unitsToAttack, this.targetsToAcquire, this.buildingCenter, this.AttackTargetType, float.PositiveInfinity, secondaryRange);

                this.attackersCheckedTimestamp = timestamp;
			}
		}

		protected virtual void CheckHittingTarget()
		{
            float timestamp = Time.GetCurrentTimeStampSec();
            // AttackInterval is in milliseconds: 1500 gives 1.5 seconds between shots.
            float intervalSec = this.AttackInterval * 0.001f;
            if (timestamp - this.lastTimeHitTarget > intervalSec)
            {
                if(this.TurretAimer == null || this.TurretAimer.CanFire())
                {
                    if (this.TowerLevelData.AOEType == AOEType.IndividualProjectiles)
                    {
                        foreach (AbstractBattleMobileUnit singleUnitToAttack in this.unitsToAttack)
                        {
                            this.HitTarget(singleUnitToAttack);
                        }
                    }
                    else if (this.TowerLevelData.AOEType == AOEType.TargetCenteredSplash)
                    {
                        // Splash towers hit only the first target picked.
                        this.HitTarget(this.unitsToAttack[0]);
                    }
                    
                    // The timer resets only once firing is allowed, so a tower waiting on aim
                    // retries every frame. AOE types other than these two still reset it without
                    // hitting anything.
                    this.lastTimeHitTarget = timestamp;
                }
            }
		}

		/// <summary>
		/// Builds the damage from the level's DefenseAttack value and hands it to the damage
		/// mediator. CheckHittingTarget calls this virtually, so overrides such as the bunker's add
		/// their effects per hit.
		/// </summary>
		public virtual void HitTarget(IAttackableEntity pMobileEntity)
		{
			Damage damage = new Damage(this.TowerLevelData.DefenseAttack, UnitCategory.DefenseBuilding, this.AttackType, DamageType.None, this);
			this.damageMediator.HitTarget(pMobileEntity, damage);

			BuildingSoundFXPlayer soundFXPlayer = this.SceneObject.GetComponent<BuildingSoundFXPlayer>();
			if (soundFXPlayer != null)
			{
				soundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnAttackEnemy);
			}
		}

		public virtual void ReceiveComaSpell(float pDuration)
		{
			// Pushes the last hit time into the future, so the next shot waits the coma duration
			// plus one attack interval. Example: coma 3 with a 1.5-second interval blocks firing
			// for 4.5 seconds.
			this.lastTimeHitTarget = Time.GetCurrentTimeStampSec() + pDuration;

            ComableBuildingEffectsPlayer effectPlayer = this.Graphics.EffectPlayer as ComableBuildingEffectsPlayer;
            if(effectPlayer != null)
            {
                effectPlayer.OnBuildingReceivedComa(pDuration);
            }
		}
	}
}
