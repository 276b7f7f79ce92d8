/*
 * Shows what upgrading one building to its next level costs and handles the level-up button.
 * SetData checks the next level's upgrade condition. If it is met, it shows the resource icon, the
 * amount (red when the player is short) and the time, and caches the shortfall. Otherwise it shows
 * only a message naming the building that is required first. Pressing the button sends an upgrade
 * request when resources suffice and either a worker is free or the upgrade takes no time. In
 * other cases it opens a cost prompt whose callback asks for the upgrade paid with gems.
 */
using UnityEngine;
using JALVEDOR;
using JALVEDOR.UI;

using JALVEDOR.CCMafia;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;

using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.CCMafia.UI;

namespace JALVEDOR.CCMafia.UI
{
    public class BuildingLevelUpUI : MonoBehaviour
    {
        private const string MONEY_ICON_NAME = "icon_cash";
        private const string BOOZE_ICON_NAME = "icon_booze";

        public GameObject LevelUpRoot;
        public UILabel NeedsDependancyLabel;

        public UISprite ResourceIcon;
        public UILabel TimeLabel;
        public UILabel AmountLabel;

        /// <summary>
        /// mSequenceID is what gets sent as the building id in upgrade requests. mBuildingID and
        /// mLevel are only used to look up level data.
        /// </summary>
        int mSequenceID;
        int mBuildingID;
        int mLevel;
        /// <summary>
        /// hasEnoughResource and currencyNeeded are computed only in SetData. The player data
        /// change handler refreshes playerData but not these two values.
        /// </summary>
        bool hasEnoughResource;
        BuildingUpgradeCost.CurrencyType resourceType;

        DataContainer<PlayerData> playerDataContainer;
        PlayerData playerData;
        int timeNeeded;
        BuildingUpgradeCost upgradeInfo;
        int currencyNeeded;

        public void SetData(int pSequenceID, int pBuildingID, int pLevel)
        {
            mSequenceID = pSequenceID;
            mBuildingID = pBuildingID;
            mLevel = pLevel;

            // Conditions and costs are all read for the target level, mLevel + 1.
            if (UIUtil.CheckBuildingUpgradeConditions(mBuildingID, mLevel + 1))
            {
                NGUITools.SetActive(LevelUpRoot, true);
                NGUITools.SetActive(NeedsDependancyLabel.gameObject, false);

                GeneralBuildingLevelData dataLevel = GameData.Instance.BuildingData.GetBuildingLevelData(mBuildingID, mLevel + 1);

                resourceType = dataLevel.UpgradeCost.Currency;
                // Gold shows the cash icon. Any other currency shows the booze icon.
                ResourceIcon.spriteName = resourceType == BuildingUpgradeCost.CurrencyType.Gold
                                                        ? MONEY_ICON_NAME : BOOZE_ICON_NAME;
                timeNeeded = dataLevel.UpgradeTime;
                upgradeInfo = dataLevel.UpgradeCost;

                AmountLabel.text = upgradeInfo.Amount.ToString("N0");
                TimeLabel.text = UIUtil.GetTimeString(timeNeeded);

                // Fetches and subscribes only once, even if SetData is called again for another
                // building.
                if (playerDataContainer == null)
                {
                    playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
                    playerDataContainer.OnDataChanged += PlayerDataChangedHandler;
                    playerData = playerDataContainer.Data;
                }

                //change the color of number to red is not enough
                if (upgradeInfo.Currency == BuildingUpgradeCost.CurrencyType.Gold)
                {
                    hasEnoughResource = playerData.Gold >= upgradeInfo.Amount;
                    // Shortfall example: cost 5000 with 3200 gold gives 1800. When the player has
                    // enough, the value is zero or negative, and it is only passed to prompts when
                    // the player is short.
                    currencyNeeded = upgradeInfo.Amount - playerData.Gold;
                }
                else
                {
                    hasEnoughResource = playerData.Mana >= upgradeInfo.Amount;
                    currencyNeeded = upgradeInfo.Amount - playerData.Mana;
                }

                if (!hasEnoughResource)
                {
                    // Wraps the already formatted amount in NGUI colour markup; [-] ends the
                    // colour.
                    AmountLabel.text = "[FF6666]" + AmountLabel.text + "[-]";
                }
            }
            else
            {
                GeneralBuildingLevelData dataLevel = GameData.Instance.BuildingData.GetBuildingLevelData(mBuildingID, mLevel + 1);
                BaseBuildingData baseDataRequired = GameData.Instance.BuildingData.GetBaseBuildingDataById(dataLevel.UpgradeCondition.BuildingId);

                // Text 1608 is formatted with the required level plus one and the required
                // building's name.
                NeedsDependancyLabel.text = TextHelper.GetFormatedText(1608,
                                                            dataLevel.UpgradeCondition.BuildingLevel + 1, 
                                                            TextHelper.GetText(baseDataRequired.NameId));

                NGUITools.SetActive(LevelUpRoot, false);
                NGUITools.SetActive(NeedsDependancyLabel.gameObject, true);
            }
        }

       
        private void PlayerDataChangedHandler(PlayerData pPlayerData)
        {
            playerData = pPlayerData;
        }

        public void OnLevelUpButtonPress()
        {
            // Example: with 2 of 2 workers busy, an upgrade with timeNeeded 0 and enough gold
            // still goes through directly.
            if ((playerData.WorkersUsed < playerData.WorkersMax || timeNeeded == 0) && hasEnoughResource)
            {
               
				BuildingManagerNotification.TransactionInfo info
                        = new BuildingManagerNotification.TransactionInfo();
                info.buildingId = mSequenceID;
                info.useGems = false;
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_UPGRADE_BUILDING", info);

                // Closes this dialog after the request is sent, so the prompt branches below are
                // skipped.
                WindowManager.Instance.PopDialog();
                return;

            }


            // The prompts are checked in order: both resources and builders lacking, only
            // resources lacking, then only builders lacking. Each prompt gets the sequence id and
            // OnLevelUpWithGems as its callback.
            if (!hasEnoughResource && playerData.WorkersUsed >= playerData.WorkersMax && timeNeeded > 0)
            {
                CostPromptPopup.OpenBuildNeedResourcesAndBuilders(mSequenceID, currencyNeeded,upgradeInfo.Currency,
                                                                   OnLevelUpWithGems, true);
            }
            else if (!hasEnoughResource)
            {
                CostPromptPopup.OpenBuildNeedResourcesWindow(mSequenceID, currencyNeeded,
                                                       upgradeInfo.Currency, 
                                                       OnLevelUpWithGems, true);
            }
            else if (playerData.WorkersUsed >= playerData.WorkersMax && timeNeeded > 0)
            {
                CostPromptPopup.OpenBuildNeedBuildersWindow(mSequenceID, OnLevelUpWithGems, true);
            }

        }

        /// <summary>
        /// Called back by the cost prompt with the building id. It repeats the upgrade request with
        /// useGems set.
        /// </summary>
        private void OnLevelUpWithGems(int id)
        {
            BuildingManagerNotification.TransactionInfo info
                    = new BuildingManagerNotification.TransactionInfo();
            info.buildingId = id;
            info.useGems = true;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_UPGRADE_BUILDING", info);
        }

        void OnDestroy()
        {
        }


    }
}
