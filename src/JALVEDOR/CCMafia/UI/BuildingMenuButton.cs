/*
 * Drives one menu button that is set up either to rotate the selected wall row or to level it up
 * for a gold price. Each setter fills the icon and value display and stores a click callback,
 * which OnClick runs. Until a setter is called, a click does nothing.
 */
using JALVEDOR.NC;
using JALVEDOR.UI;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class BuildingMenuButton : MonoBehaviour
    {
        #region Constants
        private const string LEVEL_UP_ICON = "button_menu_levelup";
        private const string ROTATE_ROW_ICON = "button_menu_rotate";

        private const string MONEY_VALUE_ICON = "icon_cash";
        #endregion

        #region Fields
        private delegate void OnClickCallback();
        private OnClickCallback callback;

        public UILabel ValueLabel;
        public UISprite ValueSprite;
        public UISprite ButtonSprite;

        #endregion

        #region Init
        private void SetUI(string pIconSpriteName)
        {
            SetUI(pIconSpriteName, string.Empty, string.Empty);
        }

        /// <summary>
        /// An empty value sprite name hides the value icon; any other name sets it and shows it.
        /// </summary>
        private void SetUI(string pIconSpriteName, string pValueString, string pValueSpriteName)
        {
            ValueLabel.text = pValueString;
            ButtonSprite.spriteName = pIconSpriteName;
            if (pValueSpriteName == string.Empty)
            {
                NGUITools.SetActive(ValueSprite.gameObject, false);
            }
            else
            {
                ValueSprite.spriteName = pValueSpriteName;
                NGUITools.SetActive(ValueSprite.gameObject, true);
            }
        }
        #endregion

        #region UI Callbacks
        private void OnClick()
        {
            if (callback != null)
            {
                callback();
            }
        }
        #endregion

        #region Callbacks
        public void SetToRowLevelUp(int amount)
        {
            // Shows the cost with thousands grouping next to the cash icon.
            SetUI(LEVEL_UP_ICON, amount.ToString("N0"), MONEY_VALUE_ICON);

            callback = delegate ()
            {
                // Gold is read at click time, so the choice follows the player's balance at that
                // moment, not when the button was built.
                int playerGold = UIUtil.getPlayerGold();

                if (amount <= playerGold)
                {
                    CostPromptPopup.OpenUpgradeWallSectionWindow(amount);
                }
                else
                {
                    // When gold falls short, the gem window gets only the shortfall: a cost of 500
                    // with 300 gold passes 200.
                    CostPromptPopup.OpenUpgradeWallSectionWindowWithGems(amount - playerGold);
                }
            };
        }

        public void SetToRotate()
        {
            SetUI(ROTATE_ROW_ICON);

            callback = delegate ()
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.WallRowManager.DO_ROTATE_WALL_ROW");
            };
        }
        #endregion
    }
}
