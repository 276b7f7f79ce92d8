/*
 * Serializable set of three cost labels that the upgrade screen fills with money, cred and flame
 * amounts and tints to show which costs the player can't cover.
 */
using System;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI.Hero
{
    [Serializable]
    public class HeroUpgradeCostDisplay
    {
        [SerializeField]
        public UILabel MoneyCostLabel;

        [SerializeField]
        public UILabel CredCostLabel;

        [SerializeField]
        public UILabel FlameCostLabel;

        /// <summary>
        /// Each amount is formatted with N0, which adds group separators and drops decimals, so
        /// 12500 shows as 12,500 under an English culture.
        /// </summary>
        public void Set(int money, int cred, int flames)
        {
            this.MoneyCostLabel.text = money.ToString("N0");
            this.CredCostLabel.text = cred.ToString("N0");
            this.FlameCostLabel.text = flames.ToString("N0");
        }

        public void SetColor(Color moneyColor, Color credColor, Color flamesColor)
        {
            this.MoneyCostLabel.color = moneyColor;
            this.CredCostLabel.color = credColor;
            this.FlameCostLabel.color = flamesColor;
        }
    }
}
