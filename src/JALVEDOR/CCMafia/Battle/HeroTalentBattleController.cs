/*
 * Sets up one hero's talent for a battle. It looks the talent up by server id in GameData, creates
 * the processor that matches its type, and subscribes to the processor's HeroTalentFired event. On
 * Attacking, ReceivingDamage or Dying firings, the handler plays the talent's special and sound
 * effects when they are set. It then broadcasts the hero's unique unit id and the talent id
 * through NotificationCenter. WillPlayReviveTalent tells callers whether a revive talent still has
 * usage left.
 */
using System;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Audio;

namespace JALVEDOR.CCMafia.Battle
{
	public class HeroTalentBattleController
	{
		public AbstractBattleTalentProcessor TalentProcessor { get; private set; }
		
		public HeroTalentData HeroTalentData { get; private set; }

		public BattleHeroMobileUnit HeroUnit { get; private set; }

		private TalentSpecialEffectPlayer specialEffectPlayer;

		public HeroTalentBattleController(BattleHeroMobileUnit pHeroUnit, int pTalentId)
		{
			HeroTalentData heroTalentData = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(pTalentId);
			this.HeroUnit = pHeroUnit;
			if (heroTalentData != null)
			{
				this.HeroTalentData = heroTalentData;
				this.CreateProcessor(heroTalentData, pHeroUnit);
				
			}
			else
			{
				// An unknown id gets a data-less GenericTalentProcessor, and HeroTalentData stays
				// null.
				this.TalentProcessor = new GenericTalentProcessor();
			}
			// May be null; the fired handler checks for that before playing a special effect.
			this.specialEffectPlayer = this.HeroUnit.SceneObject.GetComponent<TalentSpecialEffectPlayer>();
			this.TalentProcessor.HeroTalentFired += new Action<AbstractBattleTalentProcessor, HeroTalentTrigger>(this.HeroTalentFiredEventHandler);
		}

		private void HeroTalentFiredEventHandler(AbstractBattleTalentProcessor pTalentProcessor, HeroTalentTrigger pMoment)
		{
			// Firings at any other moment, such as initialization, produce no effects and no
			// notification.
			switch (pMoment)
			{
                case HeroTalentTrigger.ReceivingDamage:
                case HeroTalentTrigger.Attacking:
                case HeroTalentTrigger.Dying:
                    if (!string.IsNullOrEmpty(pTalentProcessor.TalentData.SpecialEffectId)
                        && this.specialEffectPlayer != null)
                    {
                        this.specialEffectPlayer.PlaySpecialEffect(pTalentProcessor.TalentData.SpecialEffectId);
                    }

                    // The sound does not depend on the special-effect player being present.
                    if (!string.IsNullOrEmpty(pTalentProcessor.TalentData.SoundEffectId))
                    {
                        SoundFXManager.Instance.PlaySoundFX(pTalentProcessor.TalentData.SoundEffectId, 0f);
                    }

                    NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.BattleSystem.HERO_FIRED_TALENT", this.HeroUnit.UniqueUnitId, pTalentProcessor.TalentData.Id);
                    break;
			}
		}

		/// <summary>
		/// Maps each talent type to its processor; OriginalGangsta gets a GenericTalentProcessor
		/// that holds the data but no hero unit.
		/// </summary>
		private void CreateProcessor(HeroTalentData pData, BattleHeroMobileUnit pHeroUnit)
		{
			switch (pData.Type)
			{
				case HeroTalentType.AttributeChange:
					this.TalentProcessor = new AttributeChangeTalentProcessor(pHeroUnit, pData);
					return;

				case HeroTalentType.Buffer:
					this.TalentProcessor = new BufferTalentProcessor(pHeroUnit, pData);
					return;

				case HeroTalentType.CauseDamage:
					this.TalentProcessor = new CauseDamageTalentProcessor(pHeroUnit, pData);
					return;

                case HeroTalentType.DamageAbsorption:
                    this.TalentProcessor = new DamageAbsorptionTalentProcessor(pHeroUnit, pData);
                    return;

				case HeroTalentType.InflictedDamageEnhancement:
					this.TalentProcessor = new InflictedDamageEnhancementTalentProcessor(pHeroUnit, pData);
					return;

				case HeroTalentType.OriginalGangsta:
					this.TalentProcessor = new GenericTalentProcessor(pData);
					return;

				case HeroTalentType.RoleModel:
					this.TalentProcessor = new RoleModelTalentProcessor(pHeroUnit, pData);
					return;

				case HeroTalentType.Revive:
					this.TalentProcessor = new ReviveTalentProcessor(pHeroUnit, pData);
					return;
			}
		}

        public bool WillPlayReviveTalent()
        {
            bool result = false;
            // False for the unknown-talent fallback, because HeroTalentData is null there.
            result = (this.HeroTalentData != null 
                && this.HeroTalentData.Type == HeroTalentType.Revive 
                && !this.TalentProcessor.IsUsageExpired());
            return result;
        }
	}
}
