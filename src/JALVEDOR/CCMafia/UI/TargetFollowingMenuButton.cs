/*
 * Holds one menu button's icon, optional currency cost and click callback. SetupButton configures
 * it, and ButtonClicked runs the callback if one is set.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingMenuButton : MonoBehaviour
    {
        System.Action ButtonClickedCallback;
        [SerializeField] UISprite ButtonIcon;
        [SerializeField] UISprite CurrencyIcon;
        [SerializeField] UILabel CurrencyLabel;
        [SerializeField] GameObject UIFXroot;
        [SerializeField] GameObject UIFXprefab;
        public void SetupButton(string pIconSpriteName, System.Action ClickCallback)
        {
            ButtonIcon.spriteName = pIconSpriteName;
            // The plain overload hides the currency icon and blanks the label.
            NGUITools.SetActive(CurrencyIcon.gameObject, false);
            CurrencyLabel.text = string.Empty;

            ButtonClickedCallback = ClickCallback;
        }

        public void SetupButton(string pIconSpriteName, string pCurrencySpriteName, int pCurrencyAmount, System.Action ClickCallback, bool pUifxIsOn = false)
        {
            ButtonIcon.spriteName = pIconSpriteName;
            CurrencyIcon.spriteName = pCurrencySpriteName;
            CurrencyIcon.MakePixelPerfect();
            // The currency icon shows only for a non-empty sprite name, but the amount label is
            // always set.
            NGUITools.SetActive(CurrencyIcon.gameObject, pCurrencySpriteName != string.Empty);
            // N0 adds group separators and no decimals; for example, 12500 becomes 12,500 in an
            // English culture.
            CurrencyLabel.text = pCurrencyAmount.ToString("N0");

            ButtonClickedCallback = ClickCallback;

            // Each call with pUifxIsOn adds another copy of UIFXprefab under UIFXroot.
            if (pUifxIsOn) NGUITools.AddChild(UIFXroot, UIFXprefab);
        }

        public void ButtonClicked()
        {
            // A click before any SetupButton call, or after OnDestroy, does nothing.
            if (ButtonClickedCallback != null)
            {
                ButtonClickedCallback();
            }
        }

        private void OnDestroy()
        {
            // Clears the callback so it no longer holds a reference once the button is destroyed.
            ButtonClickedCallback = null;
        }
    }
}
