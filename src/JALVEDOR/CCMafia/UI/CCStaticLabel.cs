/*
 * Sets Label to the text for TextEntryID and updates it on each language change, unless the id is
 * 0 or less or OnlyInEditor is set. Either way the component then disables itself, since nothing
 * is left to do each frame.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
	[ExecuteInEditMode]
	public class CCStaticLabel : MonoBehaviour
	{
        public UILabel Label;

        public int TextEntryID;

        public bool OnlyInEditor;

        private void Awake()
        {
            if (this.TextEntryID > 0 && !this.OnlyInEditor)
            {
                SettingServices.Instance.OnLanguageChange += this.OnChangeLanguageHandler;
                this.OnChangeLanguageHandler();
            }

            base.enabled = false;
        }

        private void OnChangeLanguageHandler()
        {
            this.Label.text = TextHelper.GetText(this.TextEntryID);
        }

        private void OnDestroy()
        {
            // Runs even when Awake did not subscribe, and removing a handler that was never added
            // leaves the event unchanged.
            SettingServices.Instance.OnLanguageChange -= this.OnChangeLanguageHandler;
        }
	}
}
