/*
 * Defines the damage value passed from attackers to targets and the mediators that deliver it. A
 * Damage carries a base amount, its source, attack and damage types and an optional attacker. Its
 * final amount is scaled by the defender's defense type and an absorption factor. The factory
 * picks a mediator per attacker: the base DamageMediator applies damage at once, while the
 * projectile mediators take an entity from a pooled projectile source and apply damage from the
 * flyer's arrival callback. Tower mediators also launch from an aimed gun tip and can spread
 * damage to nearby attackers on arrival.
 */
using System;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.StateMachine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using System.Collections.Generic;
using JALVEDOR.Util;
using UnityEngine;


namespace JALVEDOR.CCMafia.Battle
{
    public struct Damage
    {
        /// <summary>
        /// The attacker parameter defaults to null, so a Damage can exist without a source entity.
        /// </summary>
        public Damage(float basicDamage,
                      UnitCategory pDealer,
                      AttackType attackType,
                      DamageType pDamageType,
                      IAttackerEntity attackerUnit = null)
        {
            BasicAttackDamage = basicDamage;
            DamageDealer = pDealer;
            DamageType = pDamageType;
            TypeOfAttack = attackType;
            AttackerEntity = attackerUnit;
        }

        //Defines the source of the damage
        public UnitCategory DamageDealer
        {
            get;
            private set;
        }

        //Damage type (cannon, machine gun, etc.)
        public DamageType DamageType
        {
            get;
            private set;
        }

        //DamageEntity the deals the damage
        public IAttackerEntity AttackerEntity
        {
            get;
            private set;
        }

        public float BasicAttackDamage
        {
            get;
            private set;
        }

        public AttackType TypeOfAttack
        {
            get;
            private set;
        }

        public float GetAmount(DefenseType defType, float pAbsorption)
        {
            // Example: a base damage of 100, a coefficient of 1.5 from BattleUtils for this attack
            // and defense pair, and an absorption of 0.8 give 100 * 1.5 * 0.8 = 120.
            return BasicAttackDamage * BattleUtils.GetDamageCoefficient( TypeOfAttack, defType )*pAbsorption;
        }

        public override string ToString()
        {
            return string.Format("[Damage: basicAttackDamage={0}, DamageDealer={1}]", BasicAttackDamage, DamageDealer);
        }

        float DriftValue(float attackerMight, float defenderMight, float attackHerosMight, float defenderHerosMight)
        {
            float upperBound = ( attackerMight - defenderMight ) / 50000f +( attackHerosMight - defenderHerosMight ) / 60000f + 0.1f;
            upperBound = Mathf.Max(0, upperBound);

            float lowerBound = 0.1f - ( attackHerosMight - defenderHerosMight ) / 4500f;
            lowerBound = Mathf.Max(0, lowerBound);

            float value = 1 + UnityEngine.Random.Range( 0, ( upperBound + lowerBound ) )- lowerBound;
            return value;
        }

        public bool IsRegularDamage()
        {
            // Eight damage types count as regular; any type not listed falls through the switch
            // and returns false.
            bool result= false;

            switch ( DamageType )
            {
            case DamageType.Impact:
            case DamageType.Knife:
            case DamageType.Gun:
            case DamageType.MachineGun:
            case DamageType.Shotgun:
            case DamageType.Fire:
            case DamageType.Explosion:
            case DamageType.Chemical:
                 result = true;
            break;
            }

            return result;
        }
        

    }

    public class DamageMediator
    {
        public DamageMediator()
        {
        }

        //Derived classes will change the hitting target process
        public virtual void HitTarget(IAttackableEntity pTarget, Damage pDamage)
        {
            // Damage lands within this same call, with no projectile or delay.
            pTarget.ReceiveDamage(pDamage);
        }

		public virtual void Dispose()
		{
		}
    }

    public class DamageMediatorFactory
    {
		public DamageMediatorFactory()
		{
		}

