/*
 * Gives a building hit points and battle behaviour. Health is seeded from its defendable level
 * data and reduced by incoming Damage after the attribute modifier's damage absorption. It is
 * always kept within 0 and MaxHealth. When a hit drops health to zero, the building leaves the
 * grid, plays its destroy effects and sound, raises BuildingDestroyed and hides its scene object.
 * While it survives, attackable buildings copy their health into the shared BattleData container.
 * The attribute change effect player is looked up only once SetSceneObject supplies the scene
 * object.
 */
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using UnityEngine;
using System;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BattleBuildingEntity : BuildingEntity, IAttackableEntity, IAttributeModifiableEntity
	{
		/// <summary>
		/// Raised from ReceiveDamage on the hit that takes health to zero; later hits are ignored
		/// because IsDestroyed is then true.
		/// </summary>
		public event Action<BattleBuildingEntity> BuildingDestroyed;
		/// <summary>
		/// Raised after every hit on a building that was still standing, including the killing hit
		/// and hits absorbed by the invincibility setting.
		/// </summary>
		public event EntityWasHit entityWasHitEvent;
		
		#region Properties

		/// <summary>
		/// Current Health of the building
		/// </summary>
		public float CurrentHealth
		{
			get; protected set;
		}
		
		/// <summary>
		/// Maximum health of the building.
		/// </summary>
		public float MaxHealth
		{
			get; protected set;
		}
		
		/// <summary>
		/// Maximum health of the building without modifiers.
		/// </summary>
		public float BaseMaxHealth
		{
			get
			{
				// Looked up on every read rather than cached, so it follows the current Level;
				// non-defendable level data yields 0.
				DefendableBuildingLevelData levelData = GameData.Instance.BuildingData.GetBuildingLevelData(EntityData.ID, Level) as DefendableBuildingLevelData;
				
				float level = 0;	
				
				if (levelData != null)
				{
					level = levelData.Defense.HP;
				}
				
				return level;
			}
		}
	
		/// <summary>
		/// Modifier to manage the buffs/debuffs.
		/// </summary>
		public IAttributeModifier AttributeModifier 
		{
			get
			{
				return genericAttributeModifier;
			}
		}

		/// <summary>
		/// Percentage of substracted damage
		/// </summary>
		public virtual float DamageAbsorption 
		{
			get
			{
				return genericAttributeModifier.GetModifiedAttribute(AttributeType.DamageAbsorption);
			}
		}	

		public AttributeChangeEffectPlayer AttributeChangeEffectPlayer 
		{
			get; protected set; 
		}
		
		public bool IsDestroyed
		{
			get 
			{
				// Also true for a building whose level data was not defendable, since its health
				// is then never raised above 0.
				return CurrentHealth <= 0; 
			}
		}
	
		#endregion
		
		#region Constructor
		
		public BattleBuildingEntity (int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject ) 
			: base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
		{
			// Only defendable level data carries HP; for other data both health values keep their
			// default of 0.
			DefendableBuildingLevelData defendableLevelData = GameData.Instance.BuildingData.GetBuildingLevelData(pEntityData.ID, pLevel) as DefendableBuildingLevelData;
			if (defendableLevelData != null)
			{
				this.MaxHealth = defendableLevelData.Defense.HP;
				this.CurrentHealth = this.MaxHealth;
			}
			
			// Cached so that ReceiveDamage can write surviving health into the shared battle data
			// and request a notification.
			battleSharedDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData");
			battleSharedData = battleSharedDataContainer.Data;
			
			genericAttributeModifier = new GenericAttributeModifier(new BasicBuildingAttributeProvider());
			
			DataContainer<BattleSettingsData> battleSettings = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
			battleSettingsData = battleSettings.Data;	
		}
		#endregion

		#region Methods
		
		protected void InitializeAttributeChangeEffectPlayer()
		{	
			AttributeChangeEffectPlayer = SceneObject.GetComponent<AttributeChangeEffectPlayer>();
			if(AttributeChangeEffectPlayer != null && AttributeModifier != null)
			{
				AttributeChangeEffectPlayer.Init(AttributeModifier);
			}			
		}
		
		/// <summary>
		/// A manager that is not a BattleBuildingManager counts as a finished battle.
		/// </summary>
		protected bool IsBattleOver() 
		{
			var baseBattleManager = Manager as BattleBuildingManager;

			if (baseBattleManager == null) 
			{
				return true;
			}
			
			return !baseBattleManager.IsBattleStarted ();
		}

		#endregion
		#region Virtual Methods
		
		/// <summary>
		/// Indicates whether the building is in the attackable list.
		/// </summary>
		/// <returns></returns>
        public virtual bool IsAttackableBuilding()
        {
			// Buildings that pass this check get an entry in the shared BattleData.BuildingData,
			// created by the manager on load and removed on destruction.
			return EntityData.ID < 101;
        }
		
		#endregion
		#region Override Methods

		/// <summary>
		/// Called when the scene object is initialized.
		/// </summary>
		/// <param name="pSceneObject">
		/// The scene object.
		/// </param>
		public override void SetSceneObject (GameObject pSceneObject)
		{
			base.SetSceneObject (pSceneObject);
						
			InitializeAttributeChangeEffectPlayer();
		}

		/// <summary>
		/// Alters the current health.
		/// </summary>
		/// <param name="pHealthDelta">
		/// The health delta.
		/// </param>
		public void UpdateHealth (float pHealthDelta)
		{
			// Example: health 80 of 100 plus 50 gives 100; minus 200 gives 0.
			float currentHealth = CurrentHealth + pHealthDelta;
			
			CurrentHealth = Mathf.Clamp (currentHealth, 0, MaxHealth); 
		}

		/// <summary>
		/// Alters the maximum health.
		/// </summary>
		/// <param name="pMaxHealthDelta">
		/// The difference to alter the current max health.
		/// </param>
		public void UpdateMaxHealth (float pMaxHealthDelta)
		{
			float maxHealth = MaxHealth + pMaxHealthDelta;
			
			// Current health is clamped to the new maximum: max 100, health 90, delta -30 gives
			// max 70 and health 70.
			MaxHealth = Mathf.Max (0, maxHealth);
			CurrentHealth = Mathf.Clamp(CurrentHealth, 0, MaxHealth);
			
		}

		/// <summary>
		/// Restores the health to its maximum possible value
		/// </summary>
		public void RefillHealth()
		{
			CurrentHealth = MaxHealth;
		}
		
		/// <summary>
		/// Modifies current health based on damage received.
		/// </summary>
		/// <param name="pDamage">
		/// Damage related struct.
		/// </param>
        public virtual void ReceiveDamage(Damage pDamage)
        {
            if (!IsDestroyed)
            {
				DefendableBuildingLevelData defendableBuildingLevelData = GameData.Instance.BuildingData.GetBuildingLevelData(EntityData.ID, Level) as DefendableBuildingLevelData;
									
				// With invincibility on, no health is lost, but the damage effect and
				// entityWasHitEvent still fire.
				if(!battleSettingsData.IsDefendingBuildingInvincible)
				{
					CurrentHealth -= pDamage.GetAmount(defendableBuildingLevelData.Defense.Type, DamageAbsorption);
				}
	
                CurrentHealth = Mathf.Clamp(CurrentHealth, 0, MaxHealth);

                if (Graphics.EffectPlayer != null)
                {
                    Graphics.EffectPlayer.OnBuildingReceiveDamage();
                }

                // The destroy steps run in order: grid removal, effects, sound, then
                // BuildingDestroyed listeners, which still see the scene object active, and
                // finally the object is hidden.
                if (IsDestroyed)
                {
                    CurrentGrid.RemoveGridEntity(this);
                    if (Graphics.EffectPlayer != null)
                    {
                        Graphics.EffectPlayer.OnBuildingDestroyed();
                    }
                    if (Graphics.SoundFXPlayer != null)
                    {
                        Graphics.SoundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnDestroy);
                    }
                    
					OnBuildingDestroyed();
                    SceneObject.SetActive(false);
                }
                else if (IsAttackableBuilding())
                {
                		// Only surviving buildings write here; a destroyed building has its entry
                		// removed by the manager's destroyed handler instead.
                		battleSharedData.BuildingData[IndexId].Health = CurrentHealth; 
                		battleSharedDataContainer.ScheduledNotificationRequested = true;
                }
				
				OnEntityWasHit(pDamage);

            }
        }
		
		protected void OnEntityWasHit(Damage pDamage)
		{
			if(entityWasHitEvent != null)
			{
				entityWasHitEvent(pDamage);
			}
		}

		protected void OnBuildingDestroyed()
		{
			if (BuildingDestroyed != null) 
			{
				BuildingDestroyed(this);
			}
		}
		
		#endregion

		public virtual void Update()
		{
			genericAttributeModifier.Update();
		}
		
		/// <summary>
		/// Returns true for any BattleBuildingEntity with health above 0; anything else, including
		/// null, gives false. The wall type itself is not checked.
		/// </summary>
		public static bool IsIntactBattleWall(BuildingEntity pWall)
		{
			var returnValue = false;
			var battleBuilding = pWall as BattleBuildingEntity;
			
			if (battleBuilding != null)
			{
				if (battleBuilding.CurrentHealth > 0)
				{
					returnValue = true;
				}
			}
			return returnValue;
		}
		
		
		#region Attributes
		
		protected GenericAttributeModifier genericAttributeModifier;

		protected BattleData battleSharedData;
		
		protected DataContainer<BattleData> battleSharedDataContainer;

		protected BattleSettingsData battleSettingsData;
		
		#endregion
	
	}
}
