/*
 * Language picker dialog. OpenWindow pushes the "SelectLanguage" scene with a force-choice flag,
 * and SetupDialog hides the close and back buttons when that flag is true so the player has to
 * pick. The English and Indonesian handlers apply the choice through SettingServices and then pop
 * the dialog.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI {
    public class SelectLanguageSection : Subsection {
        private const string WINDOW_SCENE_NAME = "SelectLanguage";
        private const string PARAM_FORCE_CHOICE = "__param_force_choice__";
        
        public UnityEngine.GameObject CloseButton;
        public UnityEngine.GameObject BackButton;
        
        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone) {
            // The cast needs the key to be present with a bool value, which OpenWindow supplies.
            bool forceChoice = (bool)parameters[PARAM_FORCE_CHOICE];
            NGUITools.SetActive(CloseButton,!forceChoice);
            NGUITools.SetActive(BackButton,!forceChoice);
            base.SetupDialog(parameters, onSetupDone);
        }
        
        public static void OpenWindow(bool pForceChoice) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[PARAM_FORCE_CHOICE] = pForceChoice;
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
        }
        /// <summary>
        /// SetLanguage starts an asynchronous text reload. The dialog pops without waiting for it,
        /// and listeners hear OnLanguageChange when the reload finishes.
        /// </summary>
        public void OnSelectEnglish() {
            SettingServices.Instance.SetLanguage(SettingServices.PREF_VALUE_ENGLISH); 
            WindowManager.Instance.PopDialog();
        }
        public void OnSelectFrench() {
        }
        public void OnSelectSpanish() {
        }
        public void OnSelectItalian() {
        }
        public void OnSelectGerman() {
        }
        public void OnSelectRussian() {
        }
        public void OnSelectChinese() {
        }
        public void OnSelectJapan() {
        }
        public void OnSelectKorean() {
        }
        public void OnSelectBrazilian() {
        }
        public void OnSelectTiawanese() {
        }
        public void OnSelectIndonesian() {
            SettingServices.Instance.SetLanguage(SettingServices.PREF_VALUE_INDONESIAN); 
            WindowManager.Instance.PopDialog();
        }
        public void OnSelectTurkey() {
        }
        public void OnSelectThialand() {
        }
    }
}