        public static AbstractProjectileEntity CreateGenericProjectileEntity(GameObject pProjectileObject)
        {
            return new GenericProjectileEntity (pProjectileObject);
        }

        public static DamageMediator GetMediator(BattleSoldierMobileUnit pSoldierUnit)
        {
            // A null or empty projectile asset gives the instant base mediator.
            if (string.IsNullOrEmpty(pSoldierUnit.SoldierData.ProjectileAsset))
            {
                return GetInstantDamageMediator();
            }

            var projectileAssetName = pSoldierUnit.SoldierData.ProjectileAsset;
            // Projectile pools are fetched by asset name and created on first request, with
            // CreateGenericProjectileEntity as the entity factory.
            var projectilePool = 
                ProjectilePoolManager.Instance.GetCreateProjectilePool(projectileAssetName,
                CreateGenericProjectileEntity);

            return new MobileUnitProjectileDamageMediator(pSoldierUnit, projectilePool);
        }

        public static DamageMediator GetMediator(BattleTowerBuildingEntity pTowerEntity)
        {
            // An empty asset name gives the instant base mediator; otherwise the tower gets a
            // pooled projectile mediator.
            if (pTowerEntity.TowerLevelData.ProjectileAsset.Length > 0)
            {
                var projectilePool = 
                    ProjectilePoolManager.Instance.GetCreateProjectilePool(pTowerEntity.TowerLevelData.ProjectileAsset,
                        CreateGenericProjectileEntity);

                return new TowerProjectileDamageMediator(pTowerEntity, projectilePool);
            }
            return new DamageMediator();
        }

        public static DamageMediator GetMediator(BattleHeroMobileUnit pHeroUnit)
        {
            // Uses the same choice as for soldiers, based on the hero data's projectile asset.
            if (string.IsNullOrEmpty(pHeroUnit.HeroData.ProjectileAsset))
            {
                return GetInstantDamageMediator();
            }

            var projectilePool = 
                ProjectilePoolManager.Instance.GetCreateProjectilePool(
                    pHeroUnit.HeroData.ProjectileAsset, 
                    CreateGenericProjectileEntity);

            return new MobileUnitProjectileDamageMediator(pHeroUnit, projectilePool);
        }

        private static DamageMediator GetInstantDamageMediator()
        {
            return new DamageMediator();
        }
    }
    
    /// <summary>
    /// Each projectile carries the target and damage it was fired with, so overlapping shots hit
    /// their own targets.
    /// </summary>
    public class MobileUnitProjectileDamageMediator : DamageMediator
    {
        public MobileUnitProjectileDamageMediator(AbstractBattleMobileUnit pAttacker, ProjectilePool pProjectilePool)
        {
            Unit = pAttacker;
            projectilePool = pProjectilePool;
        }

        public AbstractBattleMobileUnit Unit
        {
            get;
            private set;
        }

        private ProjectilePool projectilePool;
        private bool twoWeaponRotationCounter;

        /// <summary>
        /// The arrival callback damages the target given to this call with its payload.
        /// </summary>
        public override void HitTarget(IAttackableEntity pTarget, Damage pDamage)
        {
            // A pooled entity is taken for each shot. The target's position is read now as the
            // flight destination, and its transform is passed along as well.
            var projectileEntity = projectilePool.GetProjectileEntity();
            var targetTransform = 
                BattleUtils.GetTransform(pTarget);
            
            // spawn the gun tip stuff
            var weaponTipTransform = GetWeaponTipTransform();

            // The projectile starts at the weapon tip and points along the tip's forward axis.
            projectileEntity.FireProjectile(weaponTipTransform.position,
                                            weaponTipTransform.forward,
                                            targetTransform.position,
                                            flyer => pTarget.ReceiveDamage(pDamage),
                                            targetTransform);
        }

