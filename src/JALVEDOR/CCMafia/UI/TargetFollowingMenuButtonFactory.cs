/*
 * Builds the action buttons shown beside a selected building, all bound to the building identity
 * given to the constructor. Each Create method calls CreateButton, which instantiates the prefab
 * under root and fetches its TargetFollowingMenuButton. It then calls SetupButton with a face
 * icon, an optional cost icon and amount, and a click action. Click actions either open a UI
 * window for the building or post a NotificationCenter message for other managers, so a button
 * changes no game state by itself. The remove, cancel and row-upgrade buttons decide when clicked,
 * from current player data, which prompt to open.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using JALVEDOR.DC;

///@cond DOXYGEN_SHOW_INTERNAL
namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingMenuButtonFactory
    {
        // Button Icons
        private const string INFO_ICON = "button_menu_info";
        private const string LEVEL_UP_ICON = "button_menu_levelup";
        private const string COLLECT_MONEY_ICON = "button_menu_cash";
        private const string COLLECT_BOOZE_ICON = "button_menu_booze";
        private const string ENTER_ICON = "button_menu_enter";
        private const string SELL_ICON = "button_menu_sell";
        private const string HIRE_ICON = "button_menu_hire";
        private const string CANCEL_BUILD_ICON = "button_menu_cancel";
        private const string FINISH_BUILD_ICON = "button_menu_finish_now";
        private const string TRAIN_ICON = "button_menu_training";
        private const string FULL_ROW_ICON = "button_menu_row";
        private const string ROTATE_ROW_ICON = "button_menu_rotate";
        private const string GARRISON_ICON = "button_menu_garisson";
        private const string MAGIC_ICON = "button_menu_blackmarket";
        private const string SWAP_ICON = "button_menu_upgrade";
        private const string REVIVE_ICON = "button_menu_revive";

        // Value Icons
        private const string MONEY_VALUE_ICON = "icon_cash";
        private const string BOOZE_VALUE_ICON = "icon_booze";
        private const string GOLD_VALUE_ICON = "icon_gold";

        /// <summary>
        /// Identity of the building every button acts on. These are set only in the constructor and
        /// read by the click lambdas when clicked, so all buttons from one factory target the same
        /// building.
        /// </summary>
        private int uniqueID;
        private int typeID;
        private int level;
        /// <summary>
        /// The prefab must carry a TargetFollowingMenuButton component; root is the parent each new
        /// button is attached under.
        /// </summary>
        private GameObject prefab;
        private GameObject root;

        public TargetFollowingMenuButtonFactory(int pUniqueIndex, int pTypeID, int pLevel, GameObject pPrefab, GameObject pRoot)
        {
            uniqueID = pUniqueIndex;
            typeID = pTypeID;
            level = pLevel;
            prefab = pPrefab;
            root = pRoot;
        }

        public TargetFollowingMenuButton CreateInfoButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(INFO_ICON, () =>
			                              {
				BuildingInfoSection.OpenWindowInfo(uniqueID, typeID, level);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateLevelUpButton()
        {
            TargetFollowingMenuButton button = CreateButton();

            // Asks for the cost of level + 1, so the price shown is that of the next level, while
            // the window opened on click receives the current level.
            BuildingUpgradeCost cost = UIUtil.GetBuildingUpgradeCost(typeID, level+1);
            // If the currency matches none of the three cases, the cost icon stays an empty string
            // while the amount is still shown.
            string icon = string.Empty;
            switch(cost.Currency)
            {
                case BuildingUpgradeCost.CurrencyType.Gold:
                    icon = MONEY_VALUE_ICON;
                    break;
                case BuildingUpgradeCost.CurrencyType.Crystal:
                    icon = BOOZE_VALUE_ICON;
                    break;
                case BuildingUpgradeCost.CurrencyType.Point:
                    icon = GOLD_VALUE_ICON;
                    break;
            }
			button.SetupButton(LEVEL_UP_ICON, icon, cost.Amount, () =>
			                                                      {
				BuildingInfoSection.OpenWindowUpgrade(uniqueID, typeID, level);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateRowLevelUpButton(int pAmount)
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(LEVEL_UP_ICON, MONEY_VALUE_ICON, pAmount, () =>
			                                                             {
				// The amount is fixed when the button is made, but gold is read on each click. If
				// gold covers the amount the plain upgrade prompt opens; otherwise the gem prompt
				// gets only the shortfall, e.g. a cost of 500 with 300 gold asks for 200.
				int gold = UIUtil.getPlayerGold();
				if(pAmount <= gold)
				{
					CostPromptPopup.OpenUpgradeWallSectionWindow(pAmount);
				}
				else
				{
					CostPromptPopup.OpenUpgradeWallSectionWindowWithGems(pAmount - gold);
				}
			});

            return button;
        }

        public TargetFollowingMenuButton CreateFinishNowButton(int pTimeToFinish)
        {
            TargetFollowingMenuButton button = CreateButton();
            // The gem price is computed once at creation from pTimeToFinish as passed in, and the
            // same number goes to both the button and the speed-up window.
            int gemsAmount = UIUtil.ConvertBuildingTimeToGems(pTimeToFinish);
			button.SetupButton(FINISH_BUILD_ICON, GOLD_VALUE_ICON, gemsAmount, () =>
			                                                                   {
				CostPromptPopup.OpenSpeedUpWindow(uniqueID, gemsAmount);
			}, true);

            return button;
        }

        public TargetFollowingMenuButton CreateCancelButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(CANCEL_BUILD_ICON, () =>
			                                      {
                // Only opens a confirmation prompt; the cancel notification itself is sent from
                // CancelCallback when the prompt invokes it.
                PromptPopup.OpenWindow (TextHelper.GetText(68), TextHelper.GetText(1657), 
                    TextHelper.GetText(1), new PromptPopup.ClickCallback(CancelCallback));
			});

            return button;
        }

        public TargetFollowingMenuButton CreateCollectButton(int pType)
        {
            TargetFollowingMenuButton button = CreateButton();
            // Type 0 picks the cash icon; any other value picks the booze icon.
            string iconName = pType == 0 ? COLLECT_MONEY_ICON : COLLECT_BOOZE_ICON;
			button.SetupButton(iconName, () =>
			                             {
				// Collection is left to the listener of this notification, which receives only the
				// building's unique ID.
				NotificationCenter.Instance.Notify(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTION_REQUEST, uniqueID);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateFullRowButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(FULL_ROW_ICON, () =>
			                                  {
				// Row selection and rotation are posted by plain notification name strings, so
				// these strings must match what the wall row listener registers.
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.WallRowManager.DO_SELECT_WALL_ROW");
			});

            return button;
        }

        public TargetFollowingMenuButton CreateRotateButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(ROTATE_ROW_ICON, () =>
			                                    {
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.WallRowManager.DO_ROTATE_WALL_ROW");
			});

            return button;
        }

        public TargetFollowingMenuButton CreateEnterAltarButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(ENTER_ICON, () =>
			                               {
				HeroBagSection.OpenWindow(level);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateEnterFightClubButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(ENTER_ICON, () =>
			                               {
				FightClubSection.OpenWindow();
			});

            return button;
        }

        public TargetFollowingMenuButton CreateFightClubDefenseButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(GARRISON_ICON, () =>
			                                  {
                // The info request is posted before the enter notification, so listeners receive
                // them in that order.
                NotificationCenter.Instance.Notify(FightClubContextNotification.REQUEST_RACING_INFO);                                  
				NotificationCenter.Instance.Notify(FightClubContextNotification.ENTER, -1L, 0U );
			});

            return button;
        }

        public TargetFollowingMenuButton CreateSellButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(SELL_ICON, () =>
			                              {
				PromptPopup.OpenSellWindow(uniqueID);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateRemoveButton()
        {
            TargetFollowingMenuButton button = CreateButton();

            // Uses the cost at the current level, unlike the level-up button, which asks for level
            // + 1. A Gold cost shows the cash icon and any other currency the booze icon.
            BuildingUpgradeCost cost = UIUtil.GetBuildingUpgradeCost(typeID, level);
            string iconName = cost.Currency == BuildingUpgradeCost.CurrencyType.Gold ? COLLECT_MONEY_ICON : COLLECT_BOOZE_ICON;

			button.SetupButton(iconName, string.Empty, cost.Amount, () =>
			                                                        {
                // Builder and resource checks run on each click. With a free builder and enough of
                // the matching resource, the delete is sent without gems; otherwise one of three
                // prompts opens, each given OnRemoveGems as its callback.
                int playerResource = cost.Currency == BuildingUpgradeCost.CurrencyType.Gold ? UIUtil.getPlayerGold() : UIUtil.getPlayerMana();
                if(QueueHasRoom() && playerResource >= cost.Amount)
                {
                    BuildingManagerNotification.TransactionInfo info = new BuildingManagerNotification.TransactionInfo();
                    info.buildingId = uniqueID;
                    info.useGems = false;
                    NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DELETE_BUILDING, info);
                }
                else if(!QueueHasRoom() && playerResource < cost.Amount)
                {
                    // Neither a builder nor enough resource: the combined prompt gets the
                    // shortfall, e.g. a cost of 1000 with 600 held passes 400.
                    CostPromptPopup.OpenBuildNeedResourcesAndBuilders(uniqueID, cost.Amount-playerResource, cost.Currency, new CostPromptPopup.BuildCallback(OnRemoveGems), false);
                }
                else if (!QueueHasRoom())
                {
                    // Only builders are missing, so no amount is passed.
                    CostPromptPopup.OpenBuildNeedBuildersWindow(uniqueID, new CostPromptPopup.BuildCallback(OnRemoveGems), false);
                }
                else
                {
                    // Only the resource is short, e.g. a cost of 1000 with 600 held and a free
                    // builder passes 400.
                    CostPromptPopup.OpenBuildNeedResourcesWindow(uniqueID, cost.Amount - playerResource, cost.Currency, new CostPromptPopup.BuildCallback(OnRemoveGems), false);
                }
            });

            return button;
        }

        public TargetFollowingMenuButton CreateHireButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(HIRE_ICON, () =>
			                              {
				HireUnitSection.OpenWindow(uniqueID, level);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateTrainButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(TRAIN_ICON, () =>
			                               {
				UnitUpgradeSection.OpenWindow();
			});

            return button;
        }

        public TargetFollowingMenuButton CreateEnterHeroBaseButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(ENTER_ICON, () =>
			                               {
				HeroBaseDefenceSection.OpenWindow(uniqueID);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateEnterGarrisonButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(GARRISON_ICON, () =>
			                                  {
				GarrisonSection.OpenWindow(uniqueID, typeID, level);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateMagicButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(MAGIC_ICON, () =>
			                               {
                MagicSection.OpenWindow(level);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateReviveButton(int pHeroID)
        {
            TargetFollowingMenuButton button = CreateButton();
            // The revive price shown on the button is a fixed 10 here; the revive window receives
            // only the hero ID.
            int gems = 10;
			button.SetupButton(REVIVE_ICON, GOLD_VALUE_ICON, gems, () =>
			                                                       {
                CostPromptPopup.OpenReviveWindow(pHeroID);
			});

            return button;
        }

        public TargetFollowingMenuButton CreateSwapButton()
        {
            TargetFollowingMenuButton button = CreateButton();
			button.SetupButton(SWAP_ICON, () =>
			                              {
				TowerTypeSwapSection.OpenWindow(uniqueID, typeID, level);
			});

            return button;
        }

        private TargetFollowingMenuButton CreateButton()
        {
            // Callers use the returned component without a null check, so the prefab must have
            // TargetFollowingMenuButton on its root object.
            GameObject buttonObj = NGUITools.AddChild(root, prefab);
            TargetFollowingMenuButton button = buttonObj.GetComponent<TargetFollowingMenuButton>();
            return button;
        }

        private void CancelCallback()
        {
            // Runs only when the cancel prompt invokes its callback; listeners receive the
            // building's unique ID as an int.
            NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_CANCEL_BUILDING, uniqueID);
        }

        private void OnRemoveGems(int id)
        {
            // Called by the cost prompts with the building id they were opened for. Unlike the
            // direct delete path in CreateRemoveButton, this sets useGems to true on the
            // transaction.
            BuildingManagerNotification.TransactionInfo info = new BuildingManagerNotification.TransactionInfo();
            info.buildingId = id;
            info.useGems = true;
            NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_DELETE_BUILDING, info);
        }

        private bool QueueHasRoom()
        {
            // Reads the shared player data on every call, so the result reflects the current
            // builder count. For example, 2 used of 2 gives false and sends removal to a builders
            // prompt.
            int workersUsed = DataCenter.Instance.GetData<SharedData.PlayerData>("JALVEDOR.SharedData.PlayerData").Data.WorkersUsed;
            int workers = DataCenter.Instance.GetData<SharedData.PlayerData>("JALVEDOR.SharedData.PlayerData").Data.WorkersMax;
            return (workersUsed < workers);
        }
    }
}
///@endcond
