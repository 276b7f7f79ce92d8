/*
 * Star-upgrade dialog for one hero. It shows the current stats, the stats the next tier would have
 * at the same level, and the gold, honor and flame costs, and it sends the upgrade request only
 * when all requirements hold. SetupDialog subscribes to the hero list, player data and mission
 * data, then calls SetUI once. SetUI caches all three data objects and the hero index, so each
 * change handler can rebuild the whole dialog from one fresh object and the two cached ones.
 * SetRequirements decides canUpgrade, which both grays the button and gates the click handler.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI.Hero;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class HeroUpgradeSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "HeroUpgrade";

        private const string PARAM_HERO_INDEX = "__hero_index__";

        public UILabel HeroName;

        public UITexture HeroTexture;

        public UISprite ColoredBacking;

        public UISprite ColoredCorner;

        public UISprite ColoredInfoBacking;

        public UISprite CarrerIcon;

        public UISprite ButtonSprite;

        /// <summary>
        /// One effect object per quality value. Only the one at the hero's quality index is active.
        /// </summary>
        [SerializeField]
        private GameObject[] UIFX;

        /// <summary>
        /// In each stat row, InfoLabel is filled by SetHeroInformation, UpgradingLabel by the
        /// current tier and UpgradingNextLabel by the next tier.
        /// </summary>
        public HeroUpgradeAttributeDisplay3 StarLabelSet;

        public HeroUpgradeAttributeDisplay3 LevelLabelSet;

        public HeroUpgradeAttributeDisplay3 DamageLabelSet;

        public HeroUpgradeAttributeDisplay3 HealthLabelSet;

        public HeroUpgradeAttributeDisplay3 AttackRateLabelSet;

        public HeroUpgradeAttributeDisplay3 MoveSpeedLabelSet;

        public HeroUpgradeCostDisplay CostLabelSet;

        private DataContainer<PlayerHeroData> playerHeroDataContainer;

        private DataContainer<PlayerData> playerDataContainer;

        private DataContainer<MissionSharedData> missionDataContainer;

        /// <summary>
        /// Cached by SetUI so a handler for one container can reuse the other two.
        /// </summary>
        private PlayerHeroData playerHeroData;

        private PlayerData playerData;

        private MissionSharedData missionData;

        private int heroIndex;

        /// <summary>
        /// Result of the last SetRequirements call. OnButtonUpgradeGetClick sends nothing while
        /// this is false.
        /// </summary>
        private bool canUpgrade;

        public static void OpenWindow(int pHeroIndexID)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary["__hero_index__"] = pHeroIndexID;
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader("HeroUpgrade"), dictionary, null);
        }

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            // OpenWindow stores an int under this same literal key, so the two strings must match
            // for the cast to succeed.
            int pHeroIndex = (int)parameters["__hero_index__"];
            this.playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
            this.playerHeroDataContainer.OnDataChanged += new DataContainer<PlayerHeroData>.DataChangedDelegate(this.OnHeroMapDataChangleHandler);
            this.playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
            this.playerDataContainer.OnDataChanged += new DataContainer<PlayerData>.DataChangedDelegate(this.OnPlayerMapDataChangleHandler);
            this.missionDataContainer = DataCenter.Instance.GetData<MissionSharedData>("JALVEDOR.SharedData.MissionSharedData.Data");
            this.missionDataContainer.OnDataChanged += new DataContainer<MissionSharedData>.DataChangedDelegate(this.OnMissionDataChangeHandler);
            // Initial draw from the data the containers already hold.
            this.SetUI(this.playerHeroDataContainer.Data, this.playerDataContainer.Data, this.missionDataContainer.Data, pHeroIndex);
            this.SetTitle();
            base.SetupDialog(parameters, onSetupDone);
        }

        private void OnHeroMapDataChangleHandler(PlayerHeroData pPlayerHeroData)
        {
            this.SetUI(pPlayerHeroData, this.playerData, this.missionData, this.heroIndex);
        }

        private void OnPlayerMapDataChangleHandler(PlayerData pPlayerData)
        {
            this.SetUI(this.playerHeroData, pPlayerData, this.missionData, this.heroIndex);
        }

        private void OnMissionDataChangeHandler(MissionSharedData pMissionData)
        {
            this.SetUI(this.playerHeroData, this.playerData, pMissionData, this.heroIndex);
        }

        private void SetUI(PlayerHeroData pPlayerHeroData, PlayerData pPlayerData, MissionSharedData pMissionData, int pHeroIndex)
        {
            this.playerHeroData = pPlayerHeroData;
            this.playerData = pPlayerData;
            this.missionData = pMissionData;
            this.heroIndex = pHeroIndex;
            // The hero index must be present in the list, since the entity is used here without a
            // null check.
            HeroEntity heroInfoByID = this.playerHeroData.GetHeroInfoByID(this.heroIndex);
            HeroData heroData = GameData.Instance.HeroData.GetHeroData(heroInfoByID.HeroID);
            // Next-tier record looked up by NextId. When that lookup yields null, the result
            // column shows dashes.
            HeroData heroData2 = GameData.Instance.HeroData.GetHeroData(heroData.NextId);
            this.SetHeroInformation(heroInfoByID.Lvl, heroData);
            this.SetResultInformation(heroInfoByID.Lvl, heroData, heroData2);
            this.SetRequirements(heroInfoByID.Lvl, heroData, this.playerData, this.missionData);
        }

        private void SetHeroInformation(int pLevel, HeroData pBaseHeroData)
        {
            // Stats at the hero's current level. The level label wraps the current/max text in
            // text 1887.
            HeroData heroData = HeroData.AtLevel(pBaseHeroData, pLevel);
            this.HeroName.text = TextHelper.GetText(pBaseHeroData.NameId);
            TextureImageManager.Instance.SetHeroUpgradePose(heroData.Id, this.HeroTexture);
            this.StarLabelSet.InfoLabel.text = heroData.Star.ToString();
            this.LevelLabelSet.InfoLabel.text = TextHelper.GetFormatedText(1887, new object[]
                                                                           {
                                                                               TextHelper.GetDividedText(pLevel, heroData.MaxLvl)
                                                                           });
            this.ColoredBacking.spriteName = UIUtil.getHeroColorBackingSpriteName(heroData.Quality);
            this.ColoredCorner.spriteName = UIUtil.getHeroColorCornerSpriteName(heroData.Quality);
            this.CarrerIcon.spriteName = UIUtil.GetHeroCareerSpriteName(heroData.Career);
            this.DamageLabelSet.InfoLabel.text = heroData.Attack.ToString("N0");
            this.HealthLabelSet.InfoLabel.text = heroData.HP.ToString("N0");
            this.AttackRateLabelSet.InfoLabel.text = heroData.AttackSpeed.ToString("N0");
            this.MoveSpeedLabelSet.InfoLabel.text = heroData.MoveSpeed.ToString("N0");
            for (int i = 0; i < this.UIFX.Length; i++)
            {
                NGUITools.SetActive(this.UIFX[i], i == (int)heroData.Quality);
            }
        }

        private void SetResultInformation(int pLevel, HeroData pBaseHeroData, HeroData pBaseNextHeroData)
        {
            HeroData heroData = HeroData.AtLevel(pBaseHeroData, pLevel);
            this.StarLabelSet.UpgradingLabel.text = heroData.Star.ToString();
            this.LevelLabelSet.UpgradingLabel.text = TextHelper.GetDividedText(pLevel, heroData.MaxLvl);
            this.DamageLabelSet.UpgradingLabel.text = heroData.Attack.ToString("N0");
            this.HealthLabelSet.UpgradingLabel.text = heroData.HP.ToString("N0");
            this.AttackRateLabelSet.UpgradingLabel.text = heroData.AttackSpeed.ToString("N0");
            this.MoveSpeedLabelSet.UpgradingLabel.text = heroData.MoveSpeed.ToString("N0");
            if (pBaseNextHeroData != null)
            {
                // The next tier is evaluated at the same level as the current one. Example: at
                // level 25, both columns show stats for level 25, one per tier.
                HeroData heroData2 = HeroData.AtLevel(pBaseNextHeroData, pLevel);
                this.StarLabelSet.UpgradingNextLabel.text = heroData2.Star.ToString();
                this.LevelLabelSet.UpgradingNextLabel.text = TextHelper.GetDividedText(pLevel, heroData2.MaxLvl);
                this.DamageLabelSet.UpgradingNextLabel.text = heroData2.Attack.ToString("N0");
                this.HealthLabelSet.UpgradingNextLabel.text = heroData2.HP.ToString("N0");
                this.AttackRateLabelSet.UpgradingNextLabel.text = heroData2.AttackSpeed.ToString("N0");
                this.MoveSpeedLabelSet.UpgradingNextLabel.text = heroData2.MoveSpeed.ToString("N0");
            }
            else
            {
                // With no next tier, every next-value label shows a dash.
                this.StarLabelSet.UpgradingNextLabel.text = "-";
                this.LevelLabelSet.UpgradingNextLabel.text = "-";
                this.DamageLabelSet.UpgradingNextLabel.text = "-";
                this.HealthLabelSet.UpgradingNextLabel.text = "-";
                this.AttackRateLabelSet.UpgradingNextLabel.text = "-";
                this.MoveSpeedLabelSet.UpgradingNextLabel.text = "-";
            }
            this.ColoredInfoBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName(heroData.Quality);
        }

        private void SetRequirements(int pLevel, HeroData pHeroData, PlayerData pPlayerData, MissionSharedData pMissionData)
        {
            this.canUpgrade = true;
            // The level must equal NeedLvl exactly. With NeedLvl 40, level 40 passes while 39 and
            // 41 fail.
            bool hasRequiredLevel = pLevel == pHeroData.NeedLvl;
            bool hasEnoughGold = pHeroData.NeedGold <= pPlayerData.Gold;
            bool hasEnoughHonor = pHeroData.NeedHonor <= pPlayerData.Honor;
            // Flames are the stars summed over passed missions, as counted in getFlameCount.
            bool hasEnoughFlames = pHeroData.DungeonStar <= this.getFlameCount(pMissionData);
            this.CostLabelSet.Set(pHeroData.NeedGold, pHeroData.NeedHonor, pHeroData.DungeonStar);
            // Each cost turns red when the player is short of it and white otherwise,
            // independently of the other costs.
            this.CostLabelSet.SetColor((!hasEnoughGold) ? Color.red : Color.white, (!hasEnoughHonor) ? Color.red : Color.white, (!hasEnoughFlames) ? Color.red : Color.white);
            // All four checks must hold, and this result replaces the true set at the start of the
            // method.
            this.canUpgrade = (hasRequiredLevel && hasEnoughGold && hasEnoughHonor && hasEnoughFlames);
            // Grayscale only changes the look of the button; the click handler checks canUpgrade
            // itself.
            this.ButtonSprite.IsGrayscaled = !this.canUpgrade;
        }

        private int getFlameCount(MissionSharedData pMissionData)
        {
            int flameCount = 0;
            // Example: passed missions 0, 4 and 9, with 2 stars on 4 and 3 stars on 9, give 5. IDs
            // of 0 or below are skipped.
            foreach (int missionId in pMissionData.GetPassedMissions())
            {
                if (missionId > 0)
                {
                    flameCount += pMissionData.GetStarCount(missionId);
                }
            }
            return flameCount;
        }

        public void OnButtonUpgradeGetClick()
        {
            if (this.canUpgrade)
            {
                // The dialog stays open after the request and redraws through its data handlers
                // whenever a container reports a change.
                NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_UPGRADESTAR_HERO", this.heroIndex);
            }
        }

        private void OnDestroy()
        {
            // All three subscriptions made in SetupDialog are removed; a handler left attached
            // would keep this section referenced and keep calling SetUI.
            this.playerHeroDataContainer.OnDataChanged -= new DataContainer<PlayerHeroData>.DataChangedDelegate(this.OnHeroMapDataChangleHandler);
            this.playerDataContainer.OnDataChanged -= new DataContainer<PlayerData>.DataChangedDelegate(this.OnPlayerMapDataChangleHandler);
            this.missionDataContainer.OnDataChanged -= new DataContainer<MissionSharedData>.DataChangedDelegate(this.OnMissionDataChangeHandler);
        }
    }
}
