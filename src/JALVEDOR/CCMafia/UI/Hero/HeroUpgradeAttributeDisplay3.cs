/*
 * Serializable group of three NGUI labels that the upgrade screen fills for each stat row: a
 * header value, the current-tier value and the next-tier value.
 */
using System;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI.Hero
{
    [Serializable]
    public class HeroUpgradeAttributeDisplay3
    {
        [SerializeField]
        public UILabel InfoLabel;

        [SerializeField]
        public UILabel UpgradingLabel;

        [SerializeField]
        public UILabel UpgradingNextLabel;
    }
}
