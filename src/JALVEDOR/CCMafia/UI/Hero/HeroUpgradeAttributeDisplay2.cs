/*
 * Serializable holder for two NGUI labels, so Unity shows and assigns them as one nested group in
 * the inspector.
 */
using System;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI.Hero
{
    [Serializable]
    public class HeroUpgradeAttributeDisplay2
    {
        [SerializeField]
        public UILabel UpgradingLabel;

        [SerializeField]
        public UILabel UpgradingNextLabel;
    }
}
