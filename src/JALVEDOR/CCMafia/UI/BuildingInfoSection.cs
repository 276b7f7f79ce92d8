/*
 * Shows one building's details in a dialog, either as a plain info view or as an upgrade preview
 * that pairs each current value with the next level's value. The static openers pack the
 * building's sequence id, type id, level and upgrade flag into a parameter dictionary. SetupDialog
 * unpacks it and dispatches on the type to a per-building setter. Each setter builds parallel name
 * and value arrays and hands them to SetBasicInfo, which joins them into two newline-separated
 * label texts. In info mode some setters leave a {0} slot in the value text and subscribe to
 * shared data whose change handlers fill that slot; OnDestroy removes those subscriptions and the
 * notification listener.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.UI
{
	public class BuildingInfoSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "BuildingInfo";
		/// <summary>
		/// Parameter keys written by OpenWindowInfo and OpenWindowUpgrade and read back in
		/// SetupDialog. Both sides must use the same keys, or the dictionary lookups in SetupDialog
		/// throw KeyNotFoundException.
		/// </summary>
		private const string PARAM_BUILDING_ID = "__building_id__";
		private const string PARAM_BUILDING_LEVEL = "__building_level__";
		private const string PARAM_BUILDING_SEQUENCE_ID = "__building_sequence_id__";
		private const string PARAM_UPGRADE_FLAG = "__upgrade_flag__";

		/// <summary>
		/// Grid cell widths for the two kinds of spawned items: town hall building entries and
		/// barrack completed-unit entries. Each init path sets its own width before calling
		/// Reposition, because both share ItemRoot.
		/// </summary>
		private const int HALL_GRID_WIDTH = 225;
		private const int ARMYCAMP_GRID_WIDTH = 270;

		public UITexture BuildingTexture;
		public UILabel CommentLabel;
		public UILabel AttributeNameLabel;
		public UILabel AttributeValueLabel;

		public UIScrollView ItemDragPanel;
		public UIGrid ItemRoot;
		public BuildingLevelUpUI BuildingLevelUpDisplay;
		
		/// <summary>
		/// Copied from the dialog parameters in SetupDialog. mLevel is a zero-based index into a
		/// building's Levels list, so the displayed level is mLevel + 1.
		/// </summary>
		private int mSequenceID;
		private int mBuildingID;
		private int mLevel;
		private bool mIsUpgrade;
		
		// Shared variables
		private string baseValuesString;
		/// <summary>
		/// Substituted into baseValuesString by string.Format. The barrack, mine and storage
		/// setters set it to a single "0" slot in info mode, and their shared-data handlers later
		/// overwrite slot 0. While it is null, FormatToAttributeValueLabel shows the value text
		/// unformatted.
		/// </summary>
		private string[] dynamicValues; //default null
		
		/// <summary>
		/// Set when an upgrade request notification pops this dialog. It is read and cleared in
		/// ShowAnimationFinished, which then pops every dialog.
		/// </summary>
		private bool needsClose = false;
		
		// TownHall
		public GameObject AvailableBuildingItemPrefab;
		
		// ArmyCamp
		private DataContainer<ArmyCampSharedData> campDataContainer;
		public GameObject CompletedUnitItemPrefab;
		/// <summary>
		/// Unit items spawned under ItemRoot, kept across camp data changes. They are trimmed to
		/// the new count and reused by index instead of being rebuilt.
		/// </summary>
		private List<CompletedUnitItem> completeUnitList = new List<CompletedUnitItem>();
		
		// StorageInfo && MineInfo Required Building
		private DataContainer<ResourcesBuildingSharedData> resourceBuildingDataContainer;
		
		/// <summary>
		/// Each parameter is unboxed with a direct cast, so a missing key throws
		/// KeyNotFoundException and a value of the wrong type throws InvalidCastException. Setup
		/// then follows a fixed order: listener, upgrade panel visibility, per-type labels, icon,
		/// upgrade panel data, and finally the base call.
		/// </summary>
		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			mSequenceID 	= (int)parameters[PARAM_BUILDING_SEQUENCE_ID];
			mBuildingID 	= (int)parameters[PARAM_BUILDING_ID];
			mLevel 			= (int)parameters[PARAM_BUILDING_LEVEL];
			mIsUpgrade 		= (bool)parameters[PARAM_UPGRADE_FLAG];
			// The same handler is removed in OnDestroy, so the notification center stops calling
			// into this component once it is destroyed.
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_UPGRADE_BUILDING, BuildConstructionHandler);
			
			// Show upgrade display only when upgrading
			NGUITools.SetActive(BuildingLevelUpDisplay.gameObject, mIsUpgrade);
			
			// The type id is cast straight to the enum. An id with no case only logs an error and
			// leaves the labels unset, but the icon and base setup below still run.
			switch ((BuildingDataBag.BuildingType)mBuildingID) {
			case BuildingDataBag.BuildingType.TownHall:
				SetTownHall(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.HeroAltar:
				SetHeroAltar(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.Barrack:
				SetBarrack(mLevel, mIsUpgrade);
				break;
			
			case BuildingDataBag.BuildingType.GoldMine:
				SetGoldMine(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.ManaMine:
				SetManaMine(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.GoldVault:
				SetGoldStorage(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.ManaVault:
				SetManaStorage(mLevel, mIsUpgrade);
				break;
			
			case BuildingDataBag.BuildingType.WatchTower:
				SetWatchTower(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.ArcherTower:
				SetArcherTower(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.MagicTower:
				SetMagicTower(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.Arena:
				SetArena(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.RelicHall:
				SetRelicHall(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.Wall:
				SetWall(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.HeroBase:
				SetHeroBase(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.TrainingCenter:
				SetTrainingCenter(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.CannonTower:
				SetCannonTower(mLevel, mIsUpgrade);
				break;
				
			case BuildingDataBag.BuildingType.GuildHall:
				SetGuildHall(mLevel, mIsUpgrade);
				break;
				
			default:
				UnityEngine.Debug.LogError("Info Setting Not Made For This ID Yet : " + (int)parameters[PARAM_BUILDING_ID]);
				break;
			}
			
			TextureImageManager.Instance.SetBuildingInfoIcon(mBuildingID, mLevel, BuildingTexture);
			
			// The level-up panel is filled only in upgrade mode, which matches the visibility set
			// a few lines above.
			if (mIsUpgrade) {
				BuildingLevelUpDisplay.SetData(mSequenceID, mBuildingID, mLevel);
			}
			//disable the drag and set everythings up
			NGUITools.SetActive(ItemDragPanel.gameObject, false);
			
			// Called last, so every label and grid item is already filled when the base class
			// continues with onSetupDone.
			base.SetupDialog(parameters, onSetupDone);
		}

		/// <summary>
		/// Runs when an upgrade request is broadcast while this dialog is alive. It pops this
		/// dialog and sets needsClose, which defers a close of all dialogs to the next finished
		/// show animation.
		/// </summary>
		private void BuildConstructionHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			WindowManager.Instance.PopDialog();
			needsClose = true;
		}
		
		/// <summary>
		/// Info mode: the upgrade flag is false, so the setters show current values only and may
		/// spawn the extra grid items.
		/// </summary>
		public static void OpenWindowInfo(int pSequenceID, int pBuildingTypeID, int pBuildingLevel)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_BUILDING_ID] = pBuildingTypeID;
			parameters[PARAM_BUILDING_LEVEL] = pBuildingLevel;
			parameters[PARAM_BUILDING_SEQUENCE_ID] = pSequenceID;
			parameters[PARAM_UPGRADE_FLAG] = false;
			
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		
		/// <summary>
		/// Upgrade mode: the flag is true, so the setters show current → next values and skip the
		/// live extras. This needs a Levels entry at pBuildingLevel + 1.
		/// </summary>
		public static void OpenWindowUpgrade(int pSequenceID, int pBuildingTypeID, int pBuildingLevel)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_BUILDING_ID] = pBuildingTypeID;
			parameters[PARAM_BUILDING_LEVEL] = pBuildingLevel;
			parameters[PARAM_BUILDING_SEQUENCE_ID] = pSequenceID;
			parameters[PARAM_UPGRADE_FLAG] = true;
			
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		
		/// <summary>
		/// The drag panel is hidden during setup and enabled only here, after the show animation.
		/// The same point runs the close-all deferred by BuildConstructionHandler, clearing the
		/// flag so it fires once.
		/// </summary>
		protected override void ShowAnimationFinished()
		{
			NGUITools.SetActive(ItemDragPanel.gameObject, true);
			
			if (needsClose) {
				WindowManager.Instance.PopAllDialogs();
				needsClose = false;
			}
		}

		protected override void HideAnimationFinished()
		{
			NGUITools.SetActive(ItemDragPanel.gameObject, false);
		}
		
		private void SetTownHall (int pLevel, bool pIsUpgrade)
		{
			BuildingData<TownHallBuildingLevelData> buildingData = GameData.Instance.BuildingData.GetTownHallData();
			// The level index is zero-based. For example, pLevel 2 displays "3", and in upgrade
			// mode it becomes an arrow from "3" to 4, with HP read from Levels[2] and Levels[3].
			string currTownHallLevel = (pLevel + 1).ToString();
			string currTownHallHP = buildingData.Levels[pLevel].Defense.HP.ToString();
			
			if (pIsUpgrade) {
				currTownHallLevel = TextHelper.GetNextTextArrow(currTownHallLevel, pLevel + 2);
				// The upgrade branch reads Levels[pLevel + 1], so the building must not already be
				// at its last level. The same rule holds in every setter below.
				currTownHallHP = TextHelper.GetNextTextArrow(currTownHallHP, buildingData.Levels[pLevel + 1].Defense.HP);
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001)
			};
						
			string[] attributeValues = { currTownHallLevel, currTownHallHP };
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
	        
	        
	        // Extras are built only in info mode. This tests the field mIsUpgrade, which
	        // SetupDialog passes in as pIsUpgrade, so both tests agree.
	        if (!mIsUpgrade) {
		        InitTownHallExtra(pLevel);
	        }
		}
		
		private void SetHeroAltar (int pLevel, bool pIsUpgrade)
		{
			BuildingData<HeroAltarBuildingLevelData> buildingData = GameData.Instance.BuildingData.GetHeroAltarData();
			string currTownHallLevel = (pLevel + 1).ToString();
			string currTownHallHP = buildingData.Levels[pLevel].Defense.HP.ToString();
			string rev = TextHelper.GetText(1882);
			// The localized format text gets the level's resurrection value inserted, so the arrow
			// in upgrade mode compares two complete phrases rather than bare numbers.
			string currRevHall = string.Format(rev, buildingData.Levels[pLevel].Resurrection.ToString());
			
			if (pIsUpgrade) {
				currTownHallLevel = TextHelper.GetNextTextArrow(currTownHallLevel, pLevel + 2);
				currTownHallHP = TextHelper.GetNextTextArrow(currTownHallHP, buildingData.Levels[pLevel + 1].Defense.HP);
				string nextRevHall = string.Format(rev, buildingData.Levels[pLevel + 1].Resurrection.ToString());
				currRevHall = TextHelper.GetNextTextArrow(currRevHall, nextRevHall);
				
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001),
				TextHelper.GetText(34161),
			};
						
			string[] attributeValues = { currTownHallLevel, currTownHallHP, currRevHall };
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
		}
		
		private void SetHeroBase (int pLevel, bool pIsUpgrade)
		{
			BuildingData<HeroBaseBuildingLevelData> buildingData = GameData.Instance.BuildingData.GetHeroBaseData();
			string currTownHallLevel = (pLevel + 1).ToString();
			string currTownHallHP = buildingData.Levels[pLevel].Defense.HP.ToString();
			string rev = TextHelper.GetText(1881);
			string currRevHall = string.Format(rev, buildingData.Levels[pLevel].HeroAddin.ToString());
			string currMageRange = buildingData.Levels[pLevel].Defense.Range.ToString();
			if  (pIsUpgrade) {
				currTownHallLevel = TextHelper.GetNextTextArrow(currTownHallLevel, pLevel + 2);
				currTownHallHP = TextHelper.GetNextTextArrow(currTownHallHP, buildingData.Levels[pLevel + 1].Defense.HP);
				string nextRevHall = string.Format(rev, buildingData.Levels[pLevel + 1].HeroAddin.ToString());
				currRevHall = TextHelper.GetNextTextArrow(currRevHall, nextRevHall);
				
				currMageRange = TextHelper.GetNextTextArrow(currMageRange, buildingData.Levels[pLevel + 1].Defense.Range.ToString());
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001),
				TextHelper.GetText(1008),
				TextHelper.GetText(34123),
			};
						
			// The value order must match attributeNames row by row: the range value sits third and
			// the formatted hero value fourth.
			string[] attributeValues = { currTownHallLevel, currTownHallHP, currMageRange, currRevHall };
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
		}
		
		private void SetBarrack (int pLevel, bool pIsUpgrade)
		{
			BuildingData<BarrackBuildingLevelData> buildingData = GameData.Instance.BuildingData.GetBarrackData();
			string currTownHallLevel = (pLevel + 1).ToString();
			string currTownHallHP = buildingData.Levels[pLevel].Defense.HP.ToString();
			string currCamphSpace = buildingData.Levels[pLevel].SoldiersTotalNumber.ToString();
			string currArcherRange = buildingData.Levels[pLevel].Defense.Range.ToString();
			
			if  (pIsUpgrade) {
				currTownHallLevel = TextHelper.GetNextTextArrow(currTownHallLevel, pLevel + 2);
				currTownHallHP = TextHelper.GetNextTextArrow(currTownHallHP, buildingData.Levels[pLevel + 1].Defense.HP);
				currCamphSpace = TextHelper.GetNextTextArrow(currCamphSpace, buildingData.Levels[pLevel + 1].SoldiersTotalNumber);
				currArcherRange = TextHelper.GetNextTextArrow(currArcherRange, buildingData.Levels[pLevel + 1].Defense.Range);
			}
			else {
				
				// In info mode the capacity value is wrapped with a {0} placeholder. The single
				// "0" slot in dynamicValues fills it until InitArmyCampExtra's immediate handler
				// call writes the real used space.
				currCamphSpace = TextHelper.GetDividedText("{0}", currCamphSpace);
				dynamicValues = new string[]{"0"};
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001),
				TextHelper.GetText(1101),
				TextHelper.GetText(1008),
			};
						
			string[] attributeValues = { currTownHallLevel, currTownHallHP, currCamphSpace, currArcherRange};
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
			
			// The camp extras must run after SetBasicInfo, because the change handler reformats
			// baseValuesString, which SetBasicInfo has just built.
			if (!mIsUpgrade) {
				InitArmyCampExtra();
			}
		}
		
		private void SetGoldMine (int pLevel, bool pIsUpgrade) {
			SetMine(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetGoldMineData());
		}
		
		private void SetManaMine (int pLevel, bool pIsUpgrade) {
			SetMine(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetManalMineData());
		}
		
		/// <summary>
		/// Shared by gold and mana mines; only the level table passed in differs. In info mode the
		/// storage row gets a live slot filled from the resource shared data.
		/// </summary>
		private void SetMine (int pLevel, bool pIsUpgrade, BuildingData<MineBuildingLevelData> pData)
		{
			BuildingData<MineBuildingLevelData> buildingData = pData;
			string currTownHallLevel = (pLevel + 1).ToString();
			string currTownHallHP = buildingData.Levels[pLevel].Defense.HP.ToString();
			string currResourceSpace = buildingData.Levels[pLevel].StorageAmount.ToString();
			string currCollection = buildingData.Levels[pLevel].Productivity.ToString();
			
			if (pIsUpgrade) {
				currTownHallLevel = TextHelper.GetNextTextArrow(currTownHallLevel, pLevel + 2);
				currTownHallHP = TextHelper.GetNextTextArrow(currTownHallHP, buildingData.Levels[pLevel + 1].Defense.HP);
				currResourceSpace = TextHelper.GetNextTextArrow(currResourceSpace, buildingData.Levels[pLevel + 1].StorageAmount);
				currCollection = TextHelper.GetNextTextArrow(currCollection, buildingData.Levels[pLevel + 1].Productivity);
			}
			else {
				// The capacity value gets the same {0} placeholder treatment as the barrack. Slot
				// 0 is later set to the amount currently stored in this building.
				currResourceSpace = TextHelper.GetDividedText("{0}", currResourceSpace);
				dynamicValues = new string[]{"0"};
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001),
				TextHelper.GetText(1003),
				TextHelper.GetText(1002),
			};
						
			string[] attributeValues = { currTownHallLevel, currTownHallHP, currResourceSpace, currCollection};
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
			
			if(!mIsUpgrade)
			{
				InitResourceBuildingExtra();
			}
		}
		
		private void SetGoldStorage (int pLevel, bool pIsUpgrade) {
			SetResourceStorage(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetGoldStorageData());
		}
		
		private void SetManaStorage (int pLevel, bool pIsUpgrade) {
			SetResourceStorage(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetManaStorageData());
		}
		
		/// <summary>
		/// Shared by gold and mana vaults. It follows the same pattern as SetMine but has no
		/// productivity row.
		/// </summary>
		private void SetResourceStorage (int pLevel, bool pIsUpgrade, BuildingData<StorageBuildingLevelData> pData)
		{
			BuildingData<StorageBuildingLevelData> buildingData = pData;
			string currTownHallLevel = (pLevel + 1).ToString();
			string currTownHallHP = buildingData.Levels[pLevel].Defense.HP.ToString();
			string currResourceSpace = buildingData.Levels[pLevel].StorageAmount.ToString();
			
			if (pIsUpgrade) {
				currTownHallLevel = TextHelper.GetNextTextArrow(currTownHallLevel, pLevel + 2);
				currTownHallHP = TextHelper.GetNextTextArrow(currTownHallHP, buildingData.Levels[pLevel + 1].Defense.HP);
				currResourceSpace = TextHelper.GetNextTextArrow(currResourceSpace, buildingData.Levels[pLevel + 1].StorageAmount);
			}
			else {
				currResourceSpace = TextHelper.GetDividedText("{0}", currResourceSpace);
				dynamicValues = new string[]{"0"};
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001),
				TextHelper.GetText(1003),
			};
						
			string[] attributeValues = { currTownHallLevel, currTownHallHP, currResourceSpace};
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
			
			if(!mIsUpgrade)
			{
				InitResourceBuildingExtra();
			}
		}
		private void SetWatchTower (int pLevel, bool pIsUpgrade)
		{
			SetTower(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetWatchTowerTrapData());
		}
		
		private void SetArcherTower (int pLevel, bool pIsUpgrade)
		{
			SetTower(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetArcherTowerTrapData());
		}

		private void SetMagicTower(int pLevel, bool pIsUpgrade)
		{
			SetTower(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetMagicTowerTrapData());
		}

		private void SetCannonTower(int pLevel, bool pIsUpgrade)
		{
			SetTower(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetCannonTowerTrapData());
		}
		
		/// <summary>
		/// Shared by all four tower types. There are no live values, so dynamicValues stays as it
		/// is and the value text is shown unformatted when it is null.
		/// </summary>
		private void SetTower (int pLevel, bool pIsUpgrade, BuildingData<TowerBuildingLevelData> pData)
		{
			BuildingData<TowerBuildingLevelData> buildingData = pData;
			string currTownHallLevel = (pLevel + 1).ToString();
			string currTownHallHP = buildingData.Levels[pLevel].Defense.HP.ToString();
			string currAttDmage = buildingData.Levels[pLevel].DefenseAttack.ToString();
			string currRange = buildingData.Levels[pLevel].Defense.Range.ToString();
			
			if (pIsUpgrade) {
				currTownHallLevel = TextHelper.GetNextTextArrow(currTownHallLevel, pLevel + 2);
				currTownHallHP = TextHelper.GetNextTextArrow(currTownHallHP, buildingData.Levels[pLevel + 1].Defense.HP);
				currAttDmage = TextHelper.GetNextTextArrow(currAttDmage, buildingData.Levels[pLevel + 1].DefenseAttack);
				currRange = TextHelper.GetNextTextArrow(currRange, buildingData.Levels[pLevel + 1].Defense.Range);
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001),
				TextHelper.GetText(1007),
				TextHelper.GetText(1008),
			};
						
			string[] attributeValues = { currTownHallLevel, currTownHallHP, currAttDmage, currRange};
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
		}
		
		private void SetArena (int pLevel, bool pIsUpgrade) {
			SetGeneralBuilding(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetArenaData());
		}
		
		private void SetRelicHall (int pLevel, bool pIsUpgrade) {
			BuildingData<MagicStoreBuildingLevelData> buildingData = GameData.Instance.BuildingData.GetRelicHallhData();
			string currTownHallLevel = (pLevel + 1).ToString();
			string currTownHallHP = buildingData.Levels[pLevel].Defense.HP.ToString();
			
			if (pIsUpgrade) {
				currTownHallLevel = TextHelper.GetNextTextArrow(currTownHallLevel, pLevel + 2);
				currTownHallHP = TextHelper.GetNextTextArrow(currTownHallHP, buildingData.Levels[pLevel + 1].Defense.HP);
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001)
			};
						
			string[] attributeValues = { currTownHallLevel, currTownHallHP };
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
		}
		
		private void SetWall (int pLevel, bool pIsUpgrade) {
			SetGeneralBuilding(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetWallData());
		}
		
		private void SetTrainingCenter (int pLevel, bool pIsUpgrade) {
			SetGeneralBuilding(pLevel, pIsUpgrade, GameData.Instance.BuildingData.GetTrainingCenterData());
		}
		
		private void SetGuildHall (int pLevel, bool pIsUpgrade) {
			BuildingData<GuildHallBuildingLevelData> buildingData = GameData.Instance.BuildingData.GetGuildData();
			string guildHallLevel = (pLevel + 1).ToString();
			string guildHallHp = buildingData.Levels[pLevel].Defense.HP.ToString();
			string guildHallSpace = buildingData.Levels[pLevel].SoldiersTotalNumber.ToString();
			
			if (pIsUpgrade) {
				guildHallLevel = TextHelper.GetNextTextArrow(guildHallLevel, pLevel + 2);
				guildHallHp = TextHelper.GetNextTextArrow(guildHallHp, buildingData.Levels[pLevel + 1].Defense.HP);
				guildHallSpace = TextHelper.GetNextTextArrow(guildHallSpace, buildingData.Levels[pLevel + 1].SoldiersTotalNumber);
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001),
				TextHelper.GetText(1106),
			};
						
			string[] attributeValues = { guildHallLevel, guildHallHp, guildHallSpace };
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
		}
		
		/// <summary>
		/// Used for buildings that show only level and HP.
		/// </summary>
		private void SetGeneralBuilding (int pLevel, bool pIsUpgrade, BuildingData<DefendableBuildingLevelData> pData) {
			BuildingData<DefendableBuildingLevelData> buildingData = pData;
			string currTownHallLevel = (pLevel + 1).ToString();
			string currTownHallHP = buildingData.Levels[pLevel].Defense.HP.ToString();
			
			if (pIsUpgrade) {
				currTownHallLevel = TextHelper.GetNextTextArrow(currTownHallLevel, pLevel + 2);
				currTownHallHP = TextHelper.GetNextTextArrow(currTownHallHP, buildingData.Levels[pLevel + 1].Defense.HP);
			}
			
			string[] attributeNames = {
				TextHelper.GetText(34071),
				TextHelper.GetText(1001),
			};
						
			string[] attributeValues = { currTownHallLevel, currTownHallHP };
			
			SetBasicInfo(
				GetComment(buildingData.NameId),
				GetComment(buildingData.TextId),
				attributeNames,
				attributeValues);
		}
		
		///<summary>
		///Only called at Building not Upgrade that require extra item.
		///</summary>
		private void InitTownHallExtra(int pLevel)
		{
			// Removes items left from an earlier fill before spawning new ones.
			ClearTransform(ItemRoot.transform);
			
			BuildingData<TownHallBuildingLevelData> buildingData = GameData.Instance.BuildingData.GetTownHallData();
			// Reads the entry at the shown level, mLevel, and lists the building quantities that
			// level allows.
			TownHallBuildingLevelData maxLevelData = buildingData.Levels[mLevel];
			
			// One AvailableBuildingItem is spawned per BuildingQuantity entry, each given a
			// building id and amount.
			foreach (BuildingQuantity bq in maxLevelData.BuildingQty) {
				AvailableBuildingItem item = NGUITools.AddChild(ItemRoot.gameObject, AvailableBuildingItemPrefab).GetComponent<AvailableBuildingItem>();
				item.SetData(bq.BuildingId, bq.Amount);
			}
			ItemRoot.cellWidth = HALL_GRID_WIDTH;
			ItemRoot.Reposition();
        }
		
		
		///<summary>
		///Only called at Building not Upgrade that require extra item.
		///</summary>
		private void InitArmyCampExtra()
		{			
			// The container is keyed by this building's sequence id. The handler is called once
			// right away so the list and used space show current data without waiting for a change
			// event.
			campDataContainer = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(mSequenceID));
			campDataContainer.OnDataChanged += CampDataChangeHandler;
			CampDataChangeHandler(campDataContainer.Data);
		}
		
		private void CampDataChangeHandler(ArmyCampSharedData pCampData)
		{
			// Each entry pairs a soldier id with a quantity; the entry count sets how many items
			// stay in the pool.
			ICollection<ArmyCampSharedData.SoldierCompleted> completeUnitData = pCampData.GetCompletedSoldiers();
			
			// The pool is cut to the new entry count. The loop then reuses or creates one item per
			// index from 0 up.
			UIUtil.TrimList(completeUnitList, completeUnitData.Count);
			int index = 0;
			int totalCompSpace = 0;
			
			//Soldiers
			SoldierData soldierData;
			CompletedUnitItem item;
			// Fetched with a fixed key on every change, to look up each soldier's trained level
			// for its item.
			TrainingCenterSharedData data = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data").Data;
			foreach (ArmyCampSharedData.SoldierCompleted unitArmy in completeUnitData) {
				soldierData = GameData.Instance.SoldierData.GetSoldierData(unitArmy.SoldierId);
				// Used space is the sum of space × quantity. For example, 3 soldiers of space 2
				// plus 1 of space 5 give 11.
				totalCompSpace += soldierData.Space * unitArmy.Quantity;
				
				item = UIUtil.GetItem<CompletedUnitItem>(completeUnitList, index, ItemRoot.gameObject, CompletedUnitItemPrefab);
				item.SetData(soldierData, data.GetLevelForSoldier(unitArmy.SoldierId), unitArmy.Quantity, mSequenceID);
				index ++;
			}
			
			ItemRoot.cellWidth = ARMYCAMP_GRID_WIDTH;
			ItemRoot.Reposition();
			
			// This relies on dynamicValues being non-null. SetBarrack assigns it in info mode
			// before InitArmyCampExtra subscribes.
			dynamicValues[0] = totalCompSpace.ToString();
			
			// The whole value label is rebuilt from the stored base text, so repeated changes
			// never stack values.
			FormatToAttributeValueLabel(baseValuesString, dynamicValues);
		}


		///<summary>
		///Only called at Building not Upgrade that require extra item.
		///</summary>
		private void InitResourceBuildingExtra()
		{
			// One container serves every resource building. The amount for this dialog is picked
			// out by sequence id in the handler, which is called once immediately.
			resourceBuildingDataContainer = DataCenter.Instance.GetData<ResourcesBuildingSharedData>("JALVEDOR.SharedData.ResourcesBuildingSharedData.Data");
			resourceBuildingDataContainer.OnDataChanged += ResourceBuildingDataChangeHandler;
			ResourceBuildingDataChangeHandler(resourceBuildingDataContainer.Data);
		}
		
		private void ResourceBuildingDataChangeHandler(ResourcesBuildingSharedData pData)
		{
			// Slot 0 becomes the amount stored in this building. The mine and vault setters
			// assigned dynamicValues before this runs.
			dynamicValues[0] = pData.GetBuildingStoredAmount(mSequenceID).ToString();
			
			FormatToAttributeValueLabel(baseValuesString, dynamicValues);
		}
		
		private string GetComment(int pID)
		{
			// Resolves a text id to its localized text; used for both the title and the
			// description.
			return GameData.Instance.Textdata.GetTextEntry(pID).Text;
		}
		
		/// <summary>
		/// Builds the name label and the base value text line by line so the rows line up. For
		/// example, names {Level, HP} with values {3, 500} give "Level\nHP\n" and "3\n500\n". The
		/// result is kept in baseValuesString for later reformatting.
		/// </summary>
		private void SetBasicInfo(string pTitle, string pComment, string[] pAttributeNames, string[] pAttributeValues) {
			TitleName = pTitle;
			SetTitle();
			CommentLabel.text = pComment;
			AttributeNameLabel.text = string.Empty;
			baseValuesString = string.Empty;
			// Stops at the shorter array, so an extra name or value is dropped rather than
			// misaligning the two labels.
			for (int i = 0; i < pAttributeNames.Length && i < pAttributeValues.Length; i++) {
				AttributeNameLabel.text += pAttributeNames[i] + '\n';
				baseValuesString += pAttributeValues[i] + '\n';
			}
			
			FormatToAttributeValueLabel(baseValuesString, dynamicValues);
		}
		
		private void FormatToAttributeValueLabel(string pBaseString, string[] pValues)
		{
			// A null array means the building has no live slot, so the base text is shown as is.
			// Otherwise each {0} is replaced through string.Format.
			if (pValues != null)
			{
				AttributeValueLabel.text = string.Format(pBaseString, pValues);
			}
			else
			{
				AttributeValueLabel.text = pBaseString;
			}
		}
		private void ClearTransform(Transform pTransform)
		{
			List<GameObject> children = new List<GameObject>();
			// The children are collected first and then destroyed, so the destroy calls do not
			// change the child set while it is being enumerated.
			foreach(Transform child in pTransform) children.Add(child.gameObject);
			foreach(GameObject go in children) NGUITools.Destroy(go);
		}
		
		/// <summary>
		/// Unsubscribes from whichever shared containers were set up, releases the streamed icon
		/// texture and removes the upgrade listener, so no handler runs on this component after it
		/// is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			if (campDataContainer != null) campDataContainer.OnDataChanged -= CampDataChangeHandler;
			if (resourceBuildingDataContainer != null)	resourceBuildingDataContainer.OnDataChanged -= ResourceBuildingDataChangeHandler;
			TextureImageManager.DisposeStreamedTexture(BuildingTexture);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_UPGRADE_BUILDING, BuildConstructionHandler);
		}
	}
}
