using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.Battle
{
	/// <summary>
	/// Fires a hero's skill, the level of its Skill1 mark that the hero has reached. Each effect of
	/// the skill picks its own targets and is handed to the SkillFirer, which shows it and calls
	/// back to apply it; without a firer it is applied at once. Timed damage then ticks in Update.
	/// </summary>
	public class HeroSkillBattleController
	{
		private BattleHeroMobileUnit heroUnit;
		private HeroSkillData skillData;
		private SkillTargetingHelper targetingHelper;
		private BattleSettingsData battleSettingsData;

		private List<IAttackableEntity> enhancementTargets = new List<IAttackableEntity>();
		private List<IAttackableEntity> bufferTargets = new List<IAttackableEntity>();
		private List<IAttackableEntity> timedDamageTargets = new List<IAttackableEntity>();

		private Damage timedDamage;
		private int timedDamageTicksLeft;
		private float nextTimedDamageTick;

		public HeroSkillBattleController(BattleController pController, BattleHeroMobileUnit pHeroUnit)
		{
			heroUnit = pHeroUnit;
			targetingHelper = new SkillTargetingHelper(pController, pHeroUnit);

			HeroSkillDataBag skillDataBag = GameData.Instance.HeroSkillData;
			skillData = skillDataBag.GetSkillData(skillDataBag.GetSkillIDByMarkAndLevel(pHeroUnit.HeroData.Skill1, pHeroUnit.SkillLevel));

			DataContainer<BattleSettingsData> settingsContainer = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
			battleSettingsData = settingsContainer.Data;
		}

		/// <summary>
		/// Raised with the skill each time it fires.
		/// </summary>
		public event Action<HeroSkillData> SkillFired;

		public IHeroSkillFirer SkillFirer { get; set; }

		/// <summary>
		/// Fires every effect of the skill that finds a target. pDamage is the hero's hit, on which
		/// the damage effects are based. False when nothing was fired, so the hero keeps its energy.
		/// </summary>
		public bool FireSkill(Damage pDamage, IAttackableEntity pTarget)
		{
			if (skillData == null)
			{
				return false;
			}

			bool fired = false;

			HeroSkillEnhancementData enhancement = skillData.Enhance;
			if (enhancement != null && GatherTargets(enhancementTargets, enhancement.TargetType, enhancement.TargetSelection,
				enhancement.TargetCount, enhancement.Range, pTarget, IsLivingTarget))
			{
				Action apply = () => ApplyEnhancement(enhancement, pDamage);
				if (SkillFirer != null)
				{
					SkillFirer.FireEnhancementSkill(enhancement, enhancementTargets, apply);
				}
				else
				{
					apply();
				}
				fired = true;
			}

			HeroSkillBufferData buffer = skillData.Buffer;
			if (buffer != null && GatherTargets(bufferTargets, buffer.TargetType, buffer.TargetSelection,
				buffer.TargetCount, buffer.Range, pTarget, (pEntity) => CanReceiveBuffer(buffer, pEntity)))
			{
				Action apply = () => ApplyBuffer(buffer);
				if (SkillFirer != null)
				{
					SkillFirer.FireBufferSkill(buffer, bufferTargets, apply);
				}
				else
				{
					apply();
				}
				fired = true;
			}

			HeroSkillTimedDamageData timed = skillData.TimedDamage;
			if (timed != null && GatherTargets(timedDamageTargets, timed.TargetType, timed.TargetSelection,
				timed.TargetCount, timed.Range, pTarget, IsLivingTarget))
			{
				Action apply = () => StartTimedDamage(timed, pDamage);
				if (SkillFirer != null)
				{
					SkillFirer.FireTimeDamageSkill(timed, timedDamageTargets, apply);
				}
				else
				{
					apply();
				}
				fired = true;
			}

			if (fired)
			{
				if (battleSettingsData.ShouldLogSkillRealTime)
				{
					UnityEngine.Debug.Log(heroUnit.DebugName + " is firing skill " + skillData.Name + " on target " + BattleUtils.GetAttackableEntityDebugName(pTarget));
				}
				if (SkillFired != null)
				{
					SkillFired(skillData);
				}
			}
			return fired;
		}

		/// <summary>
		/// Deals the ticks of timed damage that are due.
		/// </summary>
		public void Update()
		{
			while (timedDamageTicksLeft > 0 && UnityEngine.Time.time >= nextTimedDamageTick)
			{
				--timedDamageTicksLeft;
				nextTimedDamageTick += skillData.TimedDamage.Interval * 0.001f;
				foreach (IAttackableEntity target in timedDamageTargets)
				{
					if (target.CurrentHealth > 0f)
					{
						target.ReceiveDamage(timedDamage);
					}
				}
			}
		}

		/// <summary>
		/// Applies one buffer type to pTarget for pDuration seconds (negative: the whole battle).
		/// pValue is a fraction: 0.25 raises the attribute by a quarter of its base. Coma ignores
		/// pValue and stuns the target.
		/// </summary>
		public static void ProcessBufferOnUnit(HeroSkillBufferData.BufferType pType, IAttackableEntity pTarget, float pDuration, float pValue)
		{
			if (pType == HeroSkillBufferData.BufferType.Coma)
			{
				IComableEntity comable = pTarget as IComableEntity;
				if (comable != null)
				{
					comable.ReceiveComaSpell(pDuration);
				}
				return;
			}

			IAttributeModifiableEntity modifiable = pTarget as IAttributeModifiableEntity;
			AttributeType attribute = GetBufferAttribute(pType);
			if (modifiable != null && modifiable.AttributeModifier != null && modifiable.AttributeModifier.CanModifyAttribute(attribute))
			{
				// A faster attack is a shorter interval, so the attack speed buffer works inversely.
				float percentage = (pType == HeroSkillBufferData.BufferType.AttackSpeed) ? -pValue : pValue;
				modifiable.AttributeModifier.ModifyAttribute(attribute, percentage, pDuration);
			}
		}

		/// <summary>
		/// The attribute each buffer type changes. Received damage is scaled through the damage
		/// absorption factor, so a positive value makes the target take more damage.
		/// </summary>
		private static AttributeType GetBufferAttribute(HeroSkillBufferData.BufferType pType)
		{
			switch (pType)
			{
				case HeroSkillBufferData.BufferType.ReceivedDamage:
					return AttributeType.DamageAbsorption;
				case HeroSkillBufferData.BufferType.AttackSpeed:
					return AttributeType.AttackInterval;
				case HeroSkillBufferData.BufferType.MoveSpeed:
					return AttributeType.MovingSpeed;
				case HeroSkillBufferData.BufferType.AttackPower:
					return AttributeType.AttackingPower;
			}
			return AttributeType.None;
		}

		private bool GatherTargets(List<IAttackableEntity> pTargets, HeroSkillTargetType pTargetType, HeroSkillTargetSelection pSelection,
			int pTargetCount, int pRange, IAttackableEntity pTarget, SkillTargetingHelper.SkillTargetValidator pValidator)
		{
			pTargets.Clear();
			// These two types reuse the targets an earlier effect of this firing picked.
			if (pTargetType == HeroSkillTargetType.EnhancementTargets || pTargetType == HeroSkillTargetType.BufferTargets)
			{
				List<IAttackableEntity> earlierTargets = (pTargetType == HeroSkillTargetType.EnhancementTargets) ? enhancementTargets : bufferTargets;
				foreach (IAttackableEntity entity in earlierTargets)
				{
					if (pValidator(entity))
					{
						pTargets.Add(entity);
					}
				}
			}
			else
			{
				targetingHelper.GatherTargets(pTargets, pTargetType, pSelection, pTargetCount, pRange, pTarget, pValidator);
			}
			return pTargets.Count > 0;
		}

		private static bool IsLivingTarget(IAttackableEntity pEntity)
		{
			return pEntity != null && pEntity.CurrentHealth > 0f;
		}

		private static bool CanReceiveBuffer(HeroSkillBufferData pBuffer, IAttackableEntity pEntity)
		{
			if (!IsLivingTarget(pEntity))
			{
				return false;
			}
			foreach (HeroSkillBufferData.BufferType type in pBuffer.Type)
			{
				if (type == HeroSkillBufferData.BufferType.Coma ? pEntity is IComableEntity : pEntity is IAttributeModifiableEntity)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Value is a percentage: of the target's max health for RestoreHp and DamageByMaxHp, of the
		/// hero's hit for DealDamage.
		/// </summary>
		private void ApplyEnhancement(HeroSkillEnhancementData pEnhancement, Damage pDamage)
		{
			float fraction = pEnhancement.Value * 0.01f;
			foreach (IAttackableEntity target in enhancementTargets)
			{
				switch (pEnhancement.Action)
				{
					case HeroSkillEnhancementData.ActionType.RestoreHp:
						target.UpdateHealth(target.MaxHealth * fraction);
						break;
					case HeroSkillEnhancementData.ActionType.DealDamage:
						target.ReceiveDamage(CreateSkillDamage(pDamage.BasicAttackDamage * fraction, pDamage));
						break;
					case HeroSkillEnhancementData.ActionType.DamageByMaxHp:
						target.ReceiveDamage(CreateSkillDamage(target.MaxHealth * fraction, pDamage));
						break;
				}
			}
		}

		/// <summary>
		/// Duration is in milliseconds and Value a percentage, as in the skill data.
		/// </summary>
		private void ApplyBuffer(HeroSkillBufferData pBuffer)
		{
			foreach (IAttackableEntity target in bufferTargets)
			{
				foreach (HeroSkillBufferData.BufferType type in pBuffer.Type)
				{
					ProcessBufferOnUnit(type, target, pBuffer.Duration * 0.001f, pBuffer.Value * 0.01f);
				}
			}
		}

		/// <summary>
		/// Each tick deals FixedValue plus Value percent of the hero's hit; the first tick comes one
		/// Interval (milliseconds) after firing.
		/// </summary>
		private void StartTimedDamage(HeroSkillTimedDamageData pTimedDamage, Damage pDamage)
		{
			timedDamage = CreateSkillDamage(pTimedDamage.FixedValue + pDamage.BasicAttackDamage * pTimedDamage.Value * 0.01f, pDamage);
			timedDamageTicksLeft = pTimedDamage.RepeatCount;
			nextTimedDamageTick = UnityEngine.Time.time + pTimedDamage.Interval * 0.001f;
		}

		private Damage CreateSkillDamage(float pAmount, Damage pHeroHit)
		{
			return new Damage(pAmount, UnitCategory.Hero, pHeroHit.TypeOfAttack, DamageType.Skill, heroUnit);
		}
	}
}
