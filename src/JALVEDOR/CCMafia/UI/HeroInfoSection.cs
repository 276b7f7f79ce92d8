/*
 * Shows one owned hero in a details dialog, with its stats at its current level, skill, talent,
 * lock state and whether a star upgrade is open, and routes its buttons to the consume, upgrade,
 * lock and talent-reroll flows. OpenWindow pushes the dialog with the hero index, and SetupDialog
 * reads that index back. SetupDialog then subscribes to the shared hero list and to reroll
 * confirmations and draws the UI at once. Each hero-list change passes through
 * OnHeroMapDataChangleHandler to UpdateUI, which refreshes attributes, skill and talent in turn.
 * OnDestroy undoes both subscriptions and releases the streamed hero texture.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class HeroInfoSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "HeroInfo";

        private const string PARAM_HERO_INDEX = "__param_hero_index__";

        /// <summary>
        /// Hero index taken from the dialog parameters. It finds the hero in the player's list and
        /// is sent with every lock, consume, upgrade and reroll request.
        /// </summary>
        private int heroIndexID;

        /// <summary>
        /// Static hero record scaled to the hero's current level. It is rebuilt on each UpdateUI
        /// and then read by the attribute and skill updates.
        /// </summary>
        private HeroData HeroData;

        /// <summary>
        /// Last entity looked up for heroIndexID. It becomes null when the hero is no longer in the
        /// list.
        /// </summary>
        private HeroEntity pHeroEntity;

        private DataContainer<PlayerHeroData> playerDataContainer;

        public GameObject gameObjectLock;

        public GameObject gameObjectUnLock;

        public GameObject gameObjectConsume;

        public GameObject gameObjectReRoll;

        public UISprite UpgradeSpriteBacking;

        public BoxCollider UpgradeButtonCollider;

        public UITexture HeroTexture;

        public UISprite CareerSprite;

        public UILabel HeroStar;

        public UILabel HeroLV;

        public UILabel HeroAttack;

        public UILabel HeroAttackSpeed;

        public UILabel HeroHp;

        public UILabel HeroMoveSpeed;

        public UILabel HeroExp;

        public UILabel HeroName;

        public int SkillId;

        public int TalentId;

        public UISprite HeroSkillIcon;

        public UILabel HeroSkillComment;

        public UILabel HeroSkillName;

        public UILabel HeroSkillLevel;

        public UILabel HeroSkillExp;

        public UISprite HeroTalentIcon;

        public UILabel HeroTalentComment;

        public UILabel HeroTalentName;

        public UILabel HeroTalentLevel;

        public UILabel TalentRerollLabel;

        public GameObject HeroTalentIconBackground;

        public UIProgressBar HeroExpProgress;

        public UIProgressBar SkillExpProgress;

        public UISprite NameColorBacking;

        public UISprite CornerColorBacking;

        public UISprite SkillColoredBacking;

        public GameObject TalentContentsRoot;

        public GameObject SkillProgressRoot;

        public GameObject StatsContentsRoot;

        public GameObject BottomContentsRoot;

        /// <summary>
        /// One effect object per quality value. UpdateUI keeps only the one at the hero's quality
        /// index active.
        /// </summary>
        [SerializeField]
        private GameObject[] UIFX;

        /// <summary>
        /// Pulses while a star upgrade is available and is stopped otherwise.
        /// </summary>
        [SerializeField]
        private SpriteUIFXPlayer StarPulseUIFX;

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            // OpenWindow stores an int under this same literal key, so the two strings must stay
            // in sync or the lookup and cast fail.
            this.heroIndexID = (int)parameters["__param_hero_index__"];
            NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CONFIRM_REROLL_TALENT", new NotifyDelegate<int, int, int>(this.ConfirmRerollHandler));
            this.playerDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
            this.playerDataContainer.OnDataChanged += new DataContainer<PlayerHeroData>.DataChangedDelegate(this.OnHeroMapDataChangleHandler);
            // Draws the UI from the data the container already holds, rather than waiting for the
            // next change event.
            this.OnHeroMapDataChangleHandler(this.playerDataContainer.Data);
            this.SetTitle();
            // Base setup runs last, after the labels are filled and the title is set.
            base.SetupDialog(parameters, onSetupDone);
        }

        private void OnHeroMapDataChangleHandler(PlayerHeroData pPlayerHeroData)
        {
            this.pHeroEntity = pPlayerHeroData.GetHeroInfoByID(this.heroIndexID);
            // When the hero is missing from the list, the UI keeps showing its last state.
            if (this.pHeroEntity == null)
            {
                return;
            }
            this.UpdateUI(this.pHeroEntity);
        }

        public static void OpenWindow(int pHeroIndexID)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary["__param_hero_index__"] = pHeroIndexID;
            // Loads the HeroInfo scene as a dialog on the window stack, with no completion
            // callback.
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader("HeroInfo"), dictionary, null);
        }

        private void UpdateUI(HeroEntity pHeroEntity)
        {
            // Looks up the static record by hero type, then derives its stats at the entity's
            // level.
            HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroEntity.HeroID);
            this.HeroData = JALVEDOR.CCMafia.Data.HeroData.AtLevel(heroData, pHeroEntity.Lvl);
            this.UpdateHeroAttributeUI(pHeroEntity);
            this.UpdateHeroSkillInformationBySkillId(pHeroEntity, this.HeroData);
            this.UpdateHeroTalentInfomation(pHeroEntity.TalentId);
            // Example: with Quality 2 only UIFX[2] is active. A quality past the end of the array
            // leaves every effect off.
            for (int i = 0; i < this.UIFX.Length; i++)
            {
                NGUITools.SetActive(this.UIFX[i], i == (int)this.HeroData.Quality);
            }
        }

        private void UpdateHeroAttributeUI(HeroEntity pHeroEntity)
        {
            this.HeroName.text = TextHelper.GetText(this.HeroData.NameId);
            this.HeroAttack.text = this.HeroData.Attack.ToString("N0");
            this.HeroAttackSpeed.text = this.HeroData.AttackSpeed.ToString();
            this.HeroHp.text = this.HeroData.HP.ToString("N0");
            this.HeroMoveSpeed.text = this.HeroData.MoveSpeed.ToString();
            this.HeroExp.text = this.HeroData.Exp.ToString();
            this.HeroStar.text = this.HeroData.Star.ToString();
            // Text 1887 is formatted with the level, then joined with the level cap through
            // GetDividedText.
            this.HeroLV.text = TextHelper.GetDividedText(TextHelper.GetFormatedText(1887, new object[]
                                                                                    {
                                                                                        pHeroEntity.Lvl
                                                                                    }), this.HeroData.MaxLvl);
            // Exactly one of the lock and unlock objects is shown, matching the entity's lock
            // flag.
            this.gameObjectLock.SetActive(pHeroEntity.Lock);
            this.gameObjectUnLock.SetActive(!pHeroEntity.Lock);
            // A star upgrade needs the level cap reached and a NextId other than -1. Example: Lvl
            // 40, MaxLvl 40 and NextId 12 give true, while Lvl 39 gives false.
            bool canUpgradeStar = pHeroEntity.Lvl >= this.HeroData.MaxLvl && this.HeroData.NextId != -1;
            // Grayscale plus a disabled collider makes the upgrade button both look and act
            // inactive.
            this.UpgradeSpriteBacking.IsGrayscaled = !canUpgradeStar;
            this.UpgradeButtonCollider.enabled = canUpgradeStar;
            if (canUpgradeStar)
            {
                this.StarPulseUIFX.Play();
            }
            else
            {
                this.StarPulseUIFX.Stop();
            }
            // UIUtil turns the level and total XP into progress within the current level. The same
            // pair drives both the bar and the label below.
            int displayXP = UIUtil.GetDisplayXP(pHeroEntity.Lvl, pHeroEntity.Exp);
            int displayMaxXP = UIUtil.GetDisplayMaxXP(pHeroEntity.Lvl);
            this.CareerSprite.spriteName = UIUtil.GetHeroCareerSpriteName(this.HeroData.Career);
            this.NameColorBacking.spriteName = UIUtil.getHeroColorBackingSpriteName(this.HeroData.Quality);
            this.CornerColorBacking.spriteName = UIUtil.getHeroColorCornerSpriteName(this.HeroData.Quality);
            this.SkillColoredBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName(this.HeroData.Quality);
            TextureImageManager.Instance.SetHeroInfoPose(pHeroEntity.HeroID, this.HeroTexture);
            this.HeroExpProgress.value = (float)displayXP / (float)displayMaxXP;
            this.HeroExp.text = TextHelper.GetDividedText(displayXP, displayMaxXP);
        }

        private void UpdateHeroTalentInfomation(int nTalentID)
        {
            // Talent data is looked up by ID. An unknown ID leaves the talent widgets unchanged.
            HeroTalentData heroTalentDataByIdFromServer = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(nTalentID);
            if (heroTalentDataByIdFromServer != null)
            {
                this.HeroTalentIcon.spriteName = heroTalentDataByIdFromServer.Icon;
                this.HeroTalentComment.text = GameData.Instance.Textdata.GetTextEntry(heroTalentDataByIdFromServer.TextId).Text;
                this.HeroTalentName.text = GameData.Instance.Textdata.GetTextEntry(heroTalentDataByIdFromServer.NameId).Text;
                // The talent level is shown against a fixed cap of 5.
                this.HeroTalentLevel.text = TextHelper.GetDividedText(heroTalentDataByIdFromServer.Level, 5);
            }
        }

        private void UpdateHeroSkillInformationBySkillId(HeroEntity pHeroEntity, HeroData pHeroData)
        {
            // Skill level comes from accumulated skill XP and hero quality. It is then combined
            // with the skill mark Skill1 to find the skill record for that level.
            int skillLevel = HeroSkillLevelsDataBag.GetSkillLevel(pHeroEntity.SkillExp, pHeroData.Quality);
            int skillIDByMarkAndLevel = HeroManager.Instance.GetSkillIDByMarkAndLevel(pHeroData.Skill1, skillLevel);
            HeroSkillData skillData = GameData.Instance.HeroSkillData.GetSkillData(skillIDByMarkAndLevel);
            // Without a skill record the method returns early, so the visibility toggles at its
            // end are skipped as well.
            if (skillData == null)
            {
                return;
            }
            this.HeroSkillIcon.spriteName = skillData.Icon;
            this.HeroSkillComment.text = GameData.Instance.Textdata.GetTextEntry(skillData.TextId).Text;
            // The denominator is the number of levels defined for this skill's mark.
            this.HeroSkillLevel.text = TextHelper.GetDividedText(skillLevel, GameData.Instance.HeroSkillData.GetSkillLevelCountForMark(skillData.Mark));
            this.HeroSkillName.text = GameData.Instance.Textdata.GetTextEntry(skillData.NameId).Text;
            int displayMaxSkillXP = UIUtil.GetSkillDisplayMaxXP(skillLevel, pHeroData.Quality);
            int displaySkillXP = UIUtil.GetSkillDisplayXP(pHeroEntity.SkillExp, pHeroData.Quality);
            this.HeroSkillExp.text = TextHelper.GetDividedText(displaySkillXP, displayMaxSkillXP);
            this.SkillExpProgress.value = (float)displaySkillXP / displayMaxSkillXP;
            // Heroes with UnFight set to 1 hide the talent, skill progress, stats and bottom rows.
            // Any other value shows them.
            NGUITools.SetActive(this.TalentContentsRoot, pHeroData.UnFight != 1);
            NGUITools.SetActive(this.SkillProgressRoot, pHeroData.UnFight != 1);
            NGUITools.SetActive(this.StatsContentsRoot, pHeroData.UnFight != 1);
            NGUITools.SetActive(this.BottomContentsRoot, pHeroData.UnFight != 1);
        }

        public void OnButtonLockGetClick()
        {
            // Sends a lock request for this hero with the flag false. OnButtonUnLockGetClick sends
            // the same request with true.
            NotificationCenter.Instance.Notify<int, bool>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ISLOCK_HERO", this.heroIndexID, false);
        }

        public void OnButtonUnLockGetClick()
        {
            NotificationCenter.Instance.Notify<int, bool>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ISLOCK_HERO", this.heroIndexID, true);
        }

        public void OnButtonConsumeHeroGetClick()
        {
            HeroConsumeSection.OpenWindow(this.heroIndexID);
        }

        public void OnButtonUpgradeHeroStarGetClick()
        {
            HeroUpgradeSection.OpenWindow(this.heroIndexID);
        }

        public void OnButtonReRollHeroGetClick()
        {
            // The prompt shows HERO_REROLL_COST and checks it against currency type 2. The
            // callback then receives whether the player can pay.
            int talentRerollCost = HeroReRollConfirmSection.HERO_REROLL_COST;
            string title = TextHelper.GetText(68);
            string contents = TextHelper.GetFormatedText(1674, new object[]
                                                      {
                                                          talentRerollCost
                                                      });
            int assetType = 2;
            CostPromptPopup.OpenWindow(title, contents, talentRerollCost, assetType, new CostPromptPopup.ClickCallback(this.callbackForReRollHeroTalent));
        }

        private void callbackForReRollHeroTalent(bool hasEnoughCurrency)
        {
            // With enough currency the reroll confirm dialog opens for the same hero. Otherwise
            // the need-more-gems prompt opens.
            if (hasEnoughCurrency)
            {
                HeroReRollConfirmSection.OpenWindow(this.heroIndexID);
            }
            else
            {
                PromptPopup.OpenYouNeedMoreGemsWindow();
            }
        }

        private void ConfirmRerollHandler(int pType, int pHeroIndexID, int pTalentID)
        {
            // Only type 1 responses are handled. They refresh the talent panel from the talent ID
            // carried in the message, not from the hero entity.
            if (pType == 1)
            {
                this.UpdateHeroTalentInfomation(pTalentID);
            }
        }

        private void OnDestroy()
        {
            // A fresh delegate removes the earlier event handler because delegates bound to the
            // same target and method compare equal.
            this.playerDataContainer.OnDataChanged -= new DataContainer<PlayerHeroData>.DataChangedDelegate(this.OnHeroMapDataChangleHandler);
            NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CONFIRM_REROLL_TALENT", new NotifyDelegate<int, int, int>(this.ConfirmRerollHandler));
            // Releases the streamed texture that was loaded for the hero pose.
            TextureImageManager.DisposeStreamedTexture(this.HeroTexture);
        }
    }
}
