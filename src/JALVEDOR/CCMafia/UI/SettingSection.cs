/*
 * Settings dialog that shows the account ID, music and sound toggles, the language flag, and
 * panels for switching login or binding an account. SetupDialog subscribes to SettingServices
 * events and calls the music and sound handlers once so the view matches stored state; OnDestroy
 * removes those subscriptions. Start fills the login and bind grids with SettingLoginItem rows,
 * whose clicks route back to LoginWithUserName or BindWithUserName. Each login or bind path stores
 * the chosen name, pops this dialog and opens a confirmation prompt. The prompt's callback then
 * reads that stored name and performs the action.
 */
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.SOP;
using JALVEDOR.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI {
    public class SettingSection : Subsection {
        private const string WINDOW_SCENE_NAME = "Setting";
        
        public UILabel IGGIDLabel;
        public GameObject gameObjectSettingPanel;
        public GameObject gameObjectLoginPanel;
        public GameObject gameObjectBindUserPanel;
        public UILabel labelCopyRight;
        public UILabel labelMailBox;
        public UILabel labelVersion;
        public GameObject ButtonBindUser;
        public UILabel MusicLabel;
        public UILabel SoundLabel;
        public UISprite MusicButton;
        public UISprite SoundButton;
        public UISprite MusicIcon;
        public UISprite SoundIcon;
        public UISprite FlagSprite;
        public GameObject gameobjectLoginItemPrefab;
        public UIGrid loginUserGrid;
        public UIGrid BindedUserGrid;
        
        private String strJALVEDORId{get;set;}
        
        /// <summary>
        /// Account chosen in the bind grid, kept for OnBindGoogleAccount to use after the prompt is
        /// confirmed.
        /// </summary>
        private string BindUserName;
        /// <summary>
        /// Text of the guest row; UserLogin compares against it to tell a guest choice from an
        /// account name.
        /// </summary>
        private string GuestUserLoginName = String.Empty;
        /// <summary>
        /// Set by LoginWithUserName and read later by UserLogin.
        /// </summary>
        private string CurrentLoginName = String.Empty;
        
        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone) {
            strJALVEDORId = AuthManager.Instance.JalvedorId.ToString(); 
            IGGIDLabel.text = strJALVEDORId.ToString(); 
            SettingServices.Instance.OnMusicStateChanged += OnMusicStateChangeHandler;
            SettingServices.Instance.OnSoundEffectStateChanged += OnSoundEffectStateChangeHandler;
            SettingServices.Instance.OnLanguageChange += OnLanguageChangeHandler;
            // Runs both handlers immediately, because the events fire only on later toggles.
            OnMusicStateChangeHandler(SettingServices.Instance.isMusicOn);
            OnSoundEffectStateChangeHandler(SettingServices.Instance.isSoundEffectsOn);
            FlagSprite.spriteName = SettingServices.Instance.LanguageFlagSpriteName;
            SetTitle();
            base.SetupDialog(parameters, onSetupDone);
        }
        
        public static void OpenWindow() {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
        }
        
        void Start() {
            labelVersion.text = string.Format(TextHelper.GetText(34085), SopGameProperty.Instance.Version);
            // Must be assigned before CheckLoginUser. The guest row copies this text into its
            // label, and a click hands that label text back through LoginWithUserName for
            // UserLogin to compare.
            GuestUserLoginName = TextHelper.GetText(34110);
            CheckLoginUser();
            CheckBindedUser();
        }

        /// <summary>
        /// Receives the clicked row's label text. The name is stored before the prompt opens
        /// because UserLogin, which runs on confirm, reads CurrentLoginName instead of taking a
        /// parameter.
        /// </summary>
        public void LoginWithUserName(string pName) {
            CurrentLoginName = pName;
            SopDebugLog.Log(" u will login"+pName);
            WindowManager.Instance.PopDialog();
            PromptPopup.OpenWindow(TextHelper.GetText(68), TextHelper.GetText(34099), TextHelper.GetText(1), UserLogin);
        }

        /// <summary>
        /// Confirm callback set up by BindWithUserName; binds the account name stored there, then
        /// pops the top dialog.
        /// </summary>
        void OnBindGoogleAccount() {
            SopLoginAndBindHelper.Instance.BindThirdPartAccountWithName(BindUserName);
            WindowManager.Instance.PopDialog();
        }

        void BindWithUserName(string pName) {
            BindUserName = pName;
            WindowManager.Instance.PopDialog();
            PromptPopup.OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(34099),
                TextHelper.GetText(1),
                OnBindGoogleAccount);
        }

        /// <summary>
        /// If the account is already bound, the bind button stays in its prefab state and the grid
        /// stays empty. Otherwise the button is shown and one row per Google account is created,
        /// each clicking into BindWithUserName; with no accounts only the button appears.
        /// </summary>
        private void CheckBindedUser() {
            if (AuthManager.Instance.IsBinded)
                return;

            NGUITools.SetActive(ButtonBindUser.gameObject, true);
            List<string> userNameList = AuthManager.Instance.GetGoogleEmailAcountList;
            if (userNameList.Count == 0) {
                return;
            }

            GameObject tempObj = null;
            for (int i = 0; i < userNameList.Count; i++) {
                tempObj = Instantiate(gameobjectLoginItemPrefab) as GameObject;
                tempObj.transform.parent = BindedUserGrid.transform;
                tempObj.transform.localScale = Vector3.one;
                tempObj.transform.localPosition = Vector3.zero;
                tempObj.gameObject.name = "Item0" + (i + 1).ToString();

                SettingLoginItem temp = tempObj.GetComponent<SettingLoginItem>();
                temp.InitData(userNameList[i]);
                temp.delegateGetClick = BindWithUserName;

            }
            BindedUserGrid.Reposition();
        }

        /// <summary>
        /// Always creates the guest row first as "Item00", then one row per Google account. With no
        /// accounts, only the guest row is added and the grid is not repositioned.
        /// </summary>
        private void CheckLoginUser() {
            List<string> userNameList = AuthManager.Instance.GetGoogleEmailAcountList;
            GameObject tempObj = Instantiate(gameobjectLoginItemPrefab) as GameObject;
            tempObj.transform.parent = loginUserGrid.transform;
            tempObj.gameObject.name = "Item00";
            tempObj.transform.localScale = Vector3.one;
            tempObj.transform.localPosition = Vector3.zero;
            SettingLoginItem temp = tempObj.GetComponent<SettingLoginItem>();
            temp.InitData(GuestUserLoginName);
            temp.delegateGetClick = LoginWithUserName;
            
            if (userNameList.Count == 0) {
                return;
            }

            for (int i = 0; i < userNameList.Count; i++) {
                tempObj = Instantiate(gameobjectLoginItemPrefab) as GameObject;
                tempObj.transform.parent = loginUserGrid.transform;
                tempObj.transform.localScale = Vector3.one;
                tempObj.transform.localPosition = Vector3.zero;
                tempObj.gameObject.name = "Item0" + (i + 1).ToString();

                temp = tempObj.GetComponent<SettingLoginItem>();
                temp.InitData(userNameList[i]);
                temp.delegateGetClick = LoginWithUserName;

            }
            loginUserGrid.Reposition();
        }

        /// <summary>
        /// On gives text 34076 at full colour; off gives text 34088 with the button and icon
        /// grayscaled. The sound handler below uses the same mapping.
        /// </summary>
        private void OnMusicStateChangeHandler(bool pState) {
            MusicLabel.text = pState ? TextHelper.GetText(34076) : TextHelper.GetText(34088);
            MusicButton.IsGrayscaled = !pState;
            MusicIcon.IsGrayscaled = !pState;
        }

        private void OnSoundEffectStateChangeHandler(bool pState) {
            SoundLabel.text = pState ? TextHelper.GetText(34076) : TextHelper.GetText(34088);
            SoundButton.IsGrayscaled = !pState;
            SoundIcon.IsGrayscaled = !pState;
        }

        /// <summary>
        /// Raised after GameData has reloaded the text, so SetTitle reads the new language.
        /// </summary>
        private void OnLanguageChangeHandler() {
            SetTitle();
            FlagSprite.spriteName = SettingServices.Instance.LanguageFlagSpriteName;
        }

        public void OnSoundClick() {
            SettingServices.Instance.ToggleSoundEffects();
        }

        public void OnMusicClick() {
            SettingServices.Instance.ToggleMusic();
        }

        public void OnLanguageClick() {
            // Passing false keeps the language window's close and back buttons visible.
            SelectLanguageSection.OpenWindow(false);
        }

        public void OnFroumClick() {
            SopManager.Instance.OpenForumLink();
        }

        public void OnTermOfServerClick() {
            SopManager.Instance.OpenTermsofService();
        }

        public void OnSendATicketClick() {
            SopManager.Instance.OpenTicketSystem();
        }

        public void OnPrivacyPolicyClick() {
            SopManager.Instance.OpenPrivacyPolicy();
        }

        public void OnLiveSupportClick() {
            SopManager.Instance.OpenLiveSupportInLogin();
        }

        /// <summary>
        /// The settings, login and bind panels share one dialog. These handlers hide the settings
        /// panel and show one other panel; ReturnButtonGetClick restores the settings panel and
        /// hides the other two.
        /// </summary>
        public void SwitchButtonGetClick() {
            gameObjectSettingPanel.SetActive(false);
            gameObjectLoginPanel.SetActive(true);
        }

        public void BindingButtonGetClick() {
            gameObjectSettingPanel.SetActive(false);
            gameObjectBindUserPanel.SetActive(true);
        }

        public void OnBindUser() {
            SopLoginAndBindHelper.Instance.BindThirdPartAccount();
            WindowManager.Instance.PopDialog();
        }

        public void ReturnButtonGetClick() {
            gameObjectSettingPanel.SetActive(true);
            gameObjectBindUserPanel.SetActive(false);
            gameObjectLoginPanel.SetActive(false);
        }

        /// <summary>
        /// Follows the same pop-then-prompt pattern as LoginWithUserName; confirming runs
        /// GuestLogin.
        /// </summary>
        public void OnGuestLogin() {
            WindowManager.Instance.PopDialog();
            PromptPopup.OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(34099),
                TextHelper.GetText(1),
                GuestLogin);
        }

        private void GuestLogin() {
            SopLoginAndBindHelper.Instance.GuestLogin();
            WindowManager.Instance.PopDialog();
        }

        /// <summary>
        /// Confirming runs UserLogin with whatever name LoginWithUserName last stored.
        /// </summary>
        public void OnUserLogin() {
            WindowManager.Instance.PopDialog();
            PromptPopup.OpenWindow(TextHelper.GetText(68),
                TextHelper.GetText(34099), 
                TextHelper.GetText(1), 
                UserLogin);
        }

        private void UserLogin() {
            // A stored name equal to the guest row text logs in as guest; any other name goes to
            // LoginWithName.
            if (CurrentLoginName == GuestUserLoginName) {
                SopLoginAndBindHelper.Instance.GuestLogin();
            } else {
                SopLoginAndBindHelper.Instance.LoginWithName(CurrentLoginName);
            }
            WindowManager.Instance.PopDialog();
        }

        /// <summary>
        /// SettingServices is a static singleton that outlives this dialog, so these handlers must
        /// be removed or it would keep calling into a destroyed component.
        /// </summary>
        void OnDestroy() {
            SettingServices.Instance.OnMusicStateChanged -= OnMusicStateChangeHandler;
            SettingServices.Instance.OnSoundEffectStateChanged -= OnSoundEffectStateChangeHandler;
            SettingServices.Instance.OnLanguageChange -= OnLanguageChangeHandler;
        }
    }
}
