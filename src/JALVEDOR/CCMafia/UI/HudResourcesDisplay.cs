/*
 * Keeps the HUD's resource labels, storage gauges, builder count and shield countdown in step with
 * the player data. Awake looks up three player data containers, subscribes one handler to all of
 * them and paints the current resource data at once. The handler only stores the latest data;
 * Update repaints everything from it on the next frame and then clears it. Update also re-runs the
 * shield countdown every frame from the stored protection timestamp, so the remaining time keeps
 * ticking without any data change. OnDestroy removes the three subscriptions made in Awake.
 */
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Hud resources display.
	/// </summary>
	public class HudResourcesDisplay : MonoBehaviour 
	{
#region public field
		// avator
        public UILabel NameLabel;
		// money
        public UILabel MoneyLabel;
        public UILabel MoneyMaxLabel;
		// booze
        public UILabel BoozeLabel;
        public UILabel BoozeMaxLabel;
		// other resource
        public UILabel GoldLabel;
        public UILabel ShieldLabel;
        public UILabel BuildersLabel;
        public UILabel MightLabel;
        public UILabel CredLabel;

        public UILabel PvpBattleCostLabel;
        
		public GameObject AddBuildersSprite;
        
        public UIProgressBar MoneyGauge;
        public UIProgressBar BoozeGauge;

        public GameObject BoozeIcon;
        public GameObject MoneyIcon;

#endregion


#region private field
		/// <summary>
		/// Glow effect shown only while the shield end time lies in the future; SetProtectionTime
		/// uses it whenever ShieldLabel is assigned, so both must be assigned together.
		/// </summary>
		[SerializeField] private GameObject ShieldGlowUIFX;
		
		private DataContainer<PlayerData> playerResourceDataContainer;
		private DataContainer<PlayerData> playerWorkerDataContainer;
        private DataContainer<PlayerData> playerProtectionDataContainer;
        /// <summary>
        /// Latest data handed over by any of the three containers; null means there is nothing to
        /// repaint. Several changes within one frame collapse into the last one.
        /// </summary>
        private PlayerData targetData;
        /// <summary>
        /// Shield end time in seconds being counted down; SetProtectionTime resets it to 0 once
        /// that time has passed, which keeps later frames on the expired branch.
        /// </summary>
        private int protectTimeStamp;
#endregion

        // display
        void Awake()
        {
            this.playerResourceDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			this.playerWorkerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_WORKERS_ID");
            this.playerProtectionDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_PROTECTION");

			this.playerResourceDataContainer.OnDataChanged += this.PlayerDataChangedHandler;
			this.playerWorkerDataContainer.OnDataChanged += this.PlayerDataChangedHandler;
            this.playerProtectionDataContainer.OnDataChanged += this.PlayerDataChangedHandler;

            // The initial paint reads only the resource container; data from the worker and
            // protection containers arrives through the change handler.
            this.SetBasicResources(this.playerResourceDataContainer.Data.Gold, this.playerResourceDataContainer.Data.Mana, this.playerResourceDataContainer.Data.Honor, this.playerResourceDataContainer.Data.Gems);
            this.SetMaxStorage(this.playerResourceDataContainer.Data.MaxGold, this.playerResourceDataContainer.Data.MaxMana);
            this.SetResourceGauges(this.playerResourceDataContainer.Data.Gold, this.playerResourceDataContainer.Data.Mana, this.playerResourceDataContainer.Data.MaxGold, this.playerResourceDataContainer.Data.MaxMana);
            this.SetMight(this.playerResourceDataContainer.Data.Might);
			this.SetPvpBattleCost(this.playerResourceDataContainer.Data.PvpBattleCost);
			this.SetProtectionTime(this.playerResourceDataContainer.Data.ProtectTimeStamp);
            // Free builders are max minus used, e.g. WorkersMax 3 and WorkersUsed 1 show 2 of 3.
            this.SetBuilders(this.playerResourceDataContainer.Data.WorkersMax - this.playerResourceDataContainer.Data.WorkersUsed, this.playerResourceDataContainer.Data.WorkersMax);

            if(this.NameLabel != null)
                this.NameLabel.text = PlayerManager.Instance.PlayerName;
        }
		
#region Events
        void PlayerDataChangedHandler(PlayerData pPlayerData)
		{
			// Only stores the data; drawing is deferred to Update so it happens at most once per
			// frame.
			targetData = pPlayerData;
		}	
#endregion

        void Update()
        {
            if(targetData != null)
            {
                if(this.NameLabel != null)
                    this.NameLabel.text = PlayerManager.Instance.PlayerName;

				this.SetBasicResources(targetData.Gold, targetData.Mana, targetData.Honor, targetData.Gems);
				this.SetMaxStorage(targetData.MaxGold, targetData.MaxMana);
				this.SetResourceGauges(targetData.Gold, targetData.Mana, targetData.MaxGold, targetData.MaxMana);
				this.SetMight(targetData.Might);
				this.SetPvpBattleCost(targetData.PvpBattleCost);
				this.SetProtectionTime(targetData.ProtectTimeStamp);
				this.SetBuilders(targetData.WorkersMax - targetData.WorkersUsed, targetData.WorkersMax);

				// Clearing marks the data as drawn, so later frames skip the repaint until the
				// next change.
				targetData = null;
            }
            // Runs every frame, outside the null check, to refresh the countdown text.
            this.UpdateProtectionTime();
        }

		/// <summary>
		/// Parameter order maps Gold to the money label, Mana to booze, Honor to cred and Gems to
		/// the gold label. "N0" adds group separators and no decimals, e.g. 12345 becomes "12,345"
		/// under a culture with comma grouping.
		/// </summary>
		private void SetBasicResources(int pMoney, int pBooze, int pCred, int pGold)
        {
            if(this.MoneyLabel != null)
            {
                this.MoneyLabel.text = pMoney.ToString("N0");
            }

            if(this.BoozeLabel != null)
            {
                this.BoozeLabel.text = pBooze.ToString("N0");
            }

            if(this.CredLabel != null)
            {
				this.CredLabel.text = pCred.ToString("N0");
            }

            if(this.GoldLabel != null)
            {
				this.GoldLabel.text = pGold.ToString("N0");
            }
        }

        private void SetMaxStorage(int pMoneyMax, int pBoozeMax)
        {
            if(this.MoneyMaxLabel != null)
            {
				this.MoneyMaxLabel.text = TextHelper.GetText(1838) + " " + pMoneyMax.ToString("N0");
            }

            if(this.BoozeMaxLabel != null)
            {
				this.BoozeMaxLabel.text = TextHelper.GetText(1838) + " " + pBoozeMax.ToString("N0");
            }
        }

        /// <summary>
        /// Fill fraction is amount over capacity, e.g. 250 of 1000 gives 0.25. A capacity of 0 or
        /// less skips that gauge, avoiding a division by zero and leaving its earlier value.
        /// </summary>
        private void SetResourceGauges(int pMoney, int pBooze, int pMoneyMax, int pBoozeMax)
		{
			if(this.MoneyGauge != null && pMoneyMax > 0)
			{
				this.MoneyGauge.value = (float)pMoney / (float)pMoneyMax;
			}
			
			if(this.BoozeGauge != null && pBoozeMax > 0)
			{
				this.BoozeGauge.value = (float)pBooze / (float)pBoozeMax;
			}
		}
        
		private void SetMight(uint pMight)
		{
			if(this.MightLabel != null)
			{
				this.MightLabel.text = pMight.ToString("N0");
			}
		}

		private void SetPvpBattleCost(int pCost)
		{
			if(this.PvpBattleCostLabel != null)
			{
				this.PvpBattleCostLabel.text = pCost.ToString("N0");
			}
		}

        /// <summary>
        /// Feeds the stored end time back in, so the remaining time is recomputed against the
        /// current second.
        /// </summary>
        private void UpdateProtectionTime()
        {
            SetProtectionTime(this.protectTimeStamp);                
        }

		private void SetProtectionTime(int pTimeStamp)
		{
			if(this.ShieldLabel != null)
			{
				// Protected only while the end time is strictly later than now; at equality the
				// shield shows as expired.
				bool isGlow = pTimeStamp > Time.GetCurrentTimeStampSec();
                if(isGlow)
                {
                    this.protectTimeStamp = pTimeStamp;
                    // Shows the seconds left, e.g. end time 1000 and now 940 pass 60 to the
                    // formatter.
                    this.ShieldLabel.text = JALVEDOR.UI.UIUtil.GetTimeString(pTimeStamp - Time.GetCurrentTimeStampSec());
				}
				else
				{
					this.ShieldLabel.text = TextHelper.GetText(24);
                    this.protectTimeStamp = 0;
				}
				
				// Toggles the effect only when its state differs, so the per-frame call does not
				// re-activate it every time.
				if(ShieldGlowUIFX.gameObject.activeSelf != isGlow)
				{
					NGUITools.SetActive(ShieldGlowUIFX.gameObject, isGlow);
				}
			}
		}

        private void SetBuilders(int pFree, int pMax)
        {
            if(this.BuildersLabel != null)
            {
				this.BuildersLabel.text = TextHelper.GetDividedText(pFree, pMax);
			}
			
			if(this.AddBuildersSprite != null)
			{
				// The add-builders sprite is shown only while the maximum is below 5: a maximum of
				// 4 shows it, 5 hides it.
				NGUITools.SetActive(this.AddBuildersSprite, pMax < 5);
			}
        }

		void OnDestroy()
		{
			this.playerResourceDataContainer.OnDataChanged -= this.PlayerDataChangedHandler;
			this.playerWorkerDataContainer.OnDataChanged -= this.PlayerDataChangedHandler;
            this.playerProtectionDataContainer.OnDataChanged -= this.PlayerDataChangedHandler;
		}
    }
}
