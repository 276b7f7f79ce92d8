/*
 * Lets the player roll a hero's talent: it shows a candidate talent and offers to roll again for
 * gems, keep it or walk away. SetupDialog stores its arguments, listens for reroll responses and
 * sends a roll request with type 0, but holds back base setup. RerollHandler shows each type 0
 * response and completes base setup only on the first one, so the dialog opens once a candidate
 * exists. Keeping sends a type 1 confirm request before closing, while forfeiting closes without
 * one.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class HeroReRollConfirmSection : Subsection
    {
        /// <summary>
        /// Gem price of one reroll, which the reroll button checks against. It is also read by the
        /// info section for its prompt.
        /// </summary>
        public const int HERO_REROLL_COST = 300;

        private const string WINDOW_SCENE_NAME = "HeroReRollConfirm";

        private const string PARAM_HERO_INDEXID = "__Param_HeroIndexID__";

        public UISprite TalentIcon;

        public UILabel TalentLevel;

        public UILabel TalentName;

        public UILabel TalentComment;

        public PromptBackWindow BackWindow;

        /// <summary>
        /// Particle effect that restarts when the dialog finishes showing and again on each paid
        /// reroll.
        /// </summary>
        [SerializeField]
        private ParticleSystem UIFX;

        private int HeroIndexID;

        private int HeroTalentID;

        /// <summary>
        /// Guards base.SetupDialog so that later reroll responses only refresh the UI.
        /// </summary>
        private bool bSectionOpened;

        /// <summary>
        /// Arguments kept from SetupDialog for the deferred base call in RerollHandler.
        /// </summary>
        private Dictionary<string, object> setupParameters;

        private Action setupOnSetupDone;

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            this.HeroIndexID = (int)parameters["__Param_HeroIndexID__"];
            this.setupParameters = parameters;
            this.setupOnSetupDone = onSetupDone;
            this.BackWindow.SetTitle(TextHelper.GetText(1832, 1835));
            NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_REROLL_TALENT", new NotifyDelegate<int, int, int>(this.RerollHandler));
            // Base setup waits until the response to this request reaches RerollHandler.
            NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", this.HeroIndexID, 0);
        }

        public static void OpenWindow(int pHeroIndexID)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary["__Param_HeroIndexID__"] = pHeroIndexID;
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader("HeroReRollConfirm"), dictionary, null);
        }

        protected override void ShowAnimationFinished()
        {
            base.ShowAnimationFinished();
            this.playUIFX();
        }

        private void playUIFX()
        {
            // Stops and clears any running particles before playing, so each call restarts the
            // effect from empty.
            if (this.UIFX.isPlaying)
            {
                this.UIFX.Stop();
            }
            this.UIFX.Clear();
            this.UIFX.Play();
        }

        private void RerollHandler(int pType, int pHeroIndexID, int pTalentID)
        {
            if (pType == 0)
            {
                this.HeroTalentID = pTalentID;
                this.UpdateUI(this.HeroTalentID);
                if (!this.bSectionOpened)
                {
                    base.SetupDialog(this.setupParameters, this.setupOnSetupDone);
                    this.bSectionOpened = true;
                }
            }
        }

        private void UpdateUI(int pTalentID)
        {
            HeroTalentData heroTalentDataByIdFromServer = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(pTalentID);
            if (heroTalentDataByIdFromServer != null)
            {
                this.TalentIcon.spriteName = heroTalentDataByIdFromServer.Icon;
                this.TalentName.text = GameData.Instance.Textdata.GetTextEntry(heroTalentDataByIdFromServer.NameId).Text;
                this.TalentComment.text = GameData.Instance.Textdata.GetTextEntry(heroTalentDataByIdFromServer.TextId).Text;
                // The level is shown against a fixed cap of 5, as in the hero info section.
                this.TalentLevel.text = TextHelper.GetDividedText(heroTalentDataByIdFromServer.Level, 5);
            }
        }

        public void OnButtonOKWithThisTalentGetClick()
        {
            // Type 1 confirms the candidate. HeroInfoSection listens for the confirm response with
            // type 1 and updates its talent panel.
            NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONFIRM_REROLL_TALENT", this.HeroIndexID, 1);
            WindowManager.Instance.PopDialog();
        }

        public void OnButtonForfeitTalentGetClick()
        {
            // Closes the dialog without sending a confirm request.
            WindowManager.Instance.PopDialog();
        }

        public void OnButtonReRollGetClick()
        {
            DataContainer<PlayerData> data = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
            // The gem check runs locally against the cached player data. With fewer gems than the
            // cost, no request goes out.
            if (data.Data.Gems < HERO_REROLL_COST)
            {
                PromptPopup.OpenYouNeedMoreGemsWindow();
            }
            else
            {
                // Asks for another candidate. RerollHandler then only refreshes the UI, because
                // bSectionOpened is already set.
                NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", this.HeroIndexID, 0);
                this.playUIFX();
            }
        }

        private void OnDestroy()
        {
            NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_REROLL_TALENT", new NotifyDelegate<int, int, int>(this.RerollHandler));
        }
    }
}
