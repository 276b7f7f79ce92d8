using System.Collections.Generic;

using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.GameContext;
using JALVEDOR.CCMafia.PVP;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Title, text and one button. The button closes the prompt, then runs the callback given at
	/// opening, if any; the frame's close button only closes it.
	/// </summary>
	public class PromptPopup : PopupWindowSceneController
	{
		private const string WINDOW_SCENE_NAME = "PromptPopup";

		private const string PARAM_PROMPT_TITLE				= "__prompt_title__";
		private const string PARAM_PROMPT_CONTENTS			= "__prompt_contents__";
		private const string PARAM_PROMPT_BUTTON			= "__prompt_button__";
		private const string PARAM_PROMPT_CONFIRM_CALLBACK	= "__prompt_confirm_callback__";

		public delegate void ClickCallback();

		ClickCallback confirmCallback;

		public			PromptBackWindow	PopupFrame;
		public 			UILabel 			ContentsLabel;
		public 			UILabel 			ConfirmLabel;

		public override void SetupDialog ( Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			PopupFrame.SetTitle((string) parameters[PARAM_PROMPT_TITLE]);

			this.ContentsLabel.text = (string) parameters[PARAM_PROMPT_CONTENTS];
			this.ConfirmLabel.text = (string) parameters[PARAM_PROMPT_BUTTON];

			confirmCallback = (ClickCallback)parameters[PARAM_PROMPT_CONFIRM_CALLBACK];

			base.SetupDialog(parameters, onSetupDone);
		}

		/// <summary>
		/// window button callback
		/// </summary>
		public void OnConfirmButton()
		{
			// The prompt is closed before the callback runs, so a callback that opens another
			// dialog pushes it onto the remaining stack.
			WindowManager.Instance.PopDialog();

			if (confirmCallback != null)
			{
				confirmCallback();
			}
		}

		public static void OpenWindow(string pTitle, string pContents, string pButton, ClickCallback pCallback = null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();

			parameters[PARAM_PROMPT_TITLE] = pTitle;
			parameters[PARAM_PROMPT_CONTENTS] = pContents;
			parameters[PARAM_PROMPT_BUTTON] = pButton;
			parameters[PARAM_PROMPT_CONFIRM_CALLBACK] = pCallback;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}

		public static void OpenYouNeedMoreGemsWindow()
		{
			OpenWindow(TextHelper.GetText(68), TextHelper.GetText(1630), TextHelper.GetText(1));
		}

		public static void OpenNeedFightersWindow()
		{
			OpenWindow(TextHelper.GetText(68), TextHelper.GetText(1633), TextHelper.GetText(1));
		}

		public static void OpenNeedHeroesWindow()
		{
			OpenWindow(TextHelper.GetText(68), TextHelper.GetText(1634), TextHelper.GetText(1));
		}

		/// <summary>
		/// The text says whether another hero slot can still be bought.
		/// </summary>
		public static void OpenHeroBagIsFullWindow()
		{
			OpenWindow(TextHelper.GetText(68), TextHelper.GetText(UIUtil.GetTextIndexForNotEnoughHeroSlots()), TextHelper.GetText(1));
		}

		/// <summary>
		/// Warns that attacking ends the player's protection. Confirming goes on with the checks
		/// that follow the protection one: the gold prompt when pGoldNeeded is above 0, otherwise
		/// the battle against pTarget (-1 for a random opponent) behind the loading screen.
		/// </summary>
		public static void OpenLosingProtectionWindow(int pGoldNeeded, long pTarget)
		{
			OpenWindow(TextHelper.GetText(68), TextHelper.GetText(1645), TextHelper.GetText(1), () =>
			{
				if (pGoldNeeded > 0)
				{
					CostPromptPopup.OpenPVPwithGoldWindow(pGoldNeeded, pTarget);
				}
				else
				{
					WindowManager.Instance.PopAllDialogs();

					LoadingSection.OpenWindow(() =>
					{
						PVPBattleContext battleContext = new PVPBattleContext(pTarget);
						GameContextManager.Instance.PushContext(battleContext);
					});
				}
			});
		}

		/// <summary>
		/// Confirming asks the building manager to sell the building pBuildingID.
		/// </summary>
		public static void OpenSellWindow(int pBuildingID)
		{
			OpenWindow(TextHelper.GetText(68), TextHelper.GetText(1635), TextHelper.GetText(1), () =>
			{
				BuildingManagerNotification.TransactionInfo info = new BuildingManagerNotification.TransactionInfo();
				info.buildingId = pBuildingID;
				info.useGems = false;
				NotificationCenter.Instance.Notify(BuildingManagerNotification.DO_SELL_BUILDING, info);
			});
		}
	}
}
