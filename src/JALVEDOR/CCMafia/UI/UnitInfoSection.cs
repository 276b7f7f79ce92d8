/*
 * Shows one soldier type's stats at a given level, with an optional preview of the next level and
 * an upgrade button. OpenInfoWindow and OpenUpgradeWindow push the same scene and differ only in
 * the upgrade flag. SetupDialog reads the parameters, fills the dialog through setData and
 * subscribes to the shared training-center data. Each data change reruns setData with the stored
 * level and can make the dialog pop itself. OnDestroy removes the subscription and releases the
 * streamed portrait.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.UI
{
	public class UnitInfoSection : Subsection 
	{
		private const string WINDOW_SCENE_NAME = "UnitInfo";
		private const string PARAM_SOLDIER_ID = "__soldier_id__";
		private const string PARAM_SOLDIER_LEVEL = "__soldier_level__";
		private const string PARAM_UPGRADE_FLAG = "__upgrade_flag__";

		private const string MELEE_ICON = "icon_stat_melee";
		private const string RANGED_ICON = "icon_stat_range";
		private const string MAGIC_ICON = "icon_stat_range";
		private const string DESTRUCTIVE_ICON = "icon_stat_melee";
		
		private const string LIGHT_ARMOR_ICON = "icon_stat_light_vest";
		private const string MEDIUM_ARMOR_ICON = "icon_stat_medium_vest";
		private const string HEAVY_ARMOR_ICON = "icon_stat_heavy_vest";


		public UITexture FullCharaterTexture;
		public UILabel StarLabel;
		public GameObject StarSprite;
        [SerializeField] GameObject StarUIFXGlow;

		public UILabel AttackLabel;
		public UILabel HealthLabel;
		public UILabel CostLabel;
		public UILabel AttackTypeLabel;
		public UILabel ArmorTypeLabel;
		public UISprite AttackTypeSprite;
		public UISprite ArmorTypeSprite;

		public UILabel LightArmorDamageLabel;
		public UILabel MediumArmorDamageLabel;
		public UILabel HeavyArmorDamageLabel;
		public UILabel BuildingDamageLabel;
		public UILabel HeroDamageLabel;

		public UILabel PriorityLabel;
		public UILabel TargetLabel;
		public UILabel SpaceLabel;
		public UILabel HireTimeLabel;
		public UILabel MoveSpeedLabel;
		public UILabel FlavorLabel;

		public GameObject UpgradeRoot;
		public UILabel UpgradeTimeLabel;
		public UILabel UpgradeCostLabel;

		private SoldierData soldierData;
		private SoldierLevelData levelData;
		private SoldierLevelData nextLevelData;

		private DataContainer<TrainingCenterSharedData> trainingDataContainer;

		/// <summary>
		/// Set when a data change pops the dialog; ShowAnimationFinished then pops once more and
		/// clears it.
		/// </summary>
		private bool needsToClose = false;
		
		public override void SetupDialog( Dictionary<string, object> parameters, System.Action onSetupDone )
		{
			int soldierID 	= (int)parameters[PARAM_SOLDIER_ID];
			int level 		= (int)parameters[PARAM_SOLDIER_LEVEL];
			bool isUpgrading 	= (bool)parameters[PARAM_UPGRADE_FLAG];

			setData(soldierID, level, isUpgrading);

			// The pose uses level-1, the same zero-based offset used for LevelData.
			TextureImageManager.Instance.SetSoldierPose(soldierID, level-1, FullCharaterTexture);

			trainingDataContainer = DataCenter.Instance.GetData<TrainingCenterSharedData>(TrainingCenterSharedData.DATA_NAME);
			// Subscribed after the first setData, so a handler call finds soldierData already
			// loaded.
			trainingDataContainer.OnDataChanged += TrainingDataChangeHandler;

			base.SetupDialog( parameters, onSetupDone );
		}

		//For calling from the dialog onShow method
		public override void BeginShowAnimation( System.Action onAnimationFinished )
		{
			base.BeginShowAnimation(onAnimationFinished);
		}

		/// <summary>
		/// pLevel is one-based, and 0 or less shows the first entry. Example with five levels:
		/// level 3 while upgrading uses entries 2 and 3 and previews the gain; level 5 while
		/// upgrading reaches the last branch, entry 4, with no preview because no higher entry
		/// exists.
		/// </summary>
		private void setData(int pSoldierID, int pLevel, bool pIsUpgrading) {

			soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierID);

			if(pLevel <= 0) {
				levelData = soldierData.LevelData[0];
				nextLevelData = null;
			} else if(pLevel < soldierData.LevelData.Length && pIsUpgrading) {
				levelData = soldierData.LevelData[pLevel-1];
				nextLevelData = soldierData.LevelData[pLevel];
			} else {
				levelData = soldierData.LevelData[pLevel-1];
				nextLevelData = null;
			}

			// Level 0 or below draws the portrait at reduced alpha; any other level draws it fully
			// opaque.
			FullCharaterTexture.alpha =  (pLevel <= 0) ? 0.49803922f : 1.0f;

			SetStar(pLevel);
			SetBasicInfo(soldierData, levelData, nextLevelData);
			SetDamageInfo(soldierData);
			SetAdditionalInfo(soldierData, levelData);
			SetFlavorComment(soldierData, levelData, nextLevelData, pLevel);
			SetUpgradeInfo(levelData, nextLevelData);

			// SetTitle reads soldierData, so it must run after the lookup above.
			SetTitle();

            // The glow shows only when pLevel equals the number of levels, which is the top level.
            NGUITools.SetActive(StarUIFXGlow, pLevel == soldierData.LevelData.Length);
		}

		//Called when we upgrade a unit
		private void TrainingDataChangeHandler(TrainingCenterSharedData pData) {
			//Refresh the data
			int lSoldierID = soldierData.Id;
			// The shared data stores a zero-based level, so 1 is added to match setData's
			// one-based pLevel.
			int lSoldierLevel = pData.GetLevelForSoldier(soldierData.Id) + 1;

			// This is read before setData overwrites nextLevelData; true means an upgrade preview
			// was being shown.
			bool weAreNotUpgraded = (nextLevelData != null);
			// The preview is kept only while SoldierBeingUpgraded stays negative; once that value
			// is zero or more, setData gets false and drops the preview.
			bool serverIsNotDone = (weAreNotUpgraded && pData.SoldierBeingUpgraded < 0);

			setData(lSoldierID, lSoldierLevel, serverIsNotDone);

			// The dialog closes when a preview was shown and has now been dropped; if the show
			// animation ends afterwards, ShowAnimationFinished pops again.
			if(weAreNotUpgraded==true && serverIsNotDone==false) {
				WindowManager.Instance.PopDialog();
				needsToClose = true;
			}
			
		}

		protected override void ShowAnimationFinished() 
		{
			if(needsToClose==true) {
				WindowManager.Instance.PopDialog();
				needsToClose = false;
			}
		}
	
		/**** STATIC FUNCTION TO OPEN WINDOW ****/
		public static void OpenInfoWindow(int pSoldierID, int pLevel) {
			Dictionary<string, object> lParams = new Dictionary<string, object>();
			lParams[PARAM_SOLDIER_ID] = pSoldierID;
			lParams[PARAM_SOLDIER_LEVEL] = pLevel;
			lParams[PARAM_UPGRADE_FLAG] = false;

			WindowManager.Instance.PushDialog( WindowSceneLoader.Loader( WINDOW_SCENE_NAME ), lParams);

		}

		public static void OpenUpgradeWindow(int pSoldierID, int pLevel) {
			Dictionary<string, object> lParams = new Dictionary<string, object>();
			lParams[PARAM_SOLDIER_ID] = pSoldierID;
			lParams[PARAM_SOLDIER_LEVEL] = pLevel;
			lParams[PARAM_UPGRADE_FLAG] = true;

			WindowManager.Instance.PushDialog( WindowSceneLoader.Loader( WINDOW_SCENE_NAME ), lParams);
		}

		/// <summary>
		/// soldierData must be loaded before this runs, because TitleName has to be set before
		/// base.SetTitle.
		/// </summary>
		protected override void SetTitle() {
			TitleName = TextHelper.GetText(soldierData.NameId);
			base.SetTitle();
		}

		private void SetStar(int pLevel) {
			if(pLevel > 0) {
				StarLabel.text = pLevel.ToString();
				NGUITools.SetActive(StarSprite, true);	
			} else {
				StarLabel.text = string.Empty;
				NGUITools.SetActive(StarSprite, false);	
			}
		}
		
		/// <summary>
		/// When a next level exists, each label gets the gain appended through GetNextTextAdd; for
		/// example, attack 120 now and 150 next adds 30. Types missing from the switches leave
		/// their labels unchanged.
		/// </summary>
		private void SetBasicInfo(SoldierData pData, SoldierLevelData pLevelData, SoldierLevelData pNextLevelData) {
			AttackLabel.text = pLevelData.Attack.ToString("N0");
			HealthLabel.text = pLevelData.HP.ToString("N0");
			CostLabel.text = pLevelData.BuildCrystal.ToString("N0");

			if(pNextLevelData != null) {
				AttackLabel.text = TextHelper.GetNextTextAdd(AttackLabel.text, (pNextLevelData.Attack - pLevelData.Attack).ToString("N0"));
				HealthLabel.text = TextHelper.GetNextTextAdd(HealthLabel.text, (pNextLevelData.HP - pLevelData.HP).ToString("N0"));
				CostLabel.text = TextHelper.GetNextTextAdd(CostLabel.text, (pNextLevelData.BuildCrystal - pLevelData.BuildCrystal).ToString("N0"));
			}


			switch(pData.Attack_Type)
			{
				case AttackType.Melee:
					AttackTypeLabel.text = TextHelper.GetText (60101); 
					AttackTypeSprite.spriteName = MELEE_ICON;
					break;
				case AttackType.Ranged:
					AttackTypeLabel.text = TextHelper.GetText (60102); 
					AttackTypeSprite.spriteName = RANGED_ICON;
					break;
				case AttackType.Magic:
					AttackTypeLabel.text = TextHelper.GetText (60103); 
					AttackTypeSprite.spriteName = MAGIC_ICON;
					break;
				case AttackType.Destructive:
					AttackTypeLabel.text = TextHelper.GetText (60104); 
					AttackTypeSprite.spriteName = DESTRUCTIVE_ICON;
					break;
			}

			switch ( pData.Defense_Type )
			{
				case DefenseType.Thin:
					ArmorTypeLabel.text = TextHelper.GetText (60106); 
					ArmorTypeSprite.spriteName = LIGHT_ARMOR_ICON;
					break;
					
				case DefenseType.Medium:
					ArmorTypeLabel.text = TextHelper.GetText (60107); 
					ArmorTypeSprite.spriteName = MEDIUM_ARMOR_ICON;
					break;
					
				case DefenseType.Heavy:
					ArmorTypeLabel.text = TextHelper.GetText (60108); 
					ArmorTypeSprite.spriteName = HEAVY_ARMOR_ICON;
					break;
			}
		}

		/// <summary>
		/// Each label shows the ratio text for the soldier's attack type against one defense
		/// category, with both passed as ints.
		/// </summary>
		private void SetDamageInfo(SoldierData pData) {
			// % advantage per armor type
			LightArmorDamageLabel.text = UIUtil.getAttackRatioString((int)pData.Attack_Type, (int)DefenseType.Thin);
			MediumArmorDamageLabel.text = UIUtil.getAttackRatioString((int)pData.Attack_Type, (int)DefenseType.Medium);
			HeavyArmorDamageLabel.text = UIUtil.getAttackRatioString((int)pData.Attack_Type, (int)DefenseType.Heavy);
			BuildingDamageLabel.text = UIUtil.getAttackRatioString((int)pData.Attack_Type, (int)DefenseType.BuildingArmor);
			HeroDamageLabel.text = UIUtil.getAttackRatioString((int)pData.Attack_Type, (int)DefenseType.Hero);
		}

		private void SetAdditionalInfo(SoldierData pData, SoldierLevelData pLevelData) {
			// Any priority other than DefenceBuilding shows the same text as Any.
			switch ( pData.Attack_Favorite )
			{
				case AttackPriority.Any:
					PriorityLabel.text = TextHelper.GetText( 60121); 
					break;
					
				case AttackPriority.DefenceBuilding:
					PriorityLabel.text = TextHelper.GetText( 60125);
					break;
					
				default:
					PriorityLabel.text = TextHelper.GetText( 60121); 
					break;
			}
			
			// Target types outside these three cases keep the previous label text.
			switch ( pData.Attack_Target)
			{
				case UnitType.Ground:
					TargetLabel.text = TextHelper.GetText ( 60131); 
					break;
					
				case UnitType.Air:
					TargetLabel.text = TextHelper.GetText( 60132);
					break;
					
				case UnitType.Any:
					TargetLabel.text = TextHelper.GetText( 60133);
					break;
			}
			
			SpaceLabel.text = pData.Space.ToString();
			HireTimeLabel.text = UIUtil.GetTimeString(pLevelData.BuildTime);
			MoveSpeedLabel.text = pData.Move_Speed.ToString("N0");
		}
		
		/// <summary>
		/// A previewed next level clears the text. Level exactly 0 shows a requirement message
		/// built from the dependency soldier's name and required level. Any other level, including
		/// a negative one, shows the current entry's own text.
		/// </summary>
		private void SetFlavorComment(SoldierData pData, SoldierLevelData pLevelData ,SoldierLevelData pNextLevelData, int pLevel) {
			if(pNextLevelData != null) {
				FlavorLabel.text = string.Empty;
			} else if(pLevel == 0) {
				SoldierData lReqData = GameData.Instance.SoldierData.GetSoldierData(pData.SoldierDependency.SoldierId);
				string lReqTextStr = GameData.Instance.Textdata.GetTextEntry(lReqData.NameId).Text;
				string lnextLevelStr = pData.SoldierDependency.SoldierLevel.ToString();
				FlavorLabel.text = TextHelper.GetFormatedText(1609, new object[] {lReqTextStr, lnextLevelStr});
			} else {
				FlavorLabel.text = GameData.Instance.Textdata.GetTextEntry(pLevelData.TextId).Text;

			}
		}

		/// <summary>
		/// Time and cost come from the current entry as the price of reaching the next level, and
		/// the block is shown only when a next level exists.
		/// </summary>
		private void SetUpgradeInfo(SoldierLevelData pLevelData, SoldierLevelData pNextLevelData) {
			if(pNextLevelData != null) {
				NGUITools.SetActive(UpgradeRoot, true);
				UpgradeTimeLabel.text = UIUtil.GetTimeString(pLevelData.UpgradeTime);
				UpgradeCostLabel.text = pLevelData.UpgradeMoney.ToString("N0");
			} else {
				NGUITools.SetActive(UpgradeRoot, false);
			}
		}
		
		public void OnUpgradeUnitButtonPress() {
			// With enough gold, the upgrade request is sent by soldier id; otherwise the gem
			// prompt gets the shortfall. Example: a cost of 10,000 with 7,500 gold opens the
			// prompt for 2,500.
			if(levelData.UpgradeMoney <= UIUtil.getPlayerGold()) {
				NotificationCenter.Instance.Notify<int>(NC.Manager.TrainingCenterManagerNotification.TRAINING_CENTER_UPGRADE_SOLDIER, soldierData.Id);

			} else {
				
				CostPromptPopup.OpenUpgradeUnitWithGemsWindow(soldierData.Id, (levelData.UpgradeMoney - UIUtil.getPlayerGold()));
			}
		}

		void OnDestroy()
		{
			// The container outlives this section, so without this removal its later changes would
			// call into a destroyed object.
			trainingDataContainer.OnDataChanged -= TrainingDataChangeHandler;
			TextureImageManager.DisposeStreamedTexture(FullCharaterTexture);
		}
	}
}