        private UnityEngine.Transform GetWeaponTipTransform()
        {
            // Bones are tried in order: RocketFront, then RocketFrontR or RocketFrontL in turn,
            // then GunTip, and finally the unit's scene object transform.
            var weaponTipTransform = 
                Unit.MeshAnimator.GetParticleBone("RocketFront");

            if (weaponTipTransform == null)
            {
                // Example: with the counter false, the shot uses RocketFrontR and flips the
                // counter to true, so the next shot uses RocketFrontL. The counter flips only when
                // one of these two bones was found.
                weaponTipTransform = twoWeaponRotationCounter ? 
                    Unit.MeshAnimator.GetParticleBone("RocketFrontL"):
                    Unit.MeshAnimator.GetParticleBone("RocketFrontR");
                
                // flip the counter for the next time because we're alteranting
                if (weaponTipTransform != null)
                {
                    twoWeaponRotationCounter = !twoWeaponRotationCounter;
                }
            }

            weaponTipTransform = weaponTipTransform ?? 
                Unit.MeshAnimator.GetParticleBone("GunTip");

            weaponTipTransform = weaponTipTransform ?? 
                Unit.SceneObject.transform;

            return weaponTipTransform;
        }
    }

    public class TowerProjectileDamageMediator : DamageMediator
    {
        public TowerProjectileDamageMediator(BattleTowerBuildingEntity pAttacker, 
            ProjectilePool pProjectilePool)
        {
            BuildingEntity = pAttacker;
            projectilePool = pProjectilePool;
            // The unit manager is taken from the tower once, and is used later to find attackers
            // around a splash point.
            unitManager = pAttacker.mobileUnitManager;
        }

        public BattleTowerBuildingEntity BuildingEntity
        {
            get;
            private set;
        }

        private ProjectilePool projectilePool;
        private Damage projectileDamage;
        private BattleMobileUnitManager unitManager;

        /// <summary>
        /// This is filled by OnBuildingEntitySetSceneObject; until then it is null and shots start
        /// from the building's transform.
        /// </summary>
        private IGunTip[] gunTips;

        private TowerBuildingEffectsPlayer particleEffectsPlayer;

        const int MAX_ENEMY_COUNT = 300;

        /// <summary>
        /// The list is allocated once with room for MAX_ENEMY_COUNT units and refilled on every
        /// splash, so no new list is made per hit.
        /// </summary>
        private List<AbstractBattleMobileUnit> damageTargetList = new List<AbstractBattleMobileUnit>(MAX_ENEMY_COUNT);

        /// <summary>
        /// Must run once the building has its scene object, because it finds the muzzle flash
        /// player and the gun tips. Without this call, shots skip the flash and leave from the
        /// building's transform.
        /// </summary>
        public void OnBuildingEntitySetSceneObject()
        {
            particleEffectsPlayer = BuildingEntity.SceneObject.GetComponent<TowerBuildingEffectsPlayer>();
            InitializeGuntipReferences();
        }

            
        private void ApplyProjectileSplashDamage(AbstractProjectileFlyer pFlyer)
        {
            // The flyer's position on arrival, converted to a ground tile, becomes the splash
            // center.
            var flyerTileCoord =
                GridUtil.WorldPointToTileCoord(pFlyer.transform.position,
                    unitManager.BattleController.GroundGrid, false, Vector3.zero);

            var maxAffectedTargets = BuildingEntity.TowerLevelData.AOENumber;
            var aoeRange = BuildingEntity.TowerLevelData.AOERange;

            // Fills the reused list with attackers within AOERange of that tile, then sorts them
            // nearest first.
            unitManager.GetAttackersOnRange(flyerTileCoord, aoeRange, damageTargetList);
            var aoeDistanceSorter = new BattleUtils.SortUnitsByDistance(flyerTileCoord);
            damageTargetList.Sort(aoeDistanceSorter);

            var unitType = (UnitType)BuildingEntity.TowerLevelData.AttackTarget;

            // The sorted list, the AOENumber cap and the AttackTarget unit type go to BattleUtils,
            // whose action applies the Damage stored in projectileDamage by HitTarget.
            BattleUtils.AffectFirstMatchingTargets(damageTargetList, maxAffectedTargets,
                unitType,
                x => x.ReceiveDamage(projectileDamage));
        }

