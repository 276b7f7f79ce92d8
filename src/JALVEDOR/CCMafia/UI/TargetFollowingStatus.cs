/*
 * Shows a health bar above a battle unit or building, and for heroes also an energy bar with level
 * and talent icons. One of the three Init methods sets the look for the target kind, then calls
 * Init, which subscribes to the shared battle data and applies it immediately. On each data change
 * the ID is looked up in the dictionary for its kind. A present entry updates the bars through
 * SetData; a missing one runs Remove, which notifies the owner, drops subscriptions and returns
 * the object to BattlePool. Hero bars stay hidden until OnUpdate sees the target enabled.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.NC;
using JALVEDOR.DC;

///@cond DOXYGEN_SHOW_INTERNAL
namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingStatus : TargetFollowingUI
    {
        [SerializeField]
        private UIProgressBar HealthBar;
        [SerializeField]
        private UIProgressBar EnergyBar;

        [SerializeField]
        private GameObject HeroUI;
        [SerializeField]
        private UILabel HeroLevel;
        [SerializeField]
        private UISprite HpBarSprite;
        [SerializeField]
        private UISprite TalentSprite;

        [SerializeField]
        private GameObject UIFXPrefab;
        /// <summary>
        /// Particle effect created under the talent sprite and replayed each time this hero fires a
        /// talent.
        /// </summary>
        private UnityEngine.ParticleSystem UIFX;

        private int ID;
        private StatusType type;

        private DataContainer<BattleData> battleDataContainer;

        /// <summary>
        /// Invoked from Remove with this status's ID and kind.
        /// </summary>
        public delegate void DeleteCallback(int ID, StatusType type);

        public enum StatusType
        {
            Building,
            Soldier,
            Hero
        }

        private DeleteCallback deleteCallback;

        /// <summary>
        /// While true, SetData keeps both bars hidden; only InitForHero sets it, and OnUpdate
        /// clears it once the target is enabled.
        /// </summary>
        private bool isWaitingForEnabledTarget;

        public TargetFollowingStatus()
        {
        }

        public void InitForBuilding(int pID, DeleteCallback pCallBack)
        {
            NGUITools.SetActive(HeroUI, false);
            // Buildings always use the non-attacker sprite.
            HpBarSprite.spriteName = GetHpSprite(false);
            SpaceOffsetY = 1;
            Init(pID, StatusType.Building, pCallBack);
        }

        public void InitForSoldier(int pID, bool pIsAttacker, DeleteCallback pCallBack)
        {
            NGUITools.SetActive(HeroUI, false);
            HpBarSprite.spriteName = GetHpSprite(pIsAttacker);
            SpaceOffsetY = 1;
            Init(pID, StatusType.Soldier, pCallBack);
        }

        public void InitForHero(int pID, int pLevel, int pTalentId, bool pIsAttacker, DeleteCallback pCallBack)
        {
            NGUITools.SetActive(HeroUI, true);
            HpBarSprite.spriteName = GetHpSprite(pIsAttacker);
            HeroLevel.text = pLevel.ToString();
            HeroTalentData talentData = JALVEDOR.CCMafia.Data.GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(pTalentId);
            if(talentData != null)
                TalentSprite.spriteName = talentData.Icon;
            SpaceOffsetY = 1.5f;
            // Both bars and the hero UI end this method hidden until OnUpdate sees the target
            // enabled. The default bar values are replaced by the first data push in Init.
            NGUITools.SetActive(HealthBar.gameObject, false);
            NGUITools.SetActive(EnergyBar.gameObject, false);
            NGUITools.SetActive(HeroUI, false);
            HealthBar.value = 1f;
            EnergyBar.value = 0f;
            isWaitingForEnabledTarget = true;

            // Created only on the first hero init, so a status reused from the pool keeps its
            // effect.
            if(UIFX == null)
                UIFX = NGUITools.AddChild(TalentSprite.gameObject, UIFXPrefab).GetComponent<UnityEngine.ParticleSystem>();

            // Registered only for heroes; Remove and OnDestroy unregister it for every kind.
            NotificationCenter.Instance.AddListener<int, int>(JALVEDOR.NC.Battle.BattleSystemNotification.HERO_FIRED_TALENT, OnTalentFired);

            Init(pID, StatusType.Hero, pCallBack);
        }

        private void Init(int pID, StatusType pType, DeleteCallback pCallBack)
        {
            // ID and type must be set before the first handler call below, which uses them to
            // choose the data entry.
            ID = pID;
            type = pType;
            deleteCallback = pCallBack;
            battleDataContainer = DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData");
            battleDataContainer.OnDataChanged += BattleDataChangeHandler;
            BattleDataChangeHandler(battleDataContainer.Data);

            ScreenOffsetY = 25;

            if(pType == StatusType.Soldier && battleDataContainer.Data.SoldierData.ContainsKey(ID))
            {
                if(battleDataContainer.Data.SoldierData[ID].SoldierID == (int)JALVEDOR.CCMafia.Data.SoldierData.SoldierType.GoblinDemolish || 
                   battleDataContainer.Data.SoldierData[ID].SoldierID == (int)JALVEDOR.CCMafia.Data.SoldierData.SoldierType.Giant || 
                   battleDataContainer.Data.SoldierData[ID].SoldierID == (int)JALVEDOR.CCMafia.Data.SoldierData.SoldierType.Wizard
                )
                {
                    // These three soldier types raise the bar by 2 on top of the base SpaceOffsetY
                    // of 1.
                    SpaceOffsetY += 2;
                }
            }
            // Offsets are pushed into the following data only after all adjustments; the manager
            // then refreshes this item.
            followingData.SetOffsets(SpaceOffsetX, SpaceOffsetY, SpaceOffsetZ, ScreenOffsetX, ScreenOffsetY);
            manager.UpdateSingleItem(followingData);
        }

        private void OnTalentFired(int pHeroID, int pTalentID)
        {
            if(ID == pHeroID)
            {
                // Clear before Play restarts the effect from the beginning, even if it is still
                // playing.
                UIFX.Clear();
                UIFX.Play();
            }
        }

        private void BattleDataChangeHandler(BattleData pData)
        {
            switch(type)
            {
                case StatusType.Building:
                    // A key missing from the battle data means the target is gone, so the status
                    // removes itself.
                    if(pData.BuildingData.ContainsKey(ID))
                    {
                        SetData(pData.BuildingData[ID].Health, pData.BuildingData[ID].MaxHealth);
                    }
                    else
                    {
                        Remove();
                    }
                    break;
                case StatusType.Soldier:
                    if(pData.SoldierData.ContainsKey(ID))
                    {
                        SetData(pData.SoldierData[ID].Health, pData.SoldierData[ID].MaxHealth);
                    }
                    else
                    {
                        Remove();
                    }
                    break;
                case StatusType.Hero:
                    if(pData.HeroData.ContainsKey(ID))
                    {
                        SetData(pData.HeroData[ID].Health, pData.HeroData[ID].MaxHealth, pData.HeroData[ID].Energy, pData.HeroData[ID].MaxEnergy);
                    }
                    else
                    {
                        Remove();
                    }
                    break;
            }
        }

        private void Remove()
        {
            // The owner is told first, then subscriptions are dropped and the object goes back to
            // the pool instead of being destroyed.
            if(deleteCallback != null)
            {
                deleteCallback(ID, type);
            }
            if(battleDataContainer != null)
            {
                battleDataContainer.OnDataChanged -= BattleDataChangeHandler;
            }
            NotificationCenter.Instance.RemoveListener<int, int>(JALVEDOR.NC.Battle.BattleSystemNotification.HERO_FIRED_TALENT, OnTalentFired);
            followingData.Dispose();
            BattlePool.Instance.Despawn(gameObject);
        }

        public void SetData(float pCurrentHealth, float pMaxHealth)
        {
            // An energy of -1 over 1 gives a negative ratio, which SetData treats as having no
            // energy bar.
            SetData(pCurrentHealth, pMaxHealth, -1.0f, 1.0f);
        }

        public void SetData(float pCurrentHealth, float pMaxHealth, float pCurrentEnergy, float pMaxEnergy)
        {
            float hp = pCurrentHealth/pMaxHealth;
            float Energy = pCurrentEnergy/pMaxEnergy;
            HealthBar.value = hp;
            EnergyBar.value = Energy;
            // Health shows only while above 0 and either damaged or paired with energy. For
            // example, a building at 50/100 gives 0.5 and shows, while at 100/100 it gives 1 with
            // energy -1 and hides; a full hero with energy 0.3 still shows. Energy shows whenever
            // its ratio is non-negative and health is above 0.
            NGUITools.SetActive(HealthBar.gameObject, (((hp > 0.0f) && ((hp < 1.0f) || (Energy >= 0.0f))) && (!isWaitingForEnabledTarget)));
            NGUITools.SetActive(EnergyBar.gameObject, ((Energy >= 0.0f) && (hp > 0.0f)) && (!isWaitingForEnabledTarget));
            // Position tracking follows health bar visibility, so hidden bars stop moving.
            isUpdatingPosition = HealthBar.gameObject.activeSelf;
        }

        protected override void OnUpdate()
        {
            if(isWaitingForEnabledTarget)
            {
                if(followingData.IsTargetEnabled())
                {
                    isWaitingForEnabledTarget = false;
                    // The bars already hold ratios, so passing maxima of 1 reapplies the stored
                    // values now that the waiting flag is cleared.
                    SetData(HealthBar.value, 1, EnergyBar.value, 1);
                    NGUITools.SetActive(HeroUI, true);
                }
            }
        }

        private string GetHpSprite(bool pIsAttacker)
        {
            // Attackers get a green bar and defenders a red one.
            return pIsAttacker ? "meter_hp_green" : "meter_hp_red";
        }

        protected override void OnDestroy()
        {
            // Covers destruction when Remove has not run, so the data handler and talent listener
            // are still detached.
            if(battleDataContainer != null)
            {
                battleDataContainer.OnDataChanged -= BattleDataChangeHandler;
            }
            NotificationCenter.Instance.RemoveListener<int, int>(JALVEDOR.NC.Battle.BattleSystemNotification.HERO_FIRED_TALENT, OnTalentFired);
            base.OnDestroy();
        }
    }
}
///@endcond
