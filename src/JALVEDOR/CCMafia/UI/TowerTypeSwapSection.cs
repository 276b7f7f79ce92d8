/*
 * Builds a dialog that shows one card per tower type for a single placed tower and lets the player
 * swap that tower to another type. OpenWindow packs the tower's instance id, type id and level
 * into a parameter dictionary, and SetupDialog unpacks them. UpdateUI then passes them to every
 * TowerTypeSwapItem, which fills its labels and 3D model from its own type's data and marks itself
 * selected when its type is the current one. A click compares the swap cost with the player's gold
 * and either posts the swap notification directly or confirms it with gems through a prompt.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.UI
{
    /// <summary>
    /// One card of the dialog; its tower type is fixed in the inspector, and towerID and swapCost
    /// are kept from SetData for the click handler.
    /// </summary>
    public class TowerTypeSwapItem : MonoBehaviour {
        [SerializeField] TowerTypeSwapSection.TowerType ItemTowerType;
        [SerializeField] GameObject Item3DRoot;
        GameObject Item3D;

        [SerializeField] UILabel TitleLabel;
        [SerializeField] UILabel LevelLabel;

        [SerializeField] UILabel StatTitleLabel;
        [SerializeField] UILabel StatLabel;
        [SerializeField] UILabel StatBonusLabel;

        [SerializeField] UILabel CommentLabel;

        [SerializeField] UILabel SwapCostLabel;
        [SerializeField] UISprite SwapButton;
        [SerializeField] UISprite CurrencyIcon;

        int towerID;
        int swapCost;

        /// <summary>
        /// pLevel is a zero-based index into Levels; the label shows pLevel+1, so index 2 reads as
        /// level 3. Stats and cost come from this card's type at that index, not from the current
        /// type.
        /// </summary>
        public void SetData(int pID, int pLevel, TowerTypeSwapSection.TowerType pCurrentTowerType) {
            towerID = pID;

            TitleLabel.text = GetName(ItemTowerType);
            LevelLabel.text = TextHelper.GetFormatedText(60015, pLevel+1);

            TowerBuildingLevelData lTowerData = GetLevelData(ItemTowerType, pLevel);

            // SetStat appends, so a second SetData call would stack three more rows under the old
            // ones without this reset.
            ClearStatLabels();
            SetStat(TextHelper.GetText(1854), lTowerData.Defense.HP.ToString(), string.Empty);
            SetStat(TextHelper.GetText(1853), lTowerData.DefenseAttack.ToString(), string.Empty);
            SetStat(TextHelper.GetText(20020), lTowerData.Defense.Range.ToString(), string.Empty);

            CommentLabel.text = GetComment(ItemTowerType);

            swapCost = lTowerData.UpgradeCost.Amount;

            // The card matching the current type cannot be picked: its button is disabled, the
            // currency icon is hidden and a text entry replaces the cost.
            if(ItemTowerType == pCurrentTowerType) {
                UIUtil.SetButtonEnabled(SwapButton, false);
                NGUITools.SetActive(CurrencyIcon.gameObject, false);
                SwapCostLabel.text = TextHelper.GetText(1870); // Grayed text - SELECTED
            } else {
                UIUtil.SetButtonEnabled(SwapButton, true);
                NGUITools.SetActive(CurrencyIcon.gameObject, true);
                SwapCostLabel.text = swapCost.ToString("N0");
            }

            // The model arrives through a callback; the previous one is destroyed before the new
            // one is stored, so repeated calls leave one model under the root.
            UIUtil.Add3dBuildingToRootInUI((int)ItemTowerType, pLevel, 3032, Item3DRoot, (item) => {
                if(Item3D != null) {
                    Destroy(Item3D);
                }
                Item3D = item;
            });
        }

        private void ClearStatLabels() {
            StatTitleLabel.text = string.Empty;
            StatLabel.text = string.Empty;
            StatBonusLabel.text = string.Empty;
        }

        /// <summary>
        /// Every label gets a trailing newline per call, keeping the three columns aligned row by
        /// row.
        /// </summary>
        private void SetStat(string pTitle, string pValue, string pBonus) {
            StatTitleLabel.text = StatTitleLabel.text + pTitle + '\n';
            StatLabel.text = StatLabel.text + pValue + '\n';
            StatBonusLabel.text = StatBonusLabel.text + pBonus + '\n';
        }

        public void OnButtonClick() {
            DataContainer<PlayerData> container = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID);
            // The gold shortfall, clamped at zero. Example: cost 5,000 with 3,200 gold gives 1,800
            // and opens the prompt; with 6,000 gold it gives 0, and the swap is sent at once
            // without gems.
            int goldToUse = Mathf.Max(0, swapCost - container.Data.Gold);
            if (goldToUse > 0)
            {
                // The prompt's callback ignores the id it receives and confirms the swap with
                // gems.
                CostPromptPopup.OpenBuildNeedResourcesWindow(
                    towerID,
                    goldToUse,
                    BuildingUpgradeCost.CurrencyType.Gold,
                    (int id) =>
                    {
                        OnTowerSwapConfirm(true);
                    },
                    true
                    );
            }
            else
            {
                OnTowerSwapConfirm();
            }
        }

        private void OnTowerSwapConfirm(bool useGems = false)
        {
            // The request carries the tower instance, this card's type and the gem flag; every
            // dialog is closed right after it is posted.
            BuildingManagerNotification.TowerSwapInfo data;
            data.BuildingInstanceId = towerID;
            data.DesiredTowerType = ItemTowerType;
            data.UseGems = useGems;
            NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_TOWER_SWAP, data);
            WindowManager.Instance.PopAllDialogs();
        }

        private string GetName(TowerTypeSwapSection.TowerType pType) {
            BuildingData<TowerBuildingLevelData> lData = GetData(pType);
            return TextHelper.GetText(lData.NameId);
        }

        private string GetComment(TowerTypeSwapSection.TowerType pType) {
            BuildingData<TowerBuildingLevelData> lData = GetData(pType);
            return TextHelper.GetText(lData.TextId);
        }

        private TowerBuildingLevelData GetLevelData(TowerTypeSwapSection.TowerType pType, int pLevel) {
            BuildingData<TowerBuildingLevelData> lData = GetData(pType);
            return lData.Levels[pLevel];
        }

        /// <summary>
        /// Maps each enum value to the getter named in its case; any other value returns null.
        /// </summary>
        private BuildingData<TowerBuildingLevelData> GetData(TowerTypeSwapSection.TowerType pType) {
            switch(pType) {
                case TowerTypeSwapSection.TowerType.WaterTower:
                    return GameData.Instance.BuildingData.GetWatchTowerTrapData();
                case TowerTypeSwapSection.TowerType.GuardTower:
                    return GameData.Instance.BuildingData.GetArcherTowerTrapData();
                case TowerTypeSwapSection.TowerType.BunkerTower:
                    return GameData.Instance.BuildingData.GetMagicTowerTrapData();
                case TowerTypeSwapSection.TowerType.TankTower:
                    return GameData.Instance.BuildingData.GetCannonTowerTrapData();
                default:
                    return null;
            }
        }
    }

	public class TowerTypeSwapSection : Subsection 
    {
		private const string WINDOW_SCENE_NAME = "TowerSwap";
		
		private const string PARAM_BUILDING_LEVEL	  	= "__building_level__";
		private const string PARAM_BUILDING_ID 			= "__building_id__";
		private const string PARAM_BUILDING_TYPE_ID		= "__building_type_id__";

        /// <summary>
        /// The explicit values serve as building type ids: OpenWindow receives the type as an int,
        /// and each card casts its own value to int when requesting the model.
        /// </summary>
        public enum TowerType {
            WaterTower = 8,
            GuardTower = 9,
            BunkerTower = 10,
            TankTower = 18
        }

		private int towerLevel;
		private TowerType towerType;
        private int towerID;

        [SerializeField] TowerTypeSwapItem[] Towers;

		/// <summary>
		/// The parameters must hold the three keys written by OpenWindow as boxed ints. The cards
		/// are filled and the title is set before base.SetupDialog receives onSetupDone.
		/// </summary>
		public override void SetupDialog( Dictionary<string, object> parameters, System.Action onSetupDone )
		{
            towerLevel = (int)parameters[PARAM_BUILDING_LEVEL];
            towerType = (TowerType)(int)parameters[PARAM_BUILDING_TYPE_ID];
            towerID = (int)parameters[PARAM_BUILDING_ID];

			UpdateUI();
			SetTitle();
			base.SetupDialog( parameters, onSetupDone );
		}

        public static void OpenWindow(int pID, int pTypeID, int pLevel)
        {
			Dictionary<string, object> lParams = new Dictionary<string, object>();
			lParams[PARAM_BUILDING_ID] = pID;
			lParams[PARAM_BUILDING_TYPE_ID] = pTypeID;
			lParams[PARAM_BUILDING_LEVEL] = pLevel;

			WindowManager.Instance.PushDialog( WindowSceneLoader.Loader( WINDOW_SCENE_NAME ), lParams);
		}

        private void UpdateUI() {
            for(int i = 0; i < Towers.Length; i++) {
                // When the current tower is WaterTower, every card gets level index 0; otherwise
                // each card uses the tower's own index.
                int level = (towerType == TowerType.WaterTower) ? 0 : towerLevel;
                Towers[i].SetData(towerID, level, towerType);
            }
        }
	}
}