        public AbstractProjectileFlyer GetSampleProjectileFlyer()
        {
            return projectilePool.GetSampleProjectileFlyer();
        }

        public override void HitTarget(IAttackableEntity pEntity, Damage pDamage)
        {
            // The damage is stored for the splash callback, which has no Damage parameter of its
            // own.
            projectileDamage = pDamage;
            var entity = projectilePool.GetProjectileEntity();
            var genericEntity = entity as GenericProjectileEntity;

            Transform destinationPosition = null;

            // special handling for aoes of projectiles (we don't know exact position we'll detonate before
            // it's detonation so simply set the destination to the center of the mass in that case
            destinationPosition = BattleUtils.GetVisuallyCorrectUnitTransform(pEntity as AbstractBattleMobileUnit);

            //Emit from actual gun nozzle
            var originTransform = DetermineProjectileOriginTransform(gunTips);
            // Without an aimed gun tip, the building's own transform serves as the origin and
            // supplies the muzzle flash rotation.
            if (originTransform == null)
            {
                originTransform = BuildingEntity.SceneObject.transform;
            }
            var originPosition = DetermineProjectileOrigin(originTransform);
            var originDirection = (originTransform != null)
                ? originTransform.forward : (destinationPosition.position - originPosition).normalized;

            // The AOE type decides delivery. TargetCenteredSplash hurts units around the landing
            // point, while IndividualProjectiles hurts only this target. Any other AOE type
            // launches nothing, though the muzzle flash still plays.
            if (BuildingEntity.TowerLevelData.AOEType == AOEType.TargetCenteredSplash)
            {
                genericEntity.FireProjectile(originPosition, originDirection, destinationPosition.position,
                    ApplyProjectileSplashDamage, destinationPosition);
            }
            else if (BuildingEntity.TowerLevelData.AOEType == AOEType.IndividualProjectiles)
            {
                genericEntity.FireProjectile(originPosition, originDirection, destinationPosition.position,
                    flyer => pEntity.ReceiveDamage(pDamage), destinationPosition);
            }

            // play muzzle flash
            if (particleEffectsPlayer != null)
            {
                // The flash plays only when OnBuildingEntitySetSceneObject found a
                // TowerBuildingEffectsPlayer on the building.
                particleEffectsPlayer.OnTowerAttackPlayMuzzleFlash(
                    originPosition, 
                    originTransform.rotation);
            }
        }

        private void InitializeGuntipReferences()
        {
            var turretAimer = BuildingEntity.TurretAimer;
            if (turretAimer != null)
            {
                // Without a turret aimer, gunTips stays null.
                gunTips = turretAimer.GetTurrets();    
            }
        }

        private static UnityEngine.Transform DetermineProjectileOriginTransform(IGunTip[] pGunTips)
        {
            // Returns the launch transform of the first gun tip that reports IsAimed. It returns
            // null when there are no tips or none is aimed.
            if (pGunTips != null && pGunTips.Length > 0)
            {
                foreach (var gunTip in pGunTips)
                {
                    if (gunTip.IsAimed)
                    {
                        return gunTip.ProjectileLaunchTransform;
                    }
                }
            }
            
            return null;
        }

        private Vector3 DetermineProjectileOrigin(Transform pProjectileOriginTransform)
        {
            // Example: a building at (10, 0, 5) with no origin transform fires from (10, 1, 5).
            if (pProjectileOriginTransform != null)
            {
				return pProjectileOriginTransform.position;
            }
            else
            {
                // default to shooting from 1 unit above the center
				return BuildingEntity.SceneObject.transform.position + Vector3.up*1f;                
            }
        }

        public override void Dispose()
        {
        }

    }
    
}
