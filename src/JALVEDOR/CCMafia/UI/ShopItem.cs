/*
 * Fills one shop row for a building at its first level: icon, name, built/max count, build cost
 * with a currency icon, build time or a red blocking message, and a description. SetData works out
 * three flags (availability from GetAvailibility, enough currency, free worker) and the currency
 * shortfall, and stores them in fields. OnBuyButton later reads those fields to either start ghost
 * placement of the building or open a prompt. So SetData must run before the button is usable.
 * OnBuyWithGems is handed to the cost prompts as their gem-payment callback and ends in the same
 * placement notification.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
    public class ShopItem : MonoBehaviour
    {
        private const string MONEY_VALUE_ICON = "icon_cash";
        private const string BOOZE_VALUE_ICON = "icon_booze";
        private const string GOLD_VALUE_ICON = "icon_gold";

        public UILabel NameLabel;
        public UILabel CountLabel;
        public UISprite BuildingIcon;
        public UILabel CurrencyLabel;
        public UISprite CurrencySprite;
        public GameObject InfoClockIcon;
        public UILabel InfoTimeLabel;
        public UILabel InfoCommentLabel;
        public UISprite ButtonBacking;

        /// <summary>
        /// Written by SetData and read only by OnBuyButton; they describe the state at the last
        /// SetData call, not the live player data.
        /// </summary>
        private bool hasEnoughCurrency;
        private bool hasWorkers;
        private bool isAvailible;

        private int buildingID;
        /// <summary>
        /// Shortfall in the build currency, e.g. cost 500 with 320 gold gives 180; it goes negative
        /// when the player has enough, but is only passed on when currency is short.
        /// </summary>
        private int neededAmount;

        private BuildingUpgradeCost.CurrencyType resourceType;

        public void SetData (int pID)
        {
            buildingID = pID;

            // Level 0 data is used, so the cost and time shown are those of a new building rather
            // than of an upgrade.
            BaseBuildingData item 			= GameData.Instance.BuildingData.GetBaseBuildingDataById(pID);
            GeneralBuildingLevelData leveldata 	= GameData.Instance.BuildingData.GetBuildingLevelData(pID, 0);
            BuildingUpgradeCost cost 		= leveldata.UpgradeCost;

            BuildingIcon.spriteName = item.IconShop;
            BuildingIcon.MakePixelPerfect();

            NameLabel.text = GameData.Instance.Textdata.GetTextEntry(item.NameId).Text;

            string countstring = String.Empty;
            string moreinfomessage = string.Empty;
            // Besides filling the two strings, this call may deactivate the whole row; SetData
            // still fills it in that case.
            isAvailible = GetAvailibility(pID, ref countstring, ref moreinfomessage);
            CountLabel.text = countstring;

            // "N0" groups thousands and drops decimals, e.g. 12500 becomes "12,500" in an English
            // culture.
            CurrencyLabel.text = cost.Amount.ToString ("N0");

            DataContainer<PlayerData> playerresourcecontainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");

            resourceType = leveldata.UpgradeCost.Currency;

            // The icon constant names do not match the enum names: Gold shows the cash icon,
            // Crystal shows the booze icon and Point shows the gold icon.
            switch (resourceType)
            {
                case BuildingUpgradeCost.CurrencyType.Gold:
                    {
                        CurrencySprite.spriteName = MONEY_VALUE_ICON;
                        hasEnoughCurrency = playerresourcecontainer.Data.Gold >= leveldata.UpgradeCost.Amount;
                        neededAmount = leveldata.UpgradeCost.Amount - playerresourcecontainer.Data.Gold;
                        break;
                    }
                case BuildingUpgradeCost.CurrencyType.Crystal:
                    {
                        CurrencySprite.spriteName = BOOZE_VALUE_ICON;
                        hasEnoughCurrency = playerresourcecontainer.Data.Mana >= leveldata.UpgradeCost.Amount;
                        neededAmount = leveldata.UpgradeCost.Amount - playerresourcecontainer.Data.Mana;
                        break;
                    }
                // No neededAmount is set for Point, so it keeps any earlier value. A Point
                // shortage goes straight to the gems prompt and never reads it.
                case BuildingUpgradeCost.CurrencyType.Point:
                    {
                        CurrencySprite.spriteName = GOLD_VALUE_ICON;
                        hasEnoughCurrency = playerresourcecontainer.Data.Gems >= leveldata.UpgradeCost.Amount;
                        break;
                    }
            }

            CurrencySprite.MakePixelPerfect();

            // A worker is needed only for timed builds: with 2 of 2 workers busy, a building whose
            // UpgradeTime is 0 still counts as having workers.
            hasWorkers = playerresourcecontainer.Data.WorkersUsed < playerresourcecontainer.Data.WorkersMax || leveldata.UpgradeTime == 0;

            // The NGUI color tag tints only the price of buyable rows; unavailable rows are
            // grayscaled below instead.
            if (!hasEnoughCurrency && isAvailible)
            {
                CurrencyLabel.text = "[FF6666]" + CurrencyLabel.text + "[-]";
            }

            // Available rows show the clock and formatted build time, while unavailable ones hide
            // the clock and put the red reason from GetAvailibility in the same label.
            if (isAvailible)
            {
                NGUITools.SetActive(InfoClockIcon, true);
                InfoTimeLabel.text = TextHelper.GetFormatedText(1822, leveldata.UpgradeTime);

                BuildingIcon.IsGrayscaled = false;
                UIUtil.SetButtonEnabled(ButtonBacking, true);
                CurrencySprite.IsGrayscaled = false;
            }
            else
            {
                NGUITools.SetActive(InfoClockIcon, false);
                InfoTimeLabel.text = moreinfomessage;

                BuildingIcon.IsGrayscaled = true;
                UIUtil.SetButtonEnabled(ButtonBacking, false);
                CurrencySprite.IsGrayscaled = true;
            }

            InfoCommentLabel.text = GameData.Instance.Textdata.GetTextEntry(item.TextId).Text;
        }

        /// <summary>
        /// Returns whether another copy can be built and fills the count text and a red reason
        /// message; the message is always set, but SetData shows it only for unavailable rows.
        /// </summary>
        private bool GetAvailibility (int pID, ref string pCountString, ref string pFullMessage)
        {
            DataContainer<Dictionary<int, BuildingManagerData.ShopBuildingInfo>> availiblebuildingscontainer = DataCenter.Instance.GetData<Dictionary<int, BuildingManagerData.ShopBuildingInfo>>("JALVEDOR.CCMafia.SharedData.BuildingManagerData.AVAILABLE_STORE_BUILDINGS");
            BuildingData<TownHallBuildingLevelData> townhalldata = GameData.Instance.BuildingData.GetTownHallData();

            // A building missing from the shared store dictionary counts as 0 built with a cap of
            // 0, which leaves the count text empty.
            bool hasInfoForThisBuilding = availiblebuildingscontainer.Data.ContainsKey(pID);
            int buildbuildingcount = hasInfoForThisBuilding ? availiblebuildingscontainer.Data[pID].builtCount : 0;
            int buildmax = hasInfoForThisBuilding ? availiblebuildingscontainer.Data[pID].buildingMax : 0;
            // The limit is read from the last town hall level, so it is the most the player could
            // ever build; 0 or less hides the row below.
            int townhalllimit = townhalldata.Levels[townhalldata.Levels.Length - 1].GetBuildingQuantity(pID);
            bool canupgrade = UIUtil.CheckBuildingUpgradeConditions(pID, 0);

            // The count shows as built over cap, e.g. 2 and 3 give the divided text for 2/3.
            pCountString = buildmax > 0 ? TextHelper.GetDividedText(buildbuildingcount, buildmax) : string.Empty;

            if (!canupgrade)
            {
                int requiredid = GameData.Instance.BuildingData.GetBuildingLevelData(pID, 0).UpgradeCondition.BuildingId;
                // The required level stored in the condition is shown plus one.
                int requiredlvl = GameData.Instance.BuildingData.GetBuildingLevelData(pID, 0).UpgradeCondition.BuildingLevel + 1;
                int requirednameID = GameData.Instance.BuildingData.GetBaseBuildingDataById(requiredid).NameId;

                pFullMessage = "[FF0000]" + TextHelper.GetFormatedText(1609, TextHelper.GetText(requirednameID), requiredlvl) + "[-]";
            }
            else if (buildmax != townhalllimit)
            {
                // Reached when conditions are met but the current cap is below the top town hall
                // cap; an equal cap falls to the other message.
                pFullMessage = "[FF0000]" + TextHelper.GetText(1651) + "[-]";
            }
            else
            {
                pFullMessage = "[FF0000]" + TextHelper.GetText(1652) + "[-]";
            }

            // Buildings that no town hall level allows are removed from the list by hiding the
            // row's GameObject.
            if (townhalllimit <= 0)
            {
                NGUITools.SetActive(gameObject, false);
            }

            // Available only while the count differs from the cap and conditions hold: 2 of 3 is
            // available, 3 of 3 is not.
            return (buildbuildingcount != buildmax && canupgrade);
        }

        /// <summary>
        /// Does nothing for unavailable rows, and the branches are tried in order so the first
        /// match wins.
        /// </summary>
        public void OnBuyButton ()
        {
            if (isAvailible)
            {
                // Building id 11 first requires a valid player role and opens the role window
                // instead of buying.
                if (buildingID == 11 && !PlayerManager.Instance.IsPlayerRoleValid)
                {
                    RoleSection.OpenWindow();
                }
                else if (hasEnoughCurrency && hasWorkers)
                {
                    // The direct path clears the static gem flag and the gem callback sets it, so
                    // both write it before notifying and no value carries over from an earlier
                    // purchase.
                    TargetFollowingBuildButtons.useGems = false;
                    NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING", buildingID);
                    WindowManager.Instance.PopAllDialogs();
                }
                else if (!hasEnoughCurrency && resourceType == BuildingUpgradeCost.CurrencyType.Point)
                {
                    // A shortage of the Point currency always ends here, even if workers are also
                    // missing, so neededAmount is never used for it.
                    PromptPopup.OpenYouNeedMoreGemsWindow();
                }
                else if (!hasEnoughCurrency && !hasWorkers)
                {
                    // Both currency and a worker are missing, so the combined prompt gets the
                    // shortfall and the gem callback.
                    CostPromptPopup.OpenBuildNeedResourcesAndBuilders(buildingID, neededAmount, resourceType, OnBuyWithGems, true);
                }
                else if (!hasEnoughCurrency)
                {
                    CostPromptPopup.OpenBuildNeedResourcesWindow(buildingID, neededAmount, resourceType, OnBuyWithGems, true);
                }
                else
                {
                    // Only remaining case: currency is enough but no worker is free.
                    CostPromptPopup.OpenBuildNeedBuildersWindow(buildingID, OnBuyWithGems, true);
                }
            }
        }

        private void OnBuyWithGems (int id)
        {
            TargetFollowingBuildButtons.useGems = true;
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING", id);
            WindowManager.Instance.PopAllDialogs();
        }
    }
}
