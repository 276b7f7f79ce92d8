/*
 * Shows a simple popup with a title and body text and no cost or confirm action. OpenWindow packs
 * both strings into a parameter dictionary and pushes the popup scene. SetupDialog then copies
 * them into the frame title and contents label before base setup runs. The two named helpers pass
 * fixed localized text ids.
 */
using UnityEngine;
using System.Collections.Generic;

using JALVEDOR.UI;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.UI
{
	public class InfoPopup : PopupWindowSceneController
	{
    	private const string WINDOW_SCENE_NAME = "InfoPopup";
		
		private const string PARAM_INFO_TITLE    	= "__info_title__";
		private const string PARAM_INFO_CONTENTS    = "__info_contents__";
		
		public			PromptBackWindow	PopupFrame;
		public 			UILabel 			ContentsLabel;
	
		/// <summary>
		/// Both parameters are required; a missing key makes the dictionary indexer throw.
		/// </summary>
		public override void SetupDialog ( Dictionary<string, object> parameters, System.Action onSetupDone)
		{	
			PopupFrame.SetTitle((string) parameters[PARAM_INFO_TITLE]);
			
			this.ContentsLabel.text = (string) parameters[PARAM_INFO_CONTENTS];
			
			base.SetupDialog(parameters, onSetupDone);
		}
		
		public static void OpenWindow(string pTitle, string pContents)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters[PARAM_INFO_TITLE] = pTitle;
			parameters[PARAM_INFO_CONTENTS] = pContents;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		
		public static void OpenReputationWindow ()
		{
			OpenWindow(TextHelper.GetText (164), TextHelper.GetText (117));
		}

		public static void OpenStreetCredWindow ()
		{
			OpenWindow(TextHelper.GetText (23), TextHelper.GetText (116));
		}
	}
}
