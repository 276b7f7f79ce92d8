/*
 * Keeps the player's music, sound and language settings in PlayerPrefs and exposes them through a
 * lazily created singleton, together with support-page URLs built from the current access key,
 * player and device. The constructor registers the two known language entries before loading saved
 * values, because loading checks against that list. A language entry is one colon-separated string
 * of six fields: name, text XML file, flag sprite, font, loading text and version-check text. The
 * toggles and SetLanguage save immediately and raise the matching event; the language event waits
 * until GameData has finished reloading text.
 */
using JALVEDOR.Core;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Authentication;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.UI {
    public class SettingServices {
        public delegate void SoundStateCallback(bool pSoundState);
        /// <summary>
        /// Plain delegate fields; subscribers use += and -=, and each raise checks for null first.
        /// </summary>
        public SettingServices.SoundStateCallback OnMusicStateChanged;
        public SettingServices.SoundStateCallback OnSoundEffectStateChanged;
        public System.Action OnLanguageChange;

        private const string PREF_KEY_MUSIC = "Music";
        private const string PREF_KEY_SOUND = "Sound";        
        private const string PREF_KEY_LANGUAGE = "Language";
        private const string PREF_VALUE_ON = "On";
        private const string PREF_VALUE_OFF = "Off";

        /// <summary>
        /// Each entry must keep exactly six fields and no extra colons, because LoadSettingData and
        /// SetLanguage read indices 0 to 5 after splitting on ':'.
        /// </summary>
        public const string PREF_VALUE_ENGLISH = "English:Text_EN.xml:flag_usa:Badonk_font:Loading Game Data...:Checking Version...";
        public const string PREF_VALUE_INDONESIAN = "Indonesian:Text_ID.xml:flag_indonesia:Hannotate_font:Loading Game Data...(ID):Checking Version...(ID)";

        private List<string> languagePrefList = new List<string>();

        private SettingServices() {
            languagePrefList.Add(PREF_VALUE_ENGLISH);
            languagePrefList.Add(PREF_VALUE_INDONESIAN);
            LoadSettingData();
        }

        /// <summary>
        /// These URL properties build a new string on every read, so the access key and player data
        /// are current each time.
        /// </summary>
        public string ForumURL {
            get {
                return "https://goto.portal.example/game/forum/YOUR_GAME_ID?signed_key=" + AuthManager.Instance.AccessKey;
            }
        }

        public string TermsOfServiceURL {
            get {
                return "http://www.portal.example/member/agreement.php";
            }
        }

        public string SendATicketURL {
            get {
                return "https://goto.portal.example/game/service/YOUR_GAME_ID?signed_key=" + WWW.EscapeURL(AuthManager.Instance.AccessKey) + "&mobile=1&dev_ver=" + WWW.EscapeURL(SystemInfo.deviceModel) + "&game_ver=1.0&l=en:&login";
            }
        }

        public string PrivacyPolicyURL {
            get {
                return "http://portal.example/about/privacy_policy.php";
            }
        }

        public string LiveSupportURL {
            get {
                return "https://goto.portal.example/game/livechat/YOUR_GAME_ID/payment?signed_key=" + WWW.EscapeURL(AuthManager.Instance.AccessKey) + "&uid=" + WWW.EscapeURL(PlayerManager.Instance.PlayerId.ToString()) + "&username=" + WWW.EscapeURL(PlayerManager.Instance.PlayerName) + "&game_info=" + WWW.EscapeURL(SystemInfo.deviceModel + "_" + SystemInfo.operatingSystem);
            }
        }

        public string LiveSupportLoginURL {
            get {
                return "http://goto.portal.example/game/livechat/YOUR_GAME_ID";
            }
        }

        public bool isMusicOn { get; private set; }
        public bool isSoundEffectsOn { get; private set; }
        public string Language { get; private set; }
        public string LanguageXML { get; private set; }
        public string LanguageFlagSpriteName { get; private set; }
        public string LanguageFontName { get; private set; }
        public string LanguageLoadingString { get; private set; }
        public string LanguageLoadingVersion { get; private set; }

        private static SettingServices instance = null;
        public static SettingServices Instance {
            get {
                if (instance == null) {
                    instance = new SettingServices();
                }
                return instance;
            }
        }

        private void LoadSettingData() {
            // A missing key defaults to "On", and any stored value other than "On" reads as off.
            isMusicOn = PlayerPrefs.GetString(PREF_KEY_MUSIC, PREF_VALUE_ON) == PREF_VALUE_ON ;
            isSoundEffectsOn = PlayerPrefs.GetString(PREF_KEY_SOUND, PREF_VALUE_ON) == PREF_VALUE_ON;
            // Passing true rewrites a stored language value that matches no known entry.
            string[] tempLanguageSetting = GetLanguageSettingArray(PlayerPrefs.GetString(PREF_KEY_LANGUAGE, PREF_VALUE_ENGLISH), true);
            Language = tempLanguageSetting[0];
            LanguageXML = tempLanguageSetting[1];
            LanguageFlagSpriteName = tempLanguageSetting[2];
            LanguageFontName = tempLanguageSetting[3];
            LanguageLoadingString = tempLanguageSetting[4];
            LanguageLoadingVersion = tempLanguageSetting[5];
        }

        public void ToggleMusic() {
            isMusicOn = !isMusicOn;
            PlayerPrefs.SetString(PREF_KEY_MUSIC, isMusicOn ? PREF_VALUE_ON : PREF_VALUE_OFF);
            if(OnMusicStateChanged != null) OnMusicStateChanged(isMusicOn);
        }

        public void ToggleSoundEffects() {
            isSoundEffectsOn = !isSoundEffectsOn;
            PlayerPrefs.SetString(PREF_KEY_SOUND, isSoundEffectsOn ? PREF_VALUE_ON : PREF_VALUE_OFF);
            if(OnSoundEffectStateChanged != null) OnSoundEffectStateChanged(isSoundEffectsOn);
        }

        public void SetLanguage(string pValue) {
            // Passing false skips the PlayerPrefs write inside the check. The joined entry is
            // saved a few lines below instead, so an unknown value is still stored in its
            // corrected form.
            string[] tempLanguageSetting = GetLanguageSettingArray(pValue, false);
            Language = tempLanguageSetting[0];
            LanguageXML = tempLanguageSetting[1];
            LanguageFlagSpriteName = tempLanguageSetting[2];
            LanguageFontName = tempLanguageSetting[3];
            LanguageLoadingString = tempLanguageSetting[4];
            LanguageLoadingVersion = tempLanguageSetting[5];
                      

            PlayerPrefs.SetString(PREF_KEY_LANGUAGE, GetLanguageSettingAttribute(tempLanguageSetting));
            // OnLanguageChange is raised from the reload callback, not here, so listeners see the
            // reloaded text.
            GameData.Instance.ReloadLanguageAsynchronous(OnLanguageReload);
        }

        private void OnLanguageReload() {
            if(OnLanguageChange != null) OnLanguageChange();
        }

        /// <summary>
        /// To check languageSettings .
        /// </summary>
        /// <returns>Correct language settings array.</returns>
        /// <param name="pUpdateIfIncorrect">If set to <c>true</c> correct PlayerPrefs when languageSetting is incorrect</param>
        private string[] GetLanguageSettingArray(string pIn, bool pUpdateIfIncorrect) {
            // Exact matches pass through unchanged. Anything else is replaced by the known entry
            // with the same name, or by English: for example, "Indonesian:old.xml" becomes the
            // full Indonesian entry, and "Unknown:x" becomes the English one.
            string _correctLanugageSetting = pIn;
            //check whether it is a correct setting or not
            if (! languagePrefList.Contains(_correctLanugageSetting)) {
                _correctLanugageSetting = CorrectLanguageSettingsAttribute(_correctLanugageSetting);                  
                if(pUpdateIfIncorrect){
                    PlayerPrefs.SetString(PREF_KEY_LANGUAGE, _correctLanugageSetting);
                }
            } 
            return _correctLanugageSetting.Split(':');
        }

        /// <summary>
        /// combine the languageSetting attributes to a string back
        /// </summary>
        /// <returns>The language setting attribute.</returns>
        private string GetLanguageSettingAttribute(string[] pIn) {
            // Rejoins the fields with ':' between them; for example, {"a","b","c"} gives "a:b:c",
            // and an empty array gives an empty string.
            string result = String.Empty;
            for (int i = 0; i < pIn.Length; i++) {
                result += (i < pIn.Length - 1) ? (pIn[i] + ':') : pIn[i];
            }
            return result;
        }

        /// <summary>
        /// Corrects the language settings attribute.
        /// </summary>
        /// <returns>The language settings attribute.</returns>
        private string CorrectLanguageSettingsAttribute(string pLanguageSetting) {
            // Compares only the part before the first ':'; a value with no ':' is compared whole.
            string correctLanguageName = pLanguageSetting.Split(':')[0];
            // trying to correct invalid environmental value here, use english as the default language...
            foreach (string _languageSetting in languagePrefList) {
                if (correctLanguageName == _languageSetting.Split(':')[0]) {
                    return _languageSetting;
                }
            }
            return PREF_VALUE_ENGLISH;
        }
    }
}
