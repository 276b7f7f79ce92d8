/*
 * Shows a modal cost prompt that names a price in gold, mana or gems and, on confirm, tells a
 * handler whether the player can pay it. The static Open helpers build a title, text, cost and
 * handler, and all of them go through OpenWindow. OpenWindow packs these into a parameter
 * dictionary that WindowManager hands to SetupDialog on the loaded popup. Context a handler needs
 * later, such as a building, soldier, hero, shield, amount or PVP target, is written to the static
 * dataCache before the popup opens and read back when OnConfirmButton fires the handler. Handlers
 * usually post a notification when the player can pay and open the more-gems prompt when not.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

using JALVEDOR.UI;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.GameContext;
using JALVEDOR.CCMafia.PVP;

namespace JALVEDOR.CCMafia.UI
{
	public class CostPromptPopup : PopupWindowSceneController
	{
    	/// <summary>
    	/// Scene name that WindowSceneLoader loads for this popup.
    	/// </summary>
    	private const string WINDOW_SCENE_NAME = "CostPromptPopup";
		
		/// <summary>
		/// Keys of the parameter dictionary that OpenWindow fills and SetupDialog reads back; both
		/// sides must use the same keys, since the dictionary indexer throws on a missing key.
		/// </summary>
		private const string PARAM_PROMPT_TITLE    			= "__prompt_title__";
		private const string PARAM_PROMPT_CONTENTS    		= "__prompt_contents__";
		private const string PARAM_PROMPT_COST    			= "__prompt_cost__";
		private const string PARAM_PROMPT_CURRENCY  		= "__prompt_currency__";
		private const string PARAM_PROMPT_CONFIRM_CALLBACK 	= "__prompt_confirm_callback__";

		/// <summary>
		/// Static store for context that confirm handlers need after the popup closes. It keeps one
		/// value per key, so opening another prompt overwrites the previous prompt's data, and a
		/// handler reads whatever is stored when the player confirms.
		/// </summary>
		static Hashtable dataCache = new Hashtable();
		private const string DATA_BUILDING_FINISH_ID        = "__building_finish_id__";
		private const string DATA_BUILDING_ID        		= "__building_id__";
		private const string DATA_SOLDIER_ID        		= "__soldier_id__";
		private const string DATA_HERO_ID					= "__hero_id__";
		private const string DATA_BUILD_CALLBACK        	= "__build_callback__";
		private const string DATA_SHIELD_ID					= "__shield_id__";
		private const string DATA_RESOURCE_AMOUNT			= "__resource_amount__";
		private const string DATA_PVP_TARGET				= "__pvp_target__";

		/// <summary>
		/// Receives whether the player could pay the shown cost at the moment of confirming.
		/// </summary>
		public delegate void ClickCallback(bool hasResource);
		/// <summary>
		/// Receives the building id that a build prompt stored in dataCache.
		/// </summary>
		public delegate void BuildCallback(int id);

		ClickCallback confirmCallback;
		
		public			PromptBackWindow	PopupFrame;
		public 			UILabel 			ContentsLabel;
		public 			UILabel 			ConfirmLabel;
		/// <summary>
		/// One sprite per currency type, indexed by the same 0, 1, 2 values as promptCostType;
		/// SetupDialog shows only the matching one.
		/// </summary>
		public 			UISprite[] 			CurrencySprites;

		/// <summary>
		/// Cost and currency type are copied from the parameters so that HasEnoughResource can
		/// check them at confirm time.
		/// </summary>
		int promptCost;
		int promptCostType;
		/// <summary>
		/// Static and set per prompt: when true, confirming closes all dialogs instead of only this
		/// one. OpenWindow resets it to false, so a helper that wants true must set it after
		/// calling OpenWindow.
		/// </summary>
		static bool isPopAll;
	
		/// <summary>
		/// popup behaviour MonoBehaviour set default
		/// </summary>
		private void OnEnable ()
		{
			// While a tutorial runs, the popup's animated root is disabled and darkened through
			// the tutorial collector, which must exist for this step.
			if (JALVEDOR.CCMafia.Tutorial.TutorialManager.Instance.IsTutorialInProgress () && TutorialUICollector.Instance != null)
			{
				TutorialUICollector.Instance.DisableAndDarkenRecursively (animatedRoot);
		}
	}

		/// <summary>
		/// window button callback
		/// </summary>
		public void OnConfirmButton()
		{
			// The stack is popped before the handler runs, so anything the handler opens, such as
			// the more-gems prompt, lands on the remaining stack and is not removed by this pop.
			if (CostPromptPopup.isPopAll)
			{
				WindowManager.Instance.PopAllDialogs();
			}
			else
			{
				WindowManager.Instance.PopDialog();
			}

			if (confirmCallback != null)
			{
				// Affordability is checked now, against the player's current balance, not when the
				// popup was opened.
				confirmCallback(HasEnoughResource());
			}
		}

		/// <summary>
		/// Compares the cost with the balance of the chosen currency: 0 is gold, 1 is mana, 2 is
		/// gems, and any other type counts as unaffordable. For example, a cost of 500 with 500
		/// gems passes because equality is allowed, while a cost of 501 fails.
		/// </summary>
		bool HasEnoughResource () {
			if (promptCostType == 0) {
				return promptCost <= UIUtil.getPlayerGold ();
			}
			else if (promptCostType == 1) {
				return promptCost <= UIUtil.getPlayerMana ();
			}
			else if (promptCostType == 2)
			{
				return promptCost <= UIUtil.getPlayerGems ();
			}
			return false;
		}

		public override void SetupDialog ( Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			// All five parameters are required, and the casts throw if a value is missing or has
			// another type, so callers should go through OpenWindow.
			PopupFrame.SetTitle((string) parameters[PARAM_PROMPT_TITLE]);
			
			this.ContentsLabel.text = (string) parameters[PARAM_PROMPT_CONTENTS];
			// The cost is shown with group separators, for example 12345 as "12,345" under a
			// culture that uses commas.
			this.ConfirmLabel.text = ((int)parameters[PARAM_PROMPT_COST]).ToString("N0");
			
			confirmCallback = (ClickCallback)parameters[PARAM_PROMPT_CONFIRM_CALLBACK];
			
			promptCost = (int)parameters[PARAM_PROMPT_COST];
			promptCostType = (int)parameters[PARAM_PROMPT_CURRENCY];
			
			// Activates only the sprite whose index equals the currency type; a type outside the
			// array shows no currency icon.
			for (int i = 0; i < CurrencySprites.Length; i++)
			{
				NGUITools.SetActive(CurrencySprites[i].gameObject, i == promptCostType);
			}

			// Base setup runs last, after the labels and the cost state are filled.
			base.SetupDialog(parameters, onSetupDone);
		}
		
		/// <summary>
		/// Common entry for every prompt. It packs the values into the parameter dictionary and
		/// pushes the popup scene, which later calls SetupDialog with them.
		/// </summary>
		public static void OpenWindow(string pTitle, string pContents, int pCost, int pCurrencyType, ClickCallback pCallback)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters[PARAM_PROMPT_TITLE] = pTitle;
			parameters[PARAM_PROMPT_CONTENTS] = pContents;
			parameters[PARAM_PROMPT_COST] = pCost;
			parameters[PARAM_PROMPT_CONFIRM_CALLBACK] = pCallback;
			parameters[PARAM_PROMPT_CURRENCY] = pCurrencyType;

			// Defaults to closing only this dialog on confirm; callers that want more override it
			// after this call.
			CostPromptPopup.isPopAll = false;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		
		//-- build-specific popups
		public static void OpenAddBuildersWindow ()
		{
			DataContainer<PlayerData> player = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");

			// Offered only below five workers. The price doubles with each worker already owned:
			// 500 * 2^(WorkersMax - 2), so 2 workers cost 500 gems, 3 cost 1000 and 4 cost 2000.
			// The float from Mathf.Pow is truncated to int.
			if (player.Data.WorkersMax < 5)
			{
				int cost = (int)(500 * Mathf.Pow(2, player.Data.WorkersMax - 2));

				OpenWindow(TextHelper.GetText(1653), TextHelper.GetText(1654), cost, 2, OnAddBuildersConfirm);
			}
		}

		private static void OnAddBuildersConfirm(bool hasResource)
		{
			if (hasResource)
			{
				NotificationCenter.Instance.Notify(PlayerManagerNotification.DO_INCREASE_WORKERS);
				// After the purchase every open dialog is closed, not only this prompt.
				WindowManager.Instance.PopAllDialogs ();
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenUpgradeWallSectionWindow(int pCost)
		{
			// Charged in gold (currency 0) at the given cost.
			OpenWindow (TextHelper.GetText (68), TextHelper.GetFormatedText(1658, TextHelper.addMoneyColorFormat(pCost.ToString("N0"))), pCost, 0, OnRowUpgradeConfirm);
		}
		
		public static void OpenUpgradeWallSectionWindowWithGems(int pNeededAmount)
		{
			// The gold shortfall is converted into a gem price; the text shows the gold amount,
			// but the prompt charges gems.
			int gems = UIUtil.ConvertResourceToGems(pNeededAmount, BuildingUpgradeCost.CurrencyType.Gold);
			
			OpenWindow (TextHelper.GetText (68), TextHelper.GetFormatedText (1655, TextHelper.addMoneyColorFormat(pNeededAmount.ToString("N0"))), gems, 2, OnRowUpgradeConfirm);
		}
		
		private static void OnRowUpgradeConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify(WallRowManagerNotification.DO_UPGRADE_WALL_ROW);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenBuildNeedResourcesWindow(int pBuildingId, int pNeededResource, BuildingUpgradeCost.CurrencyType pType, BuildCallback pCallback, bool pIsPopAll)
		{
			// The text stays empty for any currency other than gold or crystal.
			string s = string.Empty;
			int gems = UIUtil.ConvertResourceToGems (pNeededResource, pType);

			// Stored for OnBuildWithGemsConfirm; the other build prompts write the same keys, and
			// the building id key is also used by the hire prompts.
			dataCache[DATA_BUILDING_ID] = pBuildingId;
			dataCache[DATA_BUILD_CALLBACK] = pCallback;

			if (pType == BuildingUpgradeCost.CurrencyType.Gold)
			{
				s = TextHelper.GetText(1628) + " " + TextHelper.GetFormatedText(1631, TextHelper.addMoneyColorFormat(pNeededResource.ToString("N0")));
			}
			else if (pType == BuildingUpgradeCost.CurrencyType.Crystal)
			{
				s = TextHelper.GetText(1629) + " " + TextHelper.GetFormatedText(1632, TextHelper.addJuiceColorFormat(pNeededResource.ToString("N0")));
			}

			OpenWindow (TextHelper.GetText (68), s, gems, 2, OnBuildWithGemsConfirm);

			// Set after OpenWindow because OpenWindow resets it to false.
			CostPromptPopup.isPopAll = pIsPopAll;
		}

		public static void OpenBuildNeedBuildersWindow(int pBuildingID, BuildCallback pCallback, bool pIsPopAll)
		{
			// The gem price comes from the time left on the next building to finish, which is the
			// wait for a free builder.
			DataContainer<BuildingManagerData.BuildingUpgradeInfo> buildData = DataCenter.Instance.GetData <BuildingManagerData.BuildingUpgradeInfo> (BuildingManagerData.NEXT_BUILDING_TO_BE_COMPLETED);
			dataCache[DATA_BUILDING_ID] = pBuildingID;
			dataCache[DATA_BUILD_CALLBACK] = pCallback;

			int currentTime = Time.GetCurrentTimeStampSec ();
			// Seconds left: for example, completion at 1000 with the current time at 940 gives 60,
			// which is converted into gems.
			int timeRemaining = buildData.Data.completedTimeStamp - currentTime;

			int gems = UIUtil.ConvertBuildingTimeToGems (timeRemaining);

			OpenWindow (TextHelper.GetText (1636), TextHelper.GetText (1637), gems, 2, OnBuildWithGemsConfirm);

			CostPromptPopup.isPopAll = pIsPopAll;
		}

		public static void OpenBuildNeedResourcesAndBuilders(int pBuildingId, int pNeededResource, BuildingUpgradeCost.CurrencyType pType, BuildCallback pCallback, bool pIsPopAll)
		{
			string s = string.Empty;
			int resGems = UIUtil.ConvertResourceToGems (pNeededResource, pType);

			DataContainer<BuildingManagerData.BuildingUpgradeInfo> buildData = DataCenter.Instance.GetData <BuildingManagerData.BuildingUpgradeInfo> (BuildingManagerData.NEXT_BUILDING_TO_BE_COMPLETED);
			int currentTime = Time.GetCurrentTimeStampSec ();
			int timeRemaining = buildData.Data.completedTimeStamp - currentTime;
			int builderGems = UIUtil.ConvertBuildingTimeToGems (timeRemaining);

			dataCache[DATA_BUILDING_ID] = pBuildingId;
			dataCache[DATA_BUILD_CALLBACK] = pCallback;

			if (pType == BuildingUpgradeCost.CurrencyType.Gold)
			{
				s = TextHelper.GetText(1628) + " " + TextHelper.GetFormatedText(1655, TextHelper.addMoneyColorFormat(pNeededResource.ToString("N0")));
			}
			else if (pType == BuildingUpgradeCost.CurrencyType.Crystal)
			{
				s = TextHelper.GetText(1629) + " " + TextHelper.GetFormatedText(1656, TextHelper.addJuiceColorFormat(pNeededResource.ToString("N0")));
			}

			// Charges the resource shortfall and the builder wait together as one gem price.
			OpenWindow (TextHelper.GetText (1638), s, resGems + builderGems, 2, OnBuildWithGemsConfirm);

			CostPromptPopup.isPopAll = pIsPopAll;
		}		
		
		/// <summary>
		/// Calls the build callback stored by the opening build prompt with the stored building id;
		/// a null callback is skipped.
		/// </summary>
		private static void OnBuildWithGemsConfirm(bool hasResources)
		{
			if (hasResources)
			{
				BuildCallback callback = (BuildCallback)dataCache[DATA_BUILD_CALLBACK];
				
				if (callback != null)
				{
					callback((int)dataCache[DATA_BUILDING_ID]);
				}
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		//-- soldier-specific popups
		public static void OpenSpeedUpWindow(int pIndexID, int pCost)
		{
			// Uses its own key, so it does not overwrite the building id used by the build and
			// hire prompts.
			dataCache[DATA_BUILDING_FINISH_ID] = pIndexID;
			OpenWindow (TextHelper.GetText (1638), TextHelper.GetText (1639), pCost, 2, OnSpeedUpConfirm);
		}
		
		private static void OnSpeedUpConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_SPEED_BUILDING, (int)dataCache[DATA_BUILDING_FINISH_ID]);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenSpeedUpHireWindow(int pIndexID, int pCost)
		{
			dataCache[DATA_BUILDING_ID] = pIndexID;
			OpenWindow (TextHelper.GetText (1638), TextHelper.GetText (1639), pCost, 2, OnSpeedUpHireConfirm);
		}
		
		private static void OnSpeedUpHireConfirm(bool hasResources)
		{
			// The stored id is used to look up that camp's training queue. If nothing is in
			// training at confirm time, the method returns without a notification and without the
			// more-gems prompt.
			int buildingId = (int)dataCache[DATA_BUILDING_ID];
			ArmyCampSharedData pArmyCamp = DataCenter.Instance.GetData<ArmyCampSharedData> (ArmyCampSharedData.GetCreatingSoldierSharedDataId (buildingId)).Data;
			if (pArmyCamp.GetCreatingSoldiers ().Count == 0)
			{
				return;
			}
			
			if (hasResources)
			{
				NotificationCenter.Instance.Notify<int>(ArmyCampManagerNotification.ARMY_CAMP_SPEED_SOLDIERS, (int)dataCache[DATA_BUILDING_ID]);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenHireWithGemsWindow(int pIndexID, int pSoldierID, int pNeededMana)
		{
			// Both ids are read back together by OnHireWithGemsConfirm.
			dataCache[DATA_BUILDING_ID] = pIndexID;
			dataCache[DATA_SOLDIER_ID] = pSoldierID;
			// The mana shortfall is priced as crystal when converted to gems.
			int gems = UIUtil.ConvertResourceToGems(pNeededMana, BuildingUpgradeCost.CurrencyType.Crystal);

			OpenWindow(TextHelper.GetText (68), TextHelper.GetText (1629) + " " + TextHelper.GetFormatedText(1632, TextHelper.addJuiceColorFormat(pNeededMana.ToString("N0"))), gems, 2, OnHireWithGemsConfirm);
		}
		
		private static void OnHireWithGemsConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify<int, int>(ArmyCampManagerNotification.ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS, (int)dataCache[DATA_BUILDING_ID], (int)dataCache[DATA_SOLDIER_ID]);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenUpgradeUnitWithGemsWindow(int pSoldierID, int pNeededMoney)
		{
			// Read back by OnUpgradeUnitWithGemsConfirm as the soldier to upgrade.
			dataCache[DATA_SOLDIER_ID] = pSoldierID;
			
			int gems = UIUtil.ConvertResourceToGems(pNeededMoney, BuildingUpgradeCost.CurrencyType.Gold);

			OpenWindow(TextHelper.GetText (68), TextHelper.GetText (1628) + " " + TextHelper.GetFormatedText(1631, TextHelper.addMoneyColorFormat(pNeededMoney.ToString("N0"))), gems, 2, OnUpgradeUnitWithGemsConfirm);
		}
		
		private static void OnUpgradeUnitWithGemsConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify<int>(TrainingCenterManagerNotification.TRAINING_CENTER_UPGRADE_SOLDIER, (int)dataCache[DATA_SOLDIER_ID]);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenSpeedUnitUpgradeWindow(int pGemCost)
		{
			// Stores no context; the handler sends a notification without arguments.
			OpenWindow(TextHelper.GetText (1638), TextHelper.GetText (1639), pGemCost, 2, OnSpeedUnitUpgradeConfirm);
		}
		
		private static void OnSpeedUnitUpgradeConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify(TrainingCenterManagerNotification.TRAINING_CENTER_SPEED_UPGRADE_SOLDIER);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}

		
		//--dungeon-specific popups
		public static void OpenBuyMissionTryWindow()
		{
			// Both the text and the gem price come from DungenData.Cash.
			OpenWindow(TextHelper.GetText(34019), TextHelper.GetFormatedText(34020, GameData.Instance.DungenData.Cash), GameData.Instance.DungenData.Cash, 2, OnBuyMissionTryConfirm);
		}
		
		private static void OnBuyMissionTryConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify(MissionManagerNotification.MISSION_MANAGER_RESET_MISSION_COUNT);    
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		//--magic-specific popups
		public static void OpenFinishMagicUpgradeWindow(int pGemCost)
		{
			OpenWindow(TextHelper.GetText (1638), TextHelper.GetText (1639), pGemCost, 2, OnFinishMagicUpgradeConfirm);
		}
		
		private static void OnFinishMagicUpgradeConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify(MagicManagerNotification.MAGIC_SPEED_UPGRADE_MAGIC);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}		
		}
		
		//--shield-specific popups
		public static void OpenBuyProtectionWindow(int pID, int pValue, int pGemCost)
		{
			// Read back by OnBuyProtectionConfirm.
			dataCache[DATA_SHIELD_ID] = pID;
			
			// Converts hours to seconds for the time string, so 2 becomes 7200.
			string sTime = UIUtil.GetTimeString(pValue * 3600);
			
			OpenWindow (TextHelper.GetText (68), TextHelper.GetFormatedText(1641, sTime, TextHelper.GetText(1644)), pGemCost, 2, OnBuyProtectionConfirm);

			// Confirming this prompt closes every dialog.
			CostPromptPopup.isPopAll = true;
		}
		
		private static void OnBuyProtectionConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify<int>(PlayerManagerNotification.DO_BUY_PROTECTION, (int)dataCache[DATA_SHIELD_ID]);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenBuyCashWindow(int pValue, int pGemCost)
		{
			// The amount is read back by OnBuyCashConfirm and sent with the purchase notification.
			dataCache[DATA_RESOURCE_AMOUNT] = pValue;
			
			OpenWindow (TextHelper.GetText (68), TextHelper.GetFormatedText(1641, TextHelper.addMoneyColorFormat(pValue.ToString("N0")), TextHelper.GetText(1643)), pGemCost, 2, OnBuyCashConfirm);
		}
		
		private static void OnBuyCashConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify<int>(PlayerManagerNotification.DO_BUY_GOLD_WITH_GEMS, (int)dataCache[DATA_RESOURCE_AMOUNT]);
				// After buying, every remaining dialog is closed as well.
				JALVEDOR.UI.WindowManager.Instance.PopAllDialogs();
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenBuyBoozeWindow(int pValue, int pGemCost)
		{
			// The amount is read back by OnBuyBoozeConfirm.
			dataCache[DATA_RESOURCE_AMOUNT] = pValue;
			
			OpenWindow (TextHelper.GetText (68), TextHelper.GetFormatedText(1641, TextHelper.addJuiceColorFormat(pValue.ToString("N0")), TextHelper.GetText(1642)), pGemCost, 2, OnBuyBoozeConfirm);
		}
		
		private static void OnBuyBoozeConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify<int>(PlayerManagerNotification.DO_BUY_MANA_WITH_GEMS, (int)dataCache[DATA_RESOURCE_AMOUNT]);
				JALVEDOR.UI.WindowManager.Instance.PopAllDialogs();
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenReviveWindow (int pHeroID)
		{
			dataCache[DATA_HERO_ID] = pHeroID;
			// Fixed price of 10 gems.
			OpenWindow(TextHelper.GetText (1860), TextHelper.GetText (1820), 10, 2, OnReviveConfirm);
		}
		
		private static void OnReviveConfirm(bool hasResources)
		{
			if (hasResources)
			{
				NotificationCenter.Instance.Notify<int>(HeroManagerNotification.HERO_REQUEST_REVIVE_HERO, (int)dataCache[DATA_HERO_ID]);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenPVPwithGoldWindow (int missingCash, long pvpTarget)
		{
			int gems = UIUtil.ConvertResourceToGems(missingCash, BuildingUpgradeCost.CurrencyType.Gold);
			
			// Stored as a long, so the unboxing cast in the handler must also use long.
			dataCache[DATA_PVP_TARGET] = pvpTarget;
			OpenWindow(TextHelper.GetText (68), TextHelper.GetText (1628) + " " + TextHelper.GetFormatedText(1631, TextHelper.addMoneyColorFormat(missingCash)), gems, 2, OnPVPwithGoldConfirm);
		}
		
		private static void OnPVPwithGoldConfirm(bool hasResources)
		{
			if (hasResources)
			{
				// Dialogs are closed before the loading section opens.
				WindowManager.Instance.PopAllDialogs ();

				LoadingSection.OpenWindow(
				() => 
				{
					// dataCache is read inside the callback, so the target is whatever is stored
					// when the loading section invokes it.
					PVPBattleContext battleContext = new PVPBattleContext((long)dataCache[DATA_PVP_TARGET]);
					GameContextManager.Instance.PushContext(battleContext);
				}
				);
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}
		
		public static void OpenPVPNextWithGemsWindow(int pNeededMoney, ClickCallback pCallback)
		{
			// The caller's handler is used directly, so no context goes into dataCache.
			int gems = UIUtil.ConvertResourceToGems(pNeededMoney, BuildingUpgradeCost.CurrencyType.Gold);

			OpenWindow(TextHelper.GetText (68), TextHelper.GetText (1628) + " " + TextHelper.GetFormatedText(1631, TextHelper.addMoneyColorFormat(pNeededMoney.ToString("N0"))), gems, 2, pCallback);
		}
	}
}
